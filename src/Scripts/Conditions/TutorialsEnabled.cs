/*
 * Condition that reports the global tutorialsEnabled setting from Meta.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Tutorials Enabled")]
public class TutorialsEnabled : MapCondition
{
	public TutorialsEnabled()
	{
	}

	public override bool Check (MapEntity entity)
	{
		return Meta.tutorialsEnabled;
	}
}
