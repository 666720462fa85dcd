/*
 * Base component for one character ability. Subclasses supply the mana cost, the target check, the
 * activation, the combat value, the damage and the hit reaction, while the many virtual hooks
 * default to zero, null or no action, so a subclass overrides only those it changes. Each instance
 * is owned by the TalentLogic stored in `talents`, and reaches the acting entity and its character
 * sheet through it. A caller uses Activate, which runs the CanBeUsed checks, spends mana and calls
 * ActivateOn, or ends the turn if any check fails. Lasting talents become CharacterStates through
 * AddAsState, which calls SetEffect to show a visual chosen by buffEffectType.
 */
using UnityEngine;

public abstract class Talent : MonoBehaviour {
	public Texture2D acquiredIcon;
	public Texture2D unlockedIcon;
	public Texture2D skillIcon;
	public bool isActive = false;
	public bool isTargeted = false;
	public TalentLogic talents = null;
	public int warriorLevel;
	public int rangerLevel;
	public int mageLevel;
	public int engineerLevel;
	public int baseManaCost;
	public bool piercing = false;
	public bool dontEndTurn = false;
	public Color effectColor;
	public BuffEffectType buffEffectType;
	public Texture2D effectTexture;
	public GameObject effectObject;
	public bool dontDealDamage = false;
	public Texture2D weaponParticleTexture;
	public Texture2D castingParticleTexture;
	
	public Color[] gunEmitterColors;
	
	public bool changeSwingEffectColor = false;
	public Color swingColor;
	
	public bool isItemEffect = false;
	public GameObject castingObject;
	
	public Rect activeSkillIconRect;
	public Rect passiveSkillIconRect;
	public GameObject postCastingObject;
	
	public string descriptionID;
	public bool isBoost;
	/// <summary>
	/// Cache for the boost talent, filled lazily by the myBoost getter from the name of
	/// myBoostPrefab.
	/// </summary>
	private Talent boost;
	public Talent myBoostPrefab;
	
	protected int minRange = 1;
	protected int maxRange = 3;
		
	public bool hasIntParameter
	{
		get
		{
			return GetHasIntParameter();
		}
	}
	public string GetTooltip()
	{
		// The tooltip uses the description key with "_SHORT" appended, placed after the
		// topic-coloured name.
		string desc = descriptionID + "_SHORT";
		return IngameUI.instance.topicColor + name + Color.white + " - " + Screenplay.instance.GetDescription(desc);
	}
	public virtual bool GetFreeReroll()
	{
		Debug.Log ("talent - get free reroll");
		return false;
	}
	protected virtual bool GetHasIntParameter()
	{
		return false;
	}
	public int manaCost
	{
		get
		{
			return GetManaCost();
		}
	}
	/// <summary>
	/// Item effects never count as boosted. Otherwise the boost must resolve through myBoost and
	/// also be owned, by name, by the same TalentLogic.
	/// </summary>
	protected bool HasBoost()
	{
		if (isItemEffect) return false;
		return myBoost != null && talents.HasTalent(myBoost);
	}
	protected abstract int GetManaCost();
	protected abstract bool CanBeUsedOn(MapEntity target);
	protected abstract void ActivateOn(MapEntity target);
	public virtual void TurnStart(MapEntity entity, CharacterState state)
	{
		
	}
	public virtual void TurnStart()
	{
	}
	public virtual void OnKill()
	{
	}
	public virtual int PiercingHit(int damage, AttackType attackType)
	{
		return 0;
	}
	public virtual int GetMagicResistanceBonus(int mr)
	{
		return 0;
	}
	/// <summary>
	/// Returning null means "no conversion". TalentLogic.ConvertRolls keeps the previous result
	/// whenever a talent returns null.
	/// </summary>
	public virtual int[] ConvertRolls(int[] results, AttackType attackType, bool isDefensive)
	{
		return null;
	}
		
	public virtual int[] StateConvertRolls(int[] results, AttackType attackType, bool isDefensive)
	{
		return null;
	}
	public virtual void DamageThrough(int damage, MapEntity attacker)
	{
	}
	
	public virtual void OnPierced(AttackType attackType, int damage)
	{
	}
	/// <summary>
	/// The checks run in order: talents allowed for the entity, then not silenced, then the target
	/// rule, then mana and isActive. The subclass's CanBeUsedOn runs only if all of these pass.
	/// </summary>
	public bool CanBeUsed(MapEntity target)
	{
		if (!talents.entity.CanUseTalents()) 
		{
			Debug.Log ("Can't use talents");
			return false;
		}
			
		if (talents.entity.characterSheet.HasState(CharacterState.Silenced)) 
		{
			Debug.Log ("Silenced");
			return false;
		
		}
			
		// A non-targeted talent may only be used on its owner.
		if (!isTargeted && target != talents.entity)
		{
			Debug.Log ("Wrong target");
			return false;
		}
		
		// Mana equal to the cost is enough: mana 5 with cost 5 passes. A talent that is not active
		// fails whatever the mana.
		if (talents.entity.characterSheet.mana >= manaCost && isActive) 
		{
			return CanBeUsedOn( target ); 
		}
		
		return false;
	}
	
	public virtual int GetToughnessAndDeflectionBonus(bool isState, AttackType attackType, int baseValue)
	{
		return 0;
	}
	
	public virtual int OnPiercingHit(CharacterSheet targetSheet, int damage)
	{
		return 0;
	}
	
	public virtual int GetExtraTurns(MapEntity entity)
	{
		return 0;
	}
	
	/// <summary>
	/// A talent not yet attached to a TalentLogic reports that it has no mana.
	/// </summary>
	public bool HasMana()
	{
		if (talents == null)
			return false;
		
		if (talents.entity.characterSheet.mana >= manaCost)
			return true;
		
		return false;
	}
		
