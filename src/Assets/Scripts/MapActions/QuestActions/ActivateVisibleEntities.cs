/*
 * Asks the shared EntitiesLogic instance to update NPC activity when run.
 */
using UnityEngine;

[AddComponentMenu("Actions/Activate Visible Entities")]
public class ActivateVisibleEntities : MapAction {

   public override bool OnRun() {
   	EntitiesLogic.Instance.UpdateNPCActivity();

      return true;
   }

}
