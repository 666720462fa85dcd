/*
 * Closes a named door and sets its lock, either one door found in the scene or every matching door
 * under the tilemap.
 */
using UnityEngine;

[AddComponentMenu("Actions/Close Door")]
public class CloseDoor : MapAction {

   public string doorName;
   public bool lockDoor;
   public bool closeAll;

   /// <summary>
   /// Only the door name is required; omitted arguments leave lockDoor and closeAll unchanged.
   /// </summary>
   public override void Create(string[] arguments) {
      doorName = arguments[0];
      if(arguments.Length > 1)
         lockDoor = bool.Parse(arguments[1]);
      if(arguments.Length > 2)
         closeAll = bool.Parse(arguments[2]);
   }

   public override bool OnRun() {
      if(!closeAll) {
         Debug.Log("Closing door");
         Door door = (Door) GameObject.Find(doorName).GetComponent(typeof(Door));
         door.Close();
         door.locked = lockDoor;
      } else {
         // Inactive doors are included, so hidden matches are closed too.
         Component[] doors = TilemapLogic.Instance.GetComponentsInChildren(typeof(Door), true);
         foreach(Door door in doors) {
            if(door.name == doorName) {
               door.Close();
               door.locked = lockDoor;
            }
         }
      }

      return true;
   }
}
