/*
 * A friendly NPC driven by per-story-phase arrays: on start it may show a quest marker, and
 * talking to it runs that phase's event or returns control.
 */
using UnityEngine;



public class StoryNPC : FriendlyNPC 
{
	public MapEvent[] myEvents;
	public bool[] hasQuests;
	
	protected override void OnAwake()
	{		
		base.OnAwake();
	}
	
	public override void OnStart ()
	{
		Debug.Log ("OnStart StoryNPC");
		// Both arrays are indexed by Meta.storyPhase, so each must be longer than the highest
		// phase reached.
		if (lastVisit < Meta.storyPhase && hasQuests[Meta.storyPhase])
		{
			CreateQuestMarker();
			hasQuest = true;
		}
	}
	
	public override void RunTurn ()
	{
	}

	public override void UpdateHP(float amount)
	{
	}
	
	public override bool UseNeutralIdle ()
	{
		return true;
	}
	public override void TalkTo ()
	{
		int time = Meta.storyPhase;
		if (hasQuest)
		{
			hasQuest = false;
			myEntity.HideNotification();
		}
		lastVisit = time;

		// With no event for this phase, the controls are shown at once; otherwise the event runs
		// with EventDone as its callback.
		if (myEvents[time] != null)
			myEvents[time].Check(myEntity, new MapEvent.EventDone(EventDone)); 
		else 
			ControlLogic.Instance.ShowControls();

	}
}
