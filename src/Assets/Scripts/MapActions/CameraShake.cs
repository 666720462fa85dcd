/*
 * Starts or ends the camera shake on the shared Follow instance, depending on endShake.
 */
using UnityEngine;

[AddComponentMenu("Actions/Camera Shake")]
public class CameraShake : MapAction {

   public bool endShake;

   public override bool OnRun() {
      if(!endShake)
         Follow.instance.StartCameraShake();
      else
         Follow.instance.EndCameraShake();

      return true;
   }
}
