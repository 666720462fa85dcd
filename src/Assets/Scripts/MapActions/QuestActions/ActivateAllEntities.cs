/*
 * Activates every entity through the shared EntitiesLogic instance when run.
 */
using UnityEngine;

[AddComponentMenu("Actions/Activate All Entities")]
public class ActivateAllEntities : MapAction {

   public override bool OnRun() {
   	EntitiesLogic.Instance.ActivateAll();

      return true;
   }

}
