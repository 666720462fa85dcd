/*
 * Condition that is true when the quest logic reports a quest with the assigned Quest's name.
 */
using UnityEngine;

[AddComponentMenu("Conditions/HasQuest")]
public class HasQuest : MapCondition
{
	public Quest quest;
	
	public HasQuest()
	{
	}

	public override bool Check (MapEntity entity)
	{
		return QuestLogic.instance.HasQuest(quest.name);
	}
}