	/// <summary>
	/// A dead target gets no visual. The payload is picked by buffEffectType, and a type outside
	/// the listed cases leaves o null, so nothing is set.
	/// </summary>
	public virtual void SetEffect(MapEntity target, string effectname)
	{
		if (!target.isAlive) 
		{
			Debug.Log ("Target is dead");
			return;
		}
		object o = null; 
		switch(buffEffectType)
		{
		case BuffEffectType.ColorChange: 	 o = effectColor; break;
		case BuffEffectType.Billboard: 		 o = effectTexture; break;
		case BuffEffectType.GameObject: 	 o = effectObject; break;
		case BuffEffectType.GameObjectInPivot:o = effectObject; break;
		case BuffEffectType.TextureChange: 	 o = effectTexture; break;
		}
		if (o != null)
			target.SetEffect( this, effectname, buffEffectType, o ); 
		
	}

	/// <summary>
	/// The visual stays while the target still has a state with this talent's name.
	/// </summary>
	public virtual void RemoveEffect(MapEntity target)
	{
		
		if(target.characterSheet.HasState(name))
			return;
		
		target.RemoveEffect( this, buffEffectType ); 
	}	

	public virtual int ReduceDamage(int baseDamage)
	{
		return 0;
	}
	public virtual int DebuffDamage(int baseDamage, MapEntity target)
	{
		return 0;
	}

	/// <summary>
	/// Shortcut for a non-stackable state of type Talented.
	/// </summary>
	public CharacterState AddAsState(MapEntity target, int dur)
	{
		return AddAsState(target, dur, false);
	}
	public CharacterState AddAsState(MapEntity target, string name, int type, int dur)
	{
		// A power field on the target blocks the state unless the caster pierces power fields.
		// This returns null, so callers must check for it.
		if(target.characterSheet.powerField && !talents.entity.characterSheet.powerFieldPiercer)
		{
			return null;
		}		
		CharacterState state = new CharacterState(target.characterSheet, name, type, dur);
		state.talent = this;
		state.stackable = false;
		if (target.characterSheet.AddState(talents.entity.characterSheet, state)) 
		{
			SetEffect(target, state.talentName);
		}
		// The state is returned even when AddState refused it; only then is no visual applied.
		return state;

	}

	public CharacterState AddAsState(MapEntity target, int dur, bool stackable)
	{
		Debug.Log ("Add As State: " + name + " -> " + target.name);
		CharacterState state = new CharacterState(target.characterSheet, name, CharacterState.Talented, dur);	
		state.talent = this;
		state.stackable = stackable;
		Debug.Log (talents);
		// A talent without an owner adds the state with a null source sheet.
		if (target.characterSheet.AddState(talents == null ? null : talents.entity.characterSheet, state)) 
		{
			SetEffect(target, state.talentName);
		}
		else
		{
			Debug.Log ("Could not add state");
		}
		return state;
	}
		
	public string description
	{
		get {
			return Screenplay.instance.GetDescription(descriptionID);
		}
	}
	
	/// <summary>
	/// The lookup is by prefab name in the owner's talents. While it finds nothing, boost stays
	/// null and the lookup repeats on every access.
	/// </summary>
	public Talent myBoost
	{
		get {
			if (boost == null && myBoostPrefab != null)
				boost = talents.GetTalent( myBoostPrefab.name );
			return boost;
		}
	}
	
	public virtual int GetAttackPower(AttackType type, int value)
	{
		return 0;
	}
		
	/// <summary>
	/// Mana is spent before ActivateOn runs. A failed check ends the owner's turn instead of
	/// returning quietly.
	/// </summary>
	public void Activate(MapEntity target)
	{	
		if (CanBeUsed(target)) 
		{
			talents.entity.UseMana(manaCost);
			ActivateOn(target);
		}
		else
			talents.entity.EndTurn(); 
	}
	
	public virtual void Blocked(AttackType attackType)
	{
	}
	public virtual int GetIntParameter()
	{
		return 0;
	}
	public virtual void SetIntParameter(int param)
	{
	}
	
	/// <summary>
	/// Loads the asset at "Talents/&lt;name&gt;" from Resources and returns its Talent component,
	/// or null if no asset exists.
	/// </summary>
	public static Talent Load(string name)
	{
		Object o = Resources.Load("Talents/" + name);
		if (o != null) 
			return (Talent)((GameObject)o).GetComponent(typeof(Talent)) ;
		
		return null;
	}
	
	public virtual int AdjustDefense(AttackType type, int value)
	{
		return 0;
	}
	public virtual int GetArmorBonus(int armor, AttackType attackType)
	{
		return 0;
	}
	
	/// <summary>
	/// Melee damage goes to the abstract GetDamage(int); every other attack type goes to
	/// GetNonMeleeDamage, which defaults to 0.
	/// </summary>
	public virtual int GetDamage(AttackType type, int damage)
	{
		if (type == AttackType.Melee)
			return GetDamage(damage);
		return GetNonMeleeDamage(type, damage);	
	}
	protected virtual int GetNonMeleeDamage(AttackType type, int damage)
	{
		return 0;
	}
	
	/// <summary>
	/// Attack values go to the abstract GetCombatValue; defense values go to GetDefenseValue, which
	/// defaults to 0.
	/// </summary>
	public int GetCombatValue(AttackType type, int baseValue, bool attack)
	{
		if (attack)
			return GetCombatValue(type, baseValue);
		return GetDefenseValue(type, baseValue);
	}
	public virtual int GetDefenseValue(AttackType type, int baseValue)
	{
		return 0;
	}
	public abstract int GetCombatValue(AttackType attackType, int baseValue);
	public abstract int GetDamage(int basedamage);
	public abstract void OnHit(MapEntity entity, int damage);
}
