/*
 * Plain data holding three boolean immunity flags plus a Talent array, marked Serializable so
 * Unity can store it inside other objects.
 */
using UnityEngine;

[System.Serializable]
public class ImmunityList
{
	public bool stun;
	public bool cripple;
	public bool silence;
	public Talent[] immunities;
}
