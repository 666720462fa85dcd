/*
 * Loads the quest named by the first argument at creation time. On run, it tells the event's
 * FriendlyNPC, if there is one, and adds the quest to the log.
 */
using UnityEngine;

/// <summary>
/// Add a quest to the logs.
/// </summary>
[AddComponentMenu("Actions/Give Quest")]
public class GiveQuest : MapAction 
{
	public Quest quest;
	
	public override void Create (string[] arguments)
	{
		quest = Quest.LoadQuest(arguments[0]);
	}
	
	public override bool OnRun ()
	{
		FriendlyNPC friendlyNPC = (FriendlyNPC)myEvent.entity.GetComponent(typeof(FriendlyNPC));
		if(friendlyNPC != null)
		{
			friendlyNPC.QuestGiven();
		}
		
		QuestLogic.instance.AddQuest(quest);
		
		return true;
	}
}
