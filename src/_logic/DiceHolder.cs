/*
 * Rolls and animates 3D dice for an entity's attack or defence roll. Roll sets up per-roll state,
 * draws each face from the attack type's table and lets talents and then the character sheet
 * convert the faces. Update moves the dice from scattered start points into a grid beside the
 * owner and tracks their screen bounds. Once every die has landed, ConvertDice shows any changed
 * faces, and HandleResults then either offers the player one reroll (Reroll or RollOk) or reports
 * through the Rolled callback and schedules HideDice. A static counter tracks how many holders
 * have dice shown, and the opponent's holder is used to coordinate hiding.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class DiceHolder: MonoBehaviour {
	/// <summary>
	/// Face codes double as indexes into rotations, so each code selects the orientation its die
	/// comes to rest in.
	/// </summary>
	public static int Critical = 4, Hit = 1, Miss = 2, Paradox = 3;
	/// <summary>
	/// The first three entries also serve as random start orientations, since Random.Range(0, 3)
	/// yields 0 to 2.
	/// </summary>
	Quaternion[] rotations = new Quaternion[] { Quaternion.Euler(90, 0, 0),
		Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 0, -90), Quaternion.Euler(0, 0, 90),
		Quaternion.Euler(0, 0, 90) };
	public delegate void Rolled(int[] results, MapEntity roller);

	/// <summary>
	/// Six entries, one per die side, picked uniformly by RollDice.
	/// </summary>
	private int[] meleeResults = new int[] { Critical, Hit, Hit, Miss, Shield, Shield };
	private int[] rangedResults = new int[] { Critical, Hit, Hit, Miss, Shield, Shield };
	private int[] magicResults = new int[] { Critical, Hit, Hit, Miss, Shield, Shield };

	/// <summary>
	/// results holds the raw faces; converted holds the faces after talent and sheet conversion and
	/// stays null when neither returns anything.
	/// </summary>
	private int[] results, converted;
	/// <summary>
	/// Per-die animation progress. It starts between -0.5 and -0.3 so the dice set off at staggered
	/// times, and a die counts as landed once it reaches 1.
	/// </summary>
	private float[] rollTimeAdjustment;
	public GameObject[] diceObjects;
	private Vector3[] shakePoints;
	private Quaternion[] startRotations;
	private GameObject[] dice;
	private Vector3[] startPositions;
	private GameObject owner;
	private float delay;
	private Rolled rolled;
	private float rollTime, sizeMultiplier = 1;
	private MapEntity myEntity;

	public AudioClip rollClip;
	private bool rotate;
	private static GameObject[] dicePool;

	private static Camera _guiCamera;
	private Camera guiCamera {
		get {
			if (_guiCamera == null) {
				GameObject obj = GameObject.Find ("GUICamera");
				if (obj != null) _guiCamera = obj.camera;
			}
			return _guiCamera;
		}
	}


	/// <summary>
	/// Roll increments this and HideDice decrements it.
	/// </summary>
	public static int rolling = 0;
	private int targetNumber;
	/// <summary>
	/// Set by Roll and by the reroll offer and cleared only by RollOk; an opponent's
	/// HideWhenRerollDone waits on it.
	/// </summary>
	private bool waitingForReroll;
	/// <summary>
	/// Marks dice kept during a reroll: Update no longer moves them, Hilight skips them and they
	/// are not rolled again.
	/// </summary>
	private bool[] ignore;
	private AttackType attackType;
	private bool wasReroll;
	private DiceHolder opponent;
	private bool rerollTut, isDefensive, freeReroll, rollDone;

	private Rect diceExtends;

	public static int Shield;

	void Start() {
		// The reroll tutorial stays pending only for the player in a level whose name contains
		// "Intro"; everywhere else it is treated as already shown.
		if (tag != "Player" || !Application.loadedLevelName.Contains("Intro")) {
			rerollTut = true;
		} else rerollTut = false;

		rollTime = 0;
		myEntity = (MapEntity) GetComponent(typeof(MapEntity));

		sizeMultiplier = 1.5f;
	}

	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so rnd is 0 to 5, one index per face.
	/// </summary>
	public int RollDice(AttackType attackType) {
		int rnd = Random.Range(0, 6);
		int[] array = null;

		switch (attackType) {
			case AttackType.Melee: array = meleeResults; break;
			case AttackType.Ranged: array = rangedResults; break;
			case AttackType.Magic: array = magicResults; break;
		}

		return array[rnd];
	}

	public IEnumerator PlaySound() {
		while (audio.isPlaying) yield return null;
		audio.clip = rollClip;
		audio.Play();
	}

	public void StartPlaySound() {
		if (!Settings.fastDice) StartCoroutine(PlaySound());
	}

	public void Roll(int count, AttackType attackType, GameObject owner, GameObject opponent,
		Rolled rolled, int targetNumber, bool rotate, float delay, bool isDefensive,
		bool freeReroll) {
		this.owner = owner;
		this.rolled = rolled;
		this.rotate = rotate;
		this.targetNumber = targetNumber;
		this.attackType = attackType;
		this.delay = delay;
		this.freeReroll = freeReroll;
		this.isDefensive = isDefensive;
		this.opponent = opponent != null ? (DiceHolder) opponent.GetComponent(typeof(DiceHolder)) : null;

		waitingForReroll = true;
		rollTime = 0;
		rollDone = false;

		if (!Tutorials.visible) StartCoroutine(PlaySound());

		rolling++;

		// Cancels HideDice calls still pending from the previous roll so they do not hide the new
		// dice.
		CancelInvoke();

		wasReroll = false;

		if (dice == null) {
			results = new int[count];
			ignore = new bool[count];
			startRotations = new Quaternion[count];
			startPositions = new Vector3[count];
			dice = new GameObject[count];
		}

		// We need to repair the arrays created in earlier throws, if
		// we're throwing a different amount of dice this time.
		else if (dice.Length != count) {
			results = new int[count];
			startRotations = new Quaternion[count];
			startPositions = new Vector3[count];
			ignore = new bool[count];

			GameObject[] diceTmp = new GameObject[count];
			if (count < dice.Length) {
				for (int i = count; i < dice.Length; i++) {
					Destroy(dice[i]);
				}
			}

			for (int i = 0; i < (dice.Length < count ? dice.Length : count); i++) diceTmp[i] = dice[i];
			dice = diceTmp;
		}

		rollTimeAdjustment = new float[count];
		for (int i = 0; i < count; i++) {
			ignore[i] = false;
			startRotations[i] = rotations[Random.Range(0, 3)];
			startPositions[i] = owner.transform.position + new Vector3(0.5f, 2.5f, 0) + Random.insideUnitSphere;
			if (dice[i] == null) {
				dice[i] = (GameObject) Instantiate (
					diceObjects[(int)attackType], startPositions[i],
					startRotations [i]);
				dice[i].transform.localScale *= sizeMultiplier;
			} else {
				// A reused die takes the material of this attack type's prefab, so its look
				// matches the roll.
				dice[i].transform.renderer.sharedMaterial
					= diceObjects[(int)attackType].transform.renderer.sharedMaterial;
				dice[i].SetActiveRecursively(true);
				dice[i].transform.position = startPositions[i];
				dice[i].transform.rotation = startRotations[i];
			}

			results[i] = RollDice (attackType);
			rollTimeAdjustment[i] = -Random.Range(0.3f, 0.5f);
		}

		// Talents convert first, then the sheet converts the talents' output, or the raw faces if
		// the talents returned null; a non-null sheet result wins.
		converted = myEntity.talents != null ? myEntity.talents.ConvertRolls(results, attackType, isDefensive) : null;
		int[] sheetConverted = myEntity.characterSheet.ConvertRolls(converted == null ? results : converted,
			attackType, isDefensive);
		if (sheetConverted != null) converted = sheetConverted;

		// Should dice rotate? Depends are where they'll face target.
		Vector2 target = opponent != null ? new Vector2(opponent.transform.position.x, opponent.transform.position.z) : new Vector2(owner.transform.position.x, owner.transform.position.z);
		Vector2 me = new Vector2(owner.transform.position.x, owner.transform.position.z);
		Vector2 dir = (target - me);
		// atan2 of the x and z components in degrees. An opponent mostly along x (absolute angle
		// 45 to 135) keeps the grid unrotated, any other direction swaps rows and columns.
		// Example: opponent straight along +z gives 0, so rotate is true; with no opponent the
		// direction is zero, the angle is 0 and rotate is also true.
		float angle = Mathf.Atan2(dir.x, dir.y) * 180 / Mathf.PI;
		float absAngle = Mathf.Abs (angle);
		if ((absAngle >= 45f && absAngle <= 135f)) this.rotate = false;
		else this.rotate = true;
	}

	public void HideDice() {
		// With no dice this returns early and leaves rolling unchanged.
		if (dice == null) return;
		if (!isDefensive) GUILogic.instance.HideAttackLight();
		foreach (GameObject d in dice) if (d != null) d.SetActiveRecursively(false);
		rolling--;
	}

	/// <summary>
	/// Clears dice so the next Roll allocates fresh arrays.
	/// </summary>
	public void OnKilled() {
		if (dice != null) {
			foreach (GameObject d in dice) if (d != null) Destroy (d);
			dice = null;
		}
	}

	public IEnumerator HideWhenRerollDone() {
		if (opponent != null) while (opponent.waitingForReroll) yield return null;
		Invoke("HideDice", delay);
	}

	/// <summary>
	/// Lifts each matching die by 0.1 units, and a Critical also counts as a match when the target
	/// is Hit.
	/// </summary>
	public void Hilight(int result) {
		ArrayList tempArray = new ArrayList();
		for (int i = 0; i < dice.Length; i++) {
			if (ignore[i]) continue;

			if (results[i] == result || (result == Hit && results[i] == Critical)) {
				dice[i].transform.position += new Vector3(0, 0.1f, 0);
				tempArray.Add(dice[i].transform);
			}
		}
	}

	void Update() {
		if (Tutorials.visible) return;

		float speed = 3f;
		// Dice move ten times faster with fastDice (speed 30 instead of 3).
		if (Settings.fastDice) speed = 0.1f * 300;

		if (!rollDone && dice != null) {
			diceExtends = new Rect(0, 0, 0, 0);

			rollTime += Time.deltaTime * speed;

			// Assumed done, then cleared if any die's progress is still below 1; kept dice keep
			// advancing their progress but are not moved.
			rollDone = true;

			for (int i = 0; i < dice.Length; i++) {
				rollTimeAdjustment[i] += Time.deltaTime * speed;
				if (rollTimeAdjustment[i] < 1) rollDone = false;
				if (ignore[i]) continue;

				// Xposition separates one die's throw from others
				Vector2 target = opponent != null ? new Vector2(opponent.transform.position.x, opponent.transform.position.z) : new Vector2(owner.transform.position.x, owner.transform.position.z);
				Vector2 me = new Vector2(owner.transform.position.x, owner.transform.position.z);
				Vector2 dir = (target - me);
				int angle = Mathf.RoundToInt(Mathf.Atan2(dir.x, dir.y) * 180 / Mathf.PI);

				// Five dice per line: i / 5 picks the column and i % 5 the row. Example with size
				// 1.5 and i = 7: x = -0.35 + 1 * 0.495 = 0.145 and z = 0.11 + 2 * 0.495 = 1.1.
				float xPosition = -0.35f + (i / 5) * 0.33f * sizeMultiplier;
				float zPosition = 0.11f + (i % 5) * 0.33f * sizeMultiplier;
				float yPosition = 0;

				// putting into middle of dice
				int countToUse = dice.Length;
				if (countToUse > 5) countToUse = 5;
				Vector3 offset = opponent != null ? (opponent.transform.position - owner.transform.position).normalized : Vector3.zero;
				// The offset is turned perpendicular to the direction toward the opponent, its
				// length grows with up to five dice per line, and it is mirrored for angles in
				// [-135, 45).
				offset = new Vector3(offset.z, offset.y, -offset.x) * countToUse * .33f * sizeMultiplier;
				if (angle < 45 && angle >= -135) offset = new Vector3(-offset.x, offset.y, -offset.z);

				Vector3 endPosition = owner.transform.position + offset +
					new Vector3(rotate ? zPosition : xPosition, yPosition,
					rotate ? xPosition : zPosition);

				// Centres the attack light on the first line of dice, shifting it half a column
				// once a second column exists.
				float alt = dice.Length > 5 ? 4 : dice.Length - 1;
				float alt2 = dice.Length > 5 ? 0.5f : 0;
				float xPosition2 = -0.35f + (alt2) * 0.33f * sizeMultiplier;
				float zPosition2 = 0.11f + (alt/2f) * 0.33f * sizeMultiplier;

				Vector3 lightOffset = new Vector3(rotate ? zPosition2 : xPosition2, 0,
					rotate ? xPosition2 : zPosition2);
				if (!isDefensive) GUILogic.instance.SetAttackLight(owner.transform.position + offset + lightOffset);

				// Lerp clamps its factor to 0..1, so negative progress holds a die at its start
				// and progress past 1 holds it at its end pose.
				dice[i].transform.position = Vector3.Lerp(startPositions[i], endPosition,
					rollTimeAdjustment[i]);

				dice[i].transform.rotation = Quaternion.Lerp(startRotations[i],
						rotations[results[i]], rollTimeAdjustment[i]);

				Vector2 dicePos = (Vector2) Camera.main.WorldToScreenPoint(dice[i].transform.position);
				// Screen bounds of the dice; a minimum of 0 is treated as not yet set.
				if (dicePos.x < diceExtends.xMin || diceExtends.xMin == 0) diceExtends.xMin = dicePos.x;
				if (dicePos.y < diceExtends.yMin || diceExtends.yMin == 0) diceExtends.yMin = dicePos.y;
				if (dicePos.x > diceExtends.xMax) diceExtends.xMax = dicePos.x;
				if (dicePos.y > diceExtends.yMax) diceExtends.yMax = dicePos.y;
			}


			if (rollDone) {
				if (converted == null) HandleResults();
				else StartCoroutine(ConvertDice());
			}
		}
	}

	/// <summary>
	/// Offensive rolls want Hit or Critical and defensive rolls want Shield; any other face makes
	/// the roll rerollable, and an empty result array never is.
	/// </summary>
	public bool IsRerollable() {
		foreach (int result in results) {
			if (isDefensive == true) {
				if (result != Shield) return true;
			} else {
				if (result != Hit && result != Critical) return true;
			}
		}
		return false;
	}

	public void HandleResults() {
		// A reroll is offered only to the player, only if this roll was not itself a reroll, the
		// player has not used a reroll yet, it is free or mana is left, and some die can still
		// improve.
		if (myEntity.type == EntityType.Player && !wasReroll &&
			!PlayerLogic.Instance.rerollUsed && (freeReroll || myEntity.characterSheet.mana > 0) && IsRerollable()) {

			string tutorialHighlight = null;
			// This is first time for reroll tutorial
			if (!isDefensive && !rerollTut && Meta.tutorialsEnabled) {
				CharacterSheet plrSheet = PlayerLogic.Instance.sheet;
				int hits = BattleHandler.CountHits(this.results);
				if (plrSheet.mana > 0 && hits < 2) {
					IngameUI.instance.ShowTutorial("TUTORIAL_REROLL1", new string[] { hits.ToString() });
					tutorialHighlight = "reroll";
				}
				else if (plrSheet.mana > 0) {
					IngameUI.instance.ShowTutorial("TUTORIAL_REROLL2", new string[] { hits.ToString() });
					tutorialHighlight = "ok";
				}
				rerollTut = true;
			}

			waitingForReroll = true;
			Hilight(targetNumber);

			Follow.instance.DrawDebugRect(diceExtends);

			// The reroll buttons go at the bottom-right of the dice bounds plus 5% of screen
			// width. On a defensive roll whose opponent's dice reach further right, they move left
			// by the bounds width plus 5% plus 50 pixels.
			Vector2 addmin = new Vector2(Screen.width * 0.05f, 0);
			if (isDefensive && opponent != null && opponent.diceExtends.xMax > diceExtends.xMax)
				addmin = new Vector2(diceExtends.width + Screen.width * 0.05f + 50, 0) * -1f;

			Vector2 newPosMin = new Vector2(diceExtends.xMax, diceExtends.yMax) + addmin;
			ControlLogic.Instance.ShowReroll(new ControlLogic.RerollAction(Reroll),
				new ControlLogic.RerollAction(RollOk), newPosMin, tutorialHighlight);
		} else {
			if (rolled != null) rolled(results, myEntity);

			Hilight(targetNumber);
			// Hiding is scheduled here only when there is no opponent or the target is Shield, in
			// which case both holders hide.
			if (opponent == null) Invoke("HideDice", delay);
			else if (targetNumber == Shield) {
				Invoke("HideDice", delay);
				opponent.Invoke("HideDice", delay);
			}
		}
	}

	public void Reroll() {
		// Progress restarts at 0 rather than a negative value, so all rerolled dice move together.
		// Dice that already match the target (a Critical counts for Hit) are locked through
		// ignore, and the rest get new faces. Update then lands them again and calls
		// HandleResults, which no longer offers a reroll because wasReroll is set.
		for (int i = 0; i < rollTimeAdjustment.Length; i++) rollTimeAdjustment[i] = 0;
		rollDone = false;

		if (!freeReroll) myEntity.UseMana(1);
		wasReroll = true;
		PlayerLogic.Instance.rerollUsed = true;

		for (int i = 0; i < dice.Length; i++) {
			if ((targetNumber == Hit && results[i] != targetNumber && results[i] != Critical) ||
				(targetNumber != Hit && results[i] != targetNumber)) {
				results[i] = RollDice(attackType);
			} else {
				// Next reroll won't roll this
				ignore[i] = true;
			}
		}


		converted = myEntity.talents != null ? myEntity.talents.ConvertRolls(results, attackType, isDefensive) : null;
		int[] sheetConverted = myEntity.characterSheet.ConvertRolls(converted == null ? results : converted,
			attackType, isDefensive);
		if (sheetConverted != null) converted = sheetConverted;
	}

	public void RollOk() {
		waitingForReroll = false;

		if (rolled != null) rolled(results, myEntity);
		Invoke("HideDice", delay);
		if (opponent != null) opponent.Invoke("HideDice", delay);
	}

	/// <summary>
	/// Tints each changed die green, turns it to its converted face after 0.2 s and restores its
	/// colour 0.2 s later. The converted faces then become the results before they are handled.
	/// </summary>
	private IEnumerator ConvertDice() {
		Color[] orig = new Color[converted.Length];
		for (int i = 0; i < converted.Length; i++) {
			if (converted[i] != results[i]) {
				Component r = dice[i].GetComponentInChildren(typeof(Renderer));
				orig[i] = ((Renderer)r).material.color;
				((Renderer)(r)).material.color = Color.green;
			}
		}
		yield return new WaitForSeconds(0.2f);
		for (int i = 0; i < converted.Length; i++) {
			if (converted[i] != results[i]) {
				dice[i].transform.rotation = rotations[converted[i]];
			}
		}
		yield return new WaitForSeconds(0.2f);
		for (int i = 0; i < converted.Length; i++) {
			if (converted[i] != results[i]) {
				Component r = dice[i].GetComponentInChildren(typeof(Renderer));
				((Renderer)r).material.color = orig[i];
			}
		}

		results = converted;
		HandleResults();
	}
}
