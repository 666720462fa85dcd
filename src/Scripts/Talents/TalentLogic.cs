/*
 * Per-entity container for talents. On Awake it instantiates each prefab in talentPrefabs under a
 * child "Talents" GameObject, links each one back here, and places active ones into skill slots,
 * of which there are at most maxSkills. `_talents` holds every owned talent (entries may be null),
 * and `skills` holds the subset the entity can trigger, matched by name. Combat code calls
 * aggregate methods that loop over all talents, summing bonuses or chaining roll conversions. As a
 * Savable it writes both arrays to a string and rebuilds them on load by loading prefabs by name,
 * so talent names must match their Resources assets.
 */
using UnityEngine;
using System.Collections;

public class TalentLogic : MonoBehaviour, Savable {
	public Talent[] talentPrefabs;
	private Talent[] _talents;
	public int targetedCount = 2;
	public int nontargetedCount = 4;
	private MapEntity _entity;
	/// <summary>
	/// Fixed array of maxSkills slots; a null entry is a free slot.
	/// </summary>
	private Talent[] skills;
	public const int maxSkills = 5;
	private GameObject talentsObject;
		
	public Talent[] talents
	{
		get {
			return _talents;
		}
	}
	/// <summary>
	/// Fetched lazily from the same GameObject and cached.
	/// </summary>
	public MapEntity entity
	{
		get {
			if (_entity == null)
				_entity = (MapEntity) GetComponent( typeof(MapEntity));
			return _entity;
		}
	}

	public void Blocked(AttackType attackType)
	{
		foreach (Talent talent in talents)
		{
			if (talent != null)
				talent.Blocked(attackType);
		}
	}

	protected void Awake()
	{
		skills = new Talent[maxSkills];
		_talents = new Talent[talentPrefabs.Length];

		if (talentsObject == null)
		{
			talentsObject = new GameObject("Talents");
			talentsObject.transform.parent = transform;
		}


		// When a saved level is being loaded and was not restarted, no talents are created here,
		// and _talents stays all null until LoadFromString fills it.
		if (!Meta.saveGame || !Meta.IsSavedLevel() || Meta.restarted)
		{
			for (int i = 0; i < talentPrefabs.Length; i++) 
			{
				_talents[i] = CreateTalent(talentPrefabs[i]);
				Activate(_talents[i], GetNextFreeSkillSlot());

			}
		}

	}
	
	/// <summary>
	/// Returns the index of the first empty slot, or -1 once all maxSkills slots are filled.
	/// </summary>
	public int GetNextFreeSkillSlot()
	{
		for (int i = 0; i < skills.Length; i++) 
		{
			if (skills[i] == null)
				return i;
		}	
		return -1;
	}
	
