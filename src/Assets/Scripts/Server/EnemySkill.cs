/*
 * Empty abstract ScriptableObject base, so concrete subclasses can be created and stored as Unity
 * assets.
 */
using UnityEngine;

public abstract class EnemySkill : ScriptableObject
{
}
