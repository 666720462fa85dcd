/*
 * Flashes a lightning prefab at the player's position and plays a half-volume thunder clip from
 * the event entity. The coroutine destroys the prefab after one second and calls EndAction, which
 * is why OnRun returns false.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Actions/Defense Strike")]
public class DefenseStrike : MapAction {

	public string bossName;

	public AudioClip thunderSound;

	public GameObject lightningPrefab;

   private GameObject lightning;

	public override bool OnRun() {
		lightning = (GameObject) Instantiate(lightningPrefab, PlayerLogic.Instance.transform.position, Quaternion.Euler(270, 0, 0));

		myEvent.entity.audio.PlayOneShot(thunderSound, 0.5f);

      lightning.transform.position = PlayerLogic.Instance.transform.position;

      StartCoroutine(LightningStrike());

      return false;
   }

   public IEnumerator LightningStrike() {
      yield return new WaitForSeconds(1);

      Destroy(lightning);
      EndAction();
   }
}
