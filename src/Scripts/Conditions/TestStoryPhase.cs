/*
 * Condition that passes once the global story phase has reached or passed the configured phase.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Test Story Phase")]
public class TestStoryPhase : MapCondition
{
	public int phase;
	
	public override bool Check (MapEntity entity)
	{
		return Meta.storyPhase >= phase;
	}
}
