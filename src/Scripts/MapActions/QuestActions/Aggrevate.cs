/*
 * Finds the object named by the first argument, calls Aggrevate on its EnemyAI, and returns true
 * at once.
 */
using UnityEngine;

[AddComponentMenu("Actions/Aggrevate")]
public class Aggrevate : MapAction {

   public string targetName;

   public override void Create(string[] arguments)
   {
      targetName = arguments[0];
   }

   public override bool OnRun()
   {
      EnemyAI ai = (EnemyAI) GameObject.Find(targetName).GetComponent(typeof(EnemyAI));
      ai.Aggrevate();
      return true;
   }
   
}
