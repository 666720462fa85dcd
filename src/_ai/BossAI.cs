/*
 * Runs a three-phase boss, with UpdatePhase swapping in the per-phase immunity set and behaviour
 * tuning. In phase 0, each RunTurn ages the existing storm markers, places one new marker near the
 * player and keeps the boss at full HP. On its fourth tick a marker becomes a lightning effect,
 * and the LightningStrike coroutine damages the player if they stand on or next to it, then ends
 * the turn. In phase 1, each Thunderstruck call counts a strike, and the third moves to phase 2
 * and fires lastPhaseEvent. Phase and strike count are kept across saves through OnSave and
 * OnLoad.
 */
using UnityEngine;
using System.Collections;

public class BossAI: EnemyAI {
	public ImmunityList[] immunities;
	public GameObject thunderstormPlacePrefab;
	public GameObject thunderstormEffect;
	public AudioClip thunderSound;
	public Talent thunderTalent;
	public MapEvent lastPhaseEvent;
	public Item alternativeWeapon;

	/// <summary>
	/// Indexes immunities, so that array needs an entry for every phase that is entered (0 to 2);
	/// the value -1 exists only briefly inside OnStart.
	/// </summary>
	private int phase;
	/// <summary>
	/// Parallel five-slot arrays together with thunderCounters: a marker, its lightning effect and
	/// its tick counter share one index.
	/// </summary>
	private GameObject[] thunderstormPlaces, thunderstormEffects;
	private int[] thunderCounters;
	/// <summary>
	/// Set when a storm struck this turn, so RunTurn leaves EndTurn to the LightningStrike
	/// coroutine instead of ending the turn at once.
	/// </summary>
	private bool thunderHit;
	private int thunderstrikes;

	// Use this for initialization
	public override void OnStart() {
		print ("onstart");
		base.OnStart();

		int stormsMax = 5;

		thunderstormEffects = new GameObject[stormsMax];
		thunderstormPlaces = new GameObject[stormsMax];
		thunderCounters = new int[stormsMax];

		// Phase is forced to -1 because UpdatePhase ignores a request for the current phase;
		// without this the phase-0 immunities would never be copied to the sheet.
		if (phase == 0) {
			phase = -1;
			UpdatePhase(0);
		}
	}

	public override bool UseNeutralIdle() {
		return false;
	}

	/// <summary>
	/// Counts only in phase 1. It returns true only on the third strike, after resetting the count,
	/// entering phase 2 and handing the callback to lastPhaseEvent; every other call returns false.
	/// </summary>
	public bool Thunderstruck(MapEvent.EventDone callback) {
		if (phase == 1) {
			myEntity.CreateFloaterAbove("Hermann's \nPower weakens!", Color.white);

			thunderstrikes++;
			if (thunderstrikes >= 3) {
				thunderstrikes = 0;
				UpdatePhase(2);
				lastPhaseEvent.Check(myEntity, callback);

				return true;
			}
		}

		return false;
	}

	public override void RunTurn() {
		switch (phase) {
			case 0:
				thunderHit = false;
				// Storms tick before a new one is placed, so a marker is not aged on the turn it
				// appears.
				TickStorms();
				CreateThunderstorm();
				// Heals fully whenever HP is below maximum, so the boss cannot be worn down in
				// phases 0 and 1.
				if (mySheet.GetProportionalHP() < 1f) mySheet.RecoverHP(mySheet.hitpoints);
				if (!thunderHit) EndTurn();
				break;
			case 1:
				if (mySheet.GetProportionalHP() < 1f) mySheet.RecoverHP(mySheet.hitpoints);
				if (mySheet.mana < 5) mySheet.RecoverMana(1);
				// Starting from the 1.0 set on entering phase 1, this drops by 0.1 per turn and
				// stops once it is no longer above 0.2.
				if (useTalentProbability > 0.2f) useTalentProbability -= 0.1f;

				FindSuitableAction();
				break;
			default:
				FindSuitableAction();
				break;
		}
	}

	public void TickStorms() {
		for (int i = 0; i < thunderstormPlaces.Length; i++) {
			if (thunderstormPlaces[i] != null && thunderstormPlaces[i].active) {
				// Post-increment compares the old value: a counter reset to 0 sees 0, 1 and 2
				// without striking and fires on the fourth tick after placement. Deactivating the
				// marker frees its slot for CreateThunderstorm.
				if (thunderCounters[i]++ > 2) {
					thunderstormPlaces[i].SetActiveRecursively(false);
					// One effect object per slot, created on that slot's first strike and moved
					// and reused afterwards.
					if (thunderstormEffects[i] == null) {
						thunderstormEffects[i] = (GameObject) Instantiate(thunderstormEffect,
							thunderstormPlaces[i].transform.position, Quaternion.Euler (270, 0, 0));
					} else {
						thunderstormEffects[i].transform.position = thunderstormPlaces[i].transform.position;
						thunderstormEffects[i].SetActiveRecursively(true);
					}

					// Lightning strike
					thunderHit = true;
					audio.PlayOneShot(thunderSound, 0.5f);
					StartCoroutine(LightningStrike(i));
				}
			}
		}
	}

