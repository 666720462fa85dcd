/*
 * Writes the configured phase into Meta.storyPhase and finishes immediately.
 */
using UnityEngine;

[AddComponentMenu("Actions/Set Story Phase")]
public class SetStoryPhase : MapAction 
{
	public int phase;
	public override bool OnRun ()
	{
		Meta.storyPhase = phase;
		return true;
	}
}
