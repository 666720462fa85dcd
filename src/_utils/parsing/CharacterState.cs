/*
 * Holds one timed status effect of a character sheet and its text form
 * 'name:type:duration:damage', optionally followed by ':talentName:casterName'. Parse returns null
 * for blank text or a blank name. When the talent and caster fields are present, Parse passes the
 * state to sheet.AddPendingState. Update counts the duration down once per call and removes the
 * state from its sheet when it reaches zero.
 */
using UnityEngine;

[System.Serializable]
public class CharacterState {
	public string name;
	private int type, duration;
	private Talent _talent;
	public string casterName;
	private CharacterSheet mySheet;
	public int value;
	public bool stackable;
	public int damage;
	public TalentLogic caster;
	public string talentName;

	// Status effect types
	public static int Rooted = 1;
	public static int Stunned = 2;
	public static int Talented = 3;
	public static int Bleeding = 4;
	public static int Raged = 5;
	public static int Silenced = 6;

	public CharacterState(CharacterSheet mySheet, string name, int type, int duration) {
		this.name = name;
		this.type = type;
		this.duration = duration;
		this.mySheet = mySheet;
	}

	public Talent talent {
		get { return _talent; }
		set {
			if (value != null) {
				Debug.Log ("Setting talent " + value.name + " for " + name);
				talentName = value.name;
				_talent = value;
			} else Debug.Log ("Setting talent = null: " + name);
		}
	}

	public int stateType {
		get { return type; }
	}

	public static CharacterState Parse(CharacterSheet sheet, string str) {
		if (str.Trim() == string.Empty) return null;

		string[] split = str.Split(":"[0]);
		if (split[0].Trim() == string.Empty) return null;

		CharacterState state = new CharacterState(sheet, split[0].Trim(),
			Toolbox.ParseInt(split[1]), Toolbox.ParseInt(split[2]));
		state.damage = Toolbox.ParseInt(split[3]);

		if (split.Length >= 6) {
			state.casterName = split[5].Trim ();
			state.talentName = split[4].Trim();
			sheet.AddPendingState(state);
		}

		return state;
	}

	public bool Is(int type) {
		// An unnamed or expired state matches no type, so callers can test Is(Stunned) without
		// checking the duration first.
		if (name == string.Empty || duration < 1) return false;
		return this.type == type;
	}

	public void ExtendTo(int duration) {
		this.duration = duration;
	}

	public void Update() {
		if (mySheet == null) return;

		// A state that names a talent but has none set ends on this call: duration becomes 1, then
		// drops to 0 and the state is removed.
		if (talentName != null && talentName != string.Empty && talent == null) {
			Debug.Log ("Talent = null!");
			duration = 1;
		}

		duration--;
		if (duration <= 0) mySheet.RemoveState(this);
	}

	public override string ToString() {
		// Talent fields are written only when a talent is set; Parse reads them back as talentName
		// and casterName.
		return name + ":" + type + ":" + duration + ":" + damage +
			(talent == null ? string.Empty : ":" + talent.name + ":" + talent.talents.name);
	}
}
