/*
 * Loads the quest named by the first argument once in Create and completes it on each run.
 */
using UnityEngine;

[AddComponentMenu("Actions/Complete Quest")]
public class CompleteQuest : MapAction {

   public Quest quest;

   public override void Create(string[] arguments)
   {
      quest = Quest.LoadQuest(arguments[0]);
   }

   public override bool OnRun() {
      QuestLogic.instance.CompleteQuest(quest);

      return true;
   }

}
