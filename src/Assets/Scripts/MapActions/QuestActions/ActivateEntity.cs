/*
 * Activates, children included, every inactive entity whose name equals entityName, not only the
 * first match.
 */
using UnityEngine;

[AddComponentMenu("Actions/Activate Entity")]
public class ActivateEntity : MapAction {

   public string entityName;

   public override bool OnRun() {
      foreach(GameObject go in EntitiesLogic.Instance.inactiveEntities) {
         if(go.name == entityName) {
            go.SetActiveRecursively(true);
         }
      }

      return true;
   }

}
