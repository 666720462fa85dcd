/*
 * Instantiates the prefab given as the first object argument at a ground position and copies a
 * named object's rotation if one is set. If the copy has a MapEntity, it refreshes NPC activity
 * and makes the copy the next actor, then calls EndAction.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Actions/CreateEntity")]
public class CreateEntity : MapAction {

   public GameObject entity;
   public Vector3 position;
   public string rotationTarget;

   public override bool OnRun() {
      StartCoroutine(Create());
 
      return false;
   }

   public override void Create(Object[] arguments) {
      entity = (GameObject) arguments[0];
      Debug.Log("Created entity: " + entity.name);
   }

   public override void Create(string[] arguments) {
      // Arguments 1 and 2 are x and z, with y fixed at 0; an optional fourth argument names the
      // object whose rotation is copied.
      position = new Vector3(float.Parse(arguments[1]), 0, float.Parse(arguments[2]));
      if(arguments.Length > 3)
         rotationTarget = arguments[3];
   }

   private IEnumerator Create() {
      GameObject go = (GameObject) Instantiate(entity, position, Quaternion.identity);

      if(!string.IsNullOrEmpty(rotationTarget))
         go.transform.rotation = GameObject.Find(rotationTarget).transform.rotation;

      // Reusing the prefab's name drops the "(Clone)" suffix that Unity adds to instantiated
      // copies.
      go.name = entity.name;

      yield return null;

      if(go.GetComponent<MapEntity>() != null) {
         EntitiesLogic.Instance.UpdateNPCActivity();
         EntitiesLogic.Instance.SetAsNextActor((MapEntity) go.GetComponent(typeof(MapEntity)));
      }

      EndAction();
   }

}
