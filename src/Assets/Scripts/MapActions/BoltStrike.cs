/*
 * Runs a boss's lightning attack on the event's entity. OnRun places the boss's lightning object
 * over the target, plays thunder and starts LightningStrike. After one second the coroutine hits
 * the boss if it stands next to the target and the player if they stand next to the strike spot,
 * then hides the lightning and calls EndAction.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Actions/Bolt Strike")]
public class BoltStrike : MapAction {

	public string bossName;

   private GameObject lightning;

   public override bool OnRun() {

      MapEntity boss = (MapEntity) GameObject.Find(bossName).GetComponent(typeof(MapEntity));
      BossAI bossAI = (BossAI) boss.GetComponent(typeof(BossAI));

      lightning = bossAI.GetLightning();

      boss.audio.PlayOneShot(bossAI.thunderSound, 0.5f);


      lightning.transform.position = myEvent.entity.transform.position;
      lightning.SetActiveRecursively(true);

      StartCoroutine(LightningStrike(boss, bossAI));

      // Returns false, and the action finishes when the coroutine calls EndAction.
      return false;
   }

   public IEnumerator LightningStrike(MapEntity boss, BossAI bossAI) {
      yield return new WaitForSeconds(1);

      // This is read after the one-second delay, so a target that moved during the flash is struck
      // where it now stands.
      Vector2 strikePosition = myEvent.entity.Position;

      bool mapEventUndone = false;
      bool phaseEventDone = false;

      if(boss.IsAdjacentTo(myEvent.entity)) {

         boss.RunAnimation("hit");
         boss.PlaySound("hit");

         yield return new WaitForSeconds(1);

         mapEventUndone = bossAI.Thunderstruck(delegate { phaseEventDone = true; });
      }

      if(PlayerLogic.Instance.entity.IsAdjacentTo(strikePosition)) {

         PlayerLogic.Instance.entity.RunAnimation("hit");
         PlayerLogic.Instance.entity.PlaySound("hit");

         yield return new WaitForSeconds(1);

         PlayerLogic.Instance.sheet.OnAttack(myEvent.entity, AttackType.Debuff, 1, 50, 0, bossAI.thunderTalent);

         yield return new WaitForSeconds(1);
      }

      lightning.SetActiveRecursively(false);

      // When Thunderstruck returns true, EndAction waits until its callback has set
      // phaseEventDone.
      while (mapEventUndone && !phaseEventDone)
      {
          yield return null;
      }
      EndAction();
   }
}
