/*
 * Condition that asks Meta whether the named level counts as saved.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Is Saved Level")]
public class IsSavedLevel : MapCondition
{
	public string level;

	public override bool Check (MapEntity entity)
	{
		return Meta.IsSavedLevel(level);
	}
}