	/// <summary>
	/// Silence rejects at once; otherwise the result is true if any slotted skill can be used on
	/// the target.
	/// </summary>
	public bool CanBeUsed(MapEntity target) 
	{
		if (entity.characterSheet.HasState( CharacterState.Silenced ))
			return false;

		foreach (Talent talent in skills) 
		{
			if (talent != null)
			{
				if (talent.CanBeUsed(target))
					return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns null when a child with the prefab's name already exists, so no duplicate is created.
	/// The clone is renamed to the prefab name, dropping Unity's "(Clone)" suffix, so name lookups
	/// and save strings match the asset.
	/// </summary>
	private Talent CreateTalent(Talent prefab)
	{
		foreach (Transform t in talentsObject.transform) {
			if (t.name == prefab.name)
			{
				//Do not copy existing talents from prefabs
				return null;
			}
		}
		
		Talent talent = (Talent) Instantiate(prefab);
		talent.transform.parent = talentsObject.transform;
		talent.talents = this;
		
		talent.name = prefab.name;		
		return talent;
	}
			
	void Start () 
	{
	}
	
	/// <summary>
	/// Returns the total reduction, not the reduced damage: talents returning 1 and 2 give 3.
	/// </summary>
	public int ReduceDamage(int baseDamage)
	{
		int damage = 0;
		foreach (Talent talent in talents) 
		{
			if (talent != null)
			{
				damage += talent.ReduceDamage(baseDamage);
			}
		}
		return damage;
	}
	
	/// <summary>
	/// Matches by name, so a prefab and its instance count as the same talent.
	/// </summary>
	public bool IsActivated(Talent talent)
	{
		if (talent == null)
		{
			return false;
		}
		foreach (Talent t in skills) 
		{
			if (t!= null && talent.name == t.name)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// A call is ignored when there is no free slot (-1), when the talent is passive, or when it is
	/// already slotted. The slot stores the owned instance with the same name, not the argument,
	/// and nothing is stored if no talent is owned.
	/// </summary>
	public void Activate(Talent talent, int index)
	{
		if (index == -1) return;
		if (!talent.isActive) return;
		if (IsActivated(talent)) return;
		foreach (Talent t in _talents) 
		{
			if (t != null && t.name == talent.name)
			{
				skills[index] = t;
				return;
			}
		}
		
	}
	
	/// <summary>
	/// Clears the first slot whose name matches. The gap left behind is reused by
	/// GetNextFreeSkillSlot.
	/// </summary>
	public void Deactivate(Talent talent)
	{
		for (int i = 0; i < skills.Length; i++) 
		{
			if (skills[i] != null && skills[i].name == talent.name)
			{
				skills[i] = null;
				return;
			}
		}
		
	}
	
	public int GetSkillCount()
	{
		int count = 0;
		foreach (Talent t in skills) 
		{
			if (t != null)
				count++;
		}
		return count;
	}
	
	public int GetArmor(int baseArmor, AttackType attackType)
	{
		int b = 0;
		foreach (Talent talent in talents) 
		{
			if (talent != null)
				b += talent.GetArmorBonus(baseArmor, attackType);
		}
		return b;
	}
	
	public void OnPierced(AttackType attackType, int damage)
	{
		foreach (Talent talent in talents) 
		{
			if (talent != null)
				talent.OnPierced(attackType, damage);
		}
	}
	public int PiercingHit(int damage, AttackType attackType)
	{
		int extraPoints = 0;
		foreach (Talent talent in talents) 
		{
			if (talent != null)
				extraPoints += talent.PiercingHit(damage, attackType);
		}
		return extraPoints;
	}
	
	/// <summary>
	/// Each talent receives the rolls as converted so far. Returns null if no talent converted
	/// anything, so the caller must fall back to the original results; for example, A converting
	/// and B returning null yields A's array.
	/// </summary>
	public int[] ConvertRolls(int[] results, AttackType attackType, bool isDefensive)
	{
		int[] newResults = null; 
		foreach (Talent talent in talents) 
		{
			if (talent != null)
			{
				int[] new_rolls = talent.ConvertRolls(newResults == null ? results : newResults, attackType, isDefensive);
				if (new_rolls != null)
					newResults = new_rolls;
			}
		}
		return newResults;
	}
		
		
	/// <summary>
	/// Yields every entry, including null ones.
	/// </summary>
	public IEnumerator GetEnumerator()
	{
		foreach (Talent talent in talents) {
			yield return talent;
		}
	}
	
	public string GetID() {
		return "TalentLogic";	
	}
	
	/// <summary>
	/// Returns the first talent with that name; logs a warning and returns null if none matches.
	/// </summary>
	public Talent GetTalent(string name)
	{
		foreach (Talent talent in talents) {
			if (talent != null && talent.name == name)
				return talent;
		}
		
		Debug.LogWarning ("Talent " + name + " not found!");
		return null;
	}
	
	/// <summary>
	/// Nulls the entry instead of shrinking the array, so other indices stay stable. Skill slots
	/// are not touched.
	/// </summary>
	public void RemoveTalent(Talent talent)
	{
		for (int i = 0; i < talents.Length; i++) 
		{
			if (talents[i] == talent)
				talents[i] = null;
		}
	}
	
	public string GetSaveString()
	{
		Hashtable values = new Hashtable();
		
		if (talents != null)
			values.Add("talents", Toolbox.CreateList(talents));
		
		if (skills != null)
			values.Add("skills", Toolbox.CreateList(skills));
		

		
		return Toolbox.ConvertToString("Component", values);
	}

	public void TurnStart()
	{
		foreach (Talent talent in talents) 
		{
			if (talent != null) 			
				talent.TurnStart();
		}
	}

	/// <summary>
	/// The Talents child is recreated so that CreateTalent's duplicate-name check does not reject
	/// the talents being loaded.
	/// </summary>
	public void LoadFromString(string saveString)
	{
		Hashtable values = Toolbox.ParseString(saveString, Toolbox.ParseOptions.ParseComponent);

		
		if (talentsObject != null)
		{
			Destroy(talentsObject);
			talentsObject = new GameObject("Talents");
			talentsObject.transform.parent = transform;
		}
		
		if (values["TalentLogic"] != null)
		{
			Hashtable logic = Toolbox.ParseString(values["TalentLogic"].ToString(), Toolbox.ParseOptions.ParseComponent);
			
			if (logic["talents"] != null && logic["talents"].ToString().Trim() != string.Empty) 
			{
				string[] talents = Toolbox.ParseList(logic["talents"].ToString());
				_talents = new Talent[talents.Length];
				// Entries are rebuilt at their saved index. Blank or unloadable names leave null
				// there, so positions are kept.
				for (int i = 0; i < talents.Length; i++) 
				{
					if (talents[i].Trim() == string.Empty) 
						continue;

					Talent prefab = Talent.Load(talents[i]);
					Talent talent = prefab != null ? CreateTalent(prefab) : null;
					if (talent == null)
					{
						Debug.LogError("Error!!!!");
					}
					
					_talents[i] = talent;
				}
				
			}
			// Skills are resolved with GetTalent against the freshly loaded _talents, so the
			// talents list must be processed first.
			if (logic["skills"] != null && logic["skills"].ToString().Trim() != string.Empty) 
			{
				string[] talents = Toolbox.ParseList(logic["skills"].ToString());
				skills = new Talent[maxSkills];
				for (int i = 0; i < talents.Length; i++) 
				{
					if (talents[i].Trim() == string.Empty) 
						continue;
					skills[i] = GetTalent(talents[i]);
				}
			}

			// The skill panel refresh only runs for the player and only once the panel is
			// initialized.
			if (name == "Player" && SkillPanel.instance != null)
			{
				if (SkillPanel.instance.isInitialized)
				{
					SkillPanel.instance.AddIconsToTexture( this );
					SkillPanel.instance.UpdatePanel( this );
				}
			}
		}	
		
	}

	public bool HasTalent( string talentName )
	{
		foreach (Talent talent in talents) 
		{
			if (talent != null)
			{
				if (talentName == talent.name)
					return true;
			}
		}
		
		return false;
		
	}
	
	/// <summary>
	/// Only boost talents contribute here, always asked with isState false.
	/// </summary>
	public int GetToughnessAndDeflection(AttackType attackType, int baseValue)
	{
		int value = 0;
		foreach (Talent talent in talents) 
		{
			if (talent != null)
			{
				if (talent.isBoost)
					value += talent.GetToughnessAndDeflectionBonus(false, attackType, baseValue );
			}
		}
		return value;
	}	

	public bool HasTalent(Talent target)
	{
		if (target == null)
			return false;
		
		return HasTalent( target.name );
	}

	/// <summary>
	/// Grows the array by one. CreateTalent returns null if a child with that name already exists,
	/// which leaves a null entry at the end.
	/// </summary>
	public void AddTalent(Talent talent) 
	{
		Talent[] talents = new Talent[this.talents.Length + 1];
		talent.talents = this;
		System.Array.Copy(this.talents, talents, this.talents.Length);
		talents[this.talents.Length] = CreateTalent(talent);
		this._talents = talents;
	}

	/// <summary>
	/// Returns the live slot array, so writes by the caller change the slots directly.
	/// </summary>
	public Talent[] GetActiveTalents()
	{
		return skills;
	}

}
