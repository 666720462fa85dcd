/*
 * Fades the music to the clip given as the first object argument, or to the boss battle music when
 * none is set, and returns true at once.
 */
using UnityEngine;

[AddComponentMenu("Actions/Change Music")]
public class ChangeMusic : MapAction {

   public AudioClip clip;

   public override void Create(Object[] arguments) {
      clip = (AudioClip) arguments[0];
   }

   public override bool OnRun() {

      if(clip == null)
         AudioController.instance.FadeTo(BattleHandler.instance.bossBattleMusic);
      else
         AudioController.instance.FadeTo(clip);

      return true;
   }

}
