/*
 * Enables or disables the Light on the object with the given name.
 */
using UnityEngine;

[AddComponentMenu("Actions/Turn On Light")]
public class TurnOnLight : MapAction 
{
	public string lightName;
	public bool on;

	public override bool OnRun ()
	{
		GameObject.Find(lightName).light.enabled = on;
		
		return true;
	}
}