	public IEnumerator LightningStrike(int i) {
		yield return new WaitForSeconds(0.5f);

		// The position is read after the half-second delay. The player is hit when their map
		// position equals the strike tile or is adjacent to it; the turn ends either way.
		Vector2 strikePosition = TilemapLogic.Instance.GetWorldToMapPosition(thunderstormEffects[i].transform.position);

		if (strikePosition == PlayerLogic.Instance.entity.Position ||
			PlayerLogic.Instance.entity.IsAdjacentTo(strikePosition)) {
			PlayerLogic.Instance.entity.RunAnimation("hit");
			PlayerLogic.Instance.entity.PlaySound("hit");
			yield return new WaitForSeconds(1f);
			PlayerLogic.Instance.sheet.OnAttack(myEntity, AttackType.Debuff, 1, 100, 0, thunderTalent);
			yield return new WaitForSeconds(1f);
		}

		thunderstormEffects[i].SetActiveRecursively(false);
		EndTurn();
	}

	/// <summary>
	/// Prefers an existing inactive effect, otherwise creates one in the first empty slot; returns
	/// null when all five slots hold active effects.
	/// </summary>
	public GameObject GetLightning() {
		foreach (GameObject storm in thunderstormEffects) {
			if (storm != null && !storm.active) return storm;
		}

		GameObject newStorm = null;
		for (int i = 0; i < thunderstormEffects.Length; i++) {
			if (thunderstormEffects[i] == null) {
				thunderstormEffects[i] = (GameObject) Instantiate(thunderstormEffect,
					Vector3.zero, Quaternion.Euler (270, 0, 0));

				newStorm = thunderstormEffects[i];
				break;
			}
		}
		return newStorm;
	}

	public void CreateThunderstorm() {
		for (int i = 0; i < thunderstormPlaces.Length; i++) {
			// Fills only the first free slot (empty or inactive) per call, on a random walkable
			// tile near the player. If no tile is found the marker stays inactive and the slot is
			// tried again next turn.
			if (thunderstormPlaces[i] == null || !thunderstormPlaces[i].active) {
				if (thunderstormPlaces[i] == null) {
					thunderstormPlaces[i] = (GameObject) Instantiate(thunderstormPlacePrefab);
				} else {
					thunderstormPlaces[i].SetActiveRecursively(true);
				}

				Tile thunderTile = TilemapLogic.Instance.GetRandomWalkableTile(PlayerLogic.Instance.transform.position);
				if (thunderTile != null)
					thunderstormPlaces[i].transform.position = thunderTile.transform.position;
				else
					thunderstormPlaces[i].SetActiveRecursively(false);

				thunderCounters[i] = 0;

				break;
			}
		}
	}

	public void UpdatePhase(int newPhase) {
		if (newPhase != phase) {
			// Entering phase 1 hides the storm markers but not effects that are already showing.
			if (newPhase == 1) {
				useTalentProbability = 1.0f;
				restProbability = 0.3f;

				if (thunderstormPlaces != null) {
					foreach (GameObject storm in thunderstormPlaces) {
						if (storm != null) storm.SetActiveRecursively(false);
					}
				}
			}
			// Phase 2 disables talents and resting and swaps the equipped melee item for
			// alternativeWeapon.
			if (newPhase == 2) {
				useTalentProbability = 0f;
				restProbability = 0f;
				mySheet.Unequip(mySheet.equipped[(int)ItemSlot.Melee]);
				mySheet.Equip(alternativeWeapon);
			}

			phase = newPhase;

			mySheet.immunities = immunities[phase].immunities;
			mySheet.stunImmunity = immunities[phase].stun;
			mySheet.crippleImmunity = immunities[phase].cripple;
			mySheet.silenceImmunity = immunities[phase].silence;
		}
	}

	public override void OnSave(Hashtable data) {
		// Phase is stored as a string and strikes as an int; OnLoad parses both through ToString,
		// so either form loads.
		data["phase"] = phase.ToString();
		data["strikes"] = thunderstrikes;
	}

	public override void OnLoad(Hashtable data) {
		// Goes through UpdatePhase so immunities, and the weapon swap for phase 2, are reapplied;
		// loading the current phase changes nothing.
		if (data["phase"] != null) UpdatePhase(int.Parse(data["phase"].ToString()));
		if (data["strikes"] != null) thunderstrikes = int.Parse(data["strikes"].ToString());
	}
}
