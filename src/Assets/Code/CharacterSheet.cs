/*
 * Keeps a creature's combat numbers, hitpoints, mana, timed character states, equipment and
 * stacked inventory, and turns them into attack, defence and damage values during battle. Awake
 * sets hp to the maximum, sizes the state and equipment arrays and builds an ItemState for each
 * inventory entry. Start then shows the equipped models and, one frame later, resolves queued
 * states. An attacker's GetCombatValue, GetPower and GetDamage feed the target's OnAttack, which
 * cuts damage by armor or magic resistance unless the hit count beats toughness or deflection. The
 * inventory and itemStates arrays pair up by index, and equipped is indexed by each item's
 * itemType cast to int. GetSaveString and LoadFromString carry stats, inventory, equipment and
 * states through Toolbox hashtable strings.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Expects a MapEntity on the same GameObject. Awake caches it, and the methods that show floaters,
/// update the HP bar or set weapon models call through it without checking for null.
/// </summary>
public class CharacterSheet : MonoBehaviour, Savable
{

	
	public string displayName;		//Creature name
	
	
	/// <summary>
	/// Ten fixed slots, where null marks a free slot; AddState fills the first free one. OnKilled
	/// and Refresh replace the array with ten empty slots, and LoadFromString sizes it to however
	/// many entries the save held.
	/// </summary>
	private CharacterState[] states; //Character's states
	
	/// <summary>
	/// Current health. Awake and Refresh start it at hitpoints, RecoverHP clamps it to hitpoints,
	/// and OnAttack clamps it to hitpointThreshold on a killing blow.
	/// </summary>
	private int hp;					//Health points

    /// <summary>
    /// Used as the divisor in every proportional-HP calculation, so it needs to be positive for the
    /// HP bar fraction to make sense.
    /// </summary>
    public int hitpoints = 30;				//Maximum health points
	
	public int melee = 1;			//Melee combat value
	
	public int ranged = 1;	//Ranged combat value



    public int magic;				//Magic combat value

    public int baseArmor;				//Armor rating
	
	public int magicResistance;		//Magic resistance
	
	public int baseToughness;			//Toughness against physical attacks
	
	public int baseDeflection;			//Deflect natural attacks
	
	/// <summary>
	/// Capped at 5: RecoverMana clamps to it, CanConsumePotion refuses mana potions at 5, and Awake
	/// and Refresh reset to it.
	/// </summary>
	public int mana;				//Remaining mana

    public bool faerie;             //Faerie

	public int meleePower;			//Power of melee attacks
	
	public int rangedPower;			//Power of ranged attacks
	
	public int magicPower;			//Power of magic attacks

    /// <summary>
    /// When set, both AddState overloads reject states from another character, and OnAttack shows
    /// "No effect!" instead of dealing damage, unless the attacker has powerFieldPiercer.
    /// </summary>
    public bool powerField;            //Power field (retaliates)
    public bool powerFieldPiercer;     //Piercer (bypasses power field)

	/// <summary>
	/// Matched by talent name in the CharacterState overload of AddState; a match blocks the state
	/// and shows an "Immune to" floater.
	/// </summary>
	public Talent[] immunities;		//Immunities
	
	/// <summary>
	/// CheckImmunities combines these flags with the equivalent flags on equipped item effects for
	/// stun and cripple; silence is checked against this sheet's own flag alone.
	/// </summary>
	public bool stunImmunity;
	public bool crippleImmunity;	//Is character immune to cripple?
	public bool silenceImmunity;	//Is character immune to silence?
	
	public float physicalResistance;//Physical damage resistance (all physical attacks)
	public float magicalResistance;	//Magical damage resistance (all magical attacks)
	public float rangedResistance;	//Ranged damage resistance (all ranged attacks)

    public bool ignoreToughness;   //Ignore armor toughness
    public bool ignoreDeflection;  //Ignore deflection

    public bool alwaysExecuteDeathEvent; //Always execute death event despite anything?
	
	/// <summary>
	/// Awake guarantees at least four entries, and FromArray and LoadFromString replace the array
	/// with a new four-entry one. Code that indexes it by attack type relies on AttackType.Melee
	/// and AttackType.Ranged having the same numbers as their item slots.
	/// </summary>
	public Item[] equipped;				//Weapons using
								//Item Slots: 0 melee, 1 ranged, 2 armor

	
	public Item[] inventory;			//Items

    /// <summary>
    /// Parallel to inventory: itemStates[n] holds the quantity (capped at 9 when merging or
    /// loading) and the broken flag for inventory[n]. When an inventory slot is filled, its state
    /// entry is expected to be non-null.
    /// </summary>
    public ItemState[] itemStates;

    /// <summary>
    /// TalentLogic from the same GameObject; it can be null, and GetToughness, GetDeflection,
    /// OnAttack and GetActiveTalents check for that before using it.
    /// </summary>
    private TalentLogic talents;

    /// <summary>
    /// Cached in Awake and exposed through the entity property. It is read without null checks
    /// almost everywhere, so Awake must run before other calls.
    /// </summary>
    private MapEntity myEntity;

	/// <summary>
	/// hp at or below this value counts as dead. OnAttack clamps hp to it and calls Die, and both
	/// AddState overloads refuse new states.
	/// </summary>
	public int hitpointThreshold = 0;		//When does the character die?

	/// <summary>
	/// Consulted only when the power field blocks an attack; if its Check returns true, OnAttack
	/// returns -1 instead of 0.
	/// </summary>
	public MapEvent specialEvent;	//Special event to occur when damaged

    /// <summary>
    /// Applied by RefreshWeapons to characters tagged "Player" when the armor slot is empty.
    /// </summary>
    public UnityEngine.Texture2D nakedTexture;

    /// <summary>
    /// Set by RefreshWeapons from the model the entity attaches to the left hand; gunEmitter holds
    /// that model's child particle emitters, which Shoot fires.
    /// </summary>
    public GameObject gunModel;
    public GameObject meleeModel;
    public ParticleEmitter[] gunEmitter;
    public ParticleEmitter meleeEmitter;

    //-------------------------------------------------------------------------
    // Get hitpoints
    //-------------------------------------------------------------------------
    public int GetHP()
    {
        return hp;
    }

    //-------------------------------------------------------------------------
    // Get name of state
    //-------------------------------------------------------------------------
    public string GetStateName(int type)
    {
        // Scans slots in order and returns the name of the first state matching the type, or an
        // empty string when none matches.
        foreach (CharacterState state in states)
        {
            if (state != null && state.Is(type))
            {
                return state.name;
            }
        }

        return string.Empty;
    }

    //-------------------------------------------------------------------------
    // Add pending state
    //-------------------------------------------------------------------------
    public ArrayList pendingStates;
    /// <summary>
    /// Creates the list on first use. Start walks it once, a frame after the object starts, to
    /// resolve each state's caster and talent and apply its effect, then sets it back to null.
    /// </summary>
    public void AddPendingState(CharacterState state)
    {
        if (pendingStates == null)
        {
            pendingStates = new ArrayList();
        }

        pendingStates.Add(state);
    }

    //-------------------------------------------------------------------------
    // Recover hitpoints
    //-------------------------------------------------------------------------
    public void RecoverHP(int amount)
    {
        // A character already at full health gets no heal and no floater.
        if (hp == hitpoints)
        {
            return;
        }

        hp += amount;
        // The floater is created before the clamp and shows the requested amount: at 25 of 30 hp,
        // healing 10 shows "+10" and ends at 30.
        myEntity.CreateFloaterAbove("+" + amount, GUILogic.GetColour(Colours.HEAL));

        if (hp > hitpoints)
        {
            hp = hitpoints;
        }

        // Passes a 0-to-1 fraction, for example 15 of 30 hp gives 0.5.
        myEntity.UpdateHP((float)hp / (float)hitpoints);
    }

    //-------------------------------------------------------------------------
    // Can the character move?
    //-------------------------------------------------------------------------
    public bool CanMove()
    {
        // Only Rooted and Stunned block movement; other state types leave the character free to
        // move.
        if (HasState(CharacterState.Rooted) ||
            HasState(CharacterState.Stunned))
        {
            return false;
        }

        return true;
    }

    //-------------------------------------------------------------------------
    // Get Proportional HP
    //-------------------------------------------------------------------------
    public float GetProportionalHP()
    {
        return (float)hp / (float)hitpoints;
    }

    //-------------------------------------------------------------------------
    // Get effect of attack type weapon
    //-------------------------------------------------------------------------
    public ItemEffect GetEffect(AttackType attackType)
    {
        // Only melee and ranged weapons carry a queried effect, because the attack type doubles as
        // the equipment slot index; Magic and other types return null.
        if (attackType == AttackType.Melee || attackType == AttackType.Ranged)
        {
            if (equipped[(int)attackType] != null && 
                equipped[(int)attackType].myEffect != null)
            {
                return equipped[(int)attackType].myEffect;
            }
        }

        return null;
    }

    //-------------------------------------------------------------------------
    // Free reroll (via talents)
    //-------------------------------------------------------------------------
    public bool HasFreeReroll()
    {
        // True if any state's talent grants a free reroll, checked slot by slot and stopping at
        // the first hit.
        foreach (CharacterState state in states)
        {
            if (state != null && state.talent != null && state.talent.GetFreeReroll())
            {
                return true;
            }
        }

        return false;
    }

    //-------------------------------------------------------------------------
    // Has free reroll for that talent?
    //-------------------------------------------------------------------------
    public bool FreeRerollFor(Talent talent)
    {
        // Unlike HasFreeReroll, this asks the effects of equipped items whether they grant a
        // reroll for the given talent.
        foreach (Item item in equipped)
        {
            if (item != null && item.myEffect != null && item.myEffect.GiveFreeRerollFor(talent))
            {
                return true;
            }
        }

        return false;
    }

    //-------------------------------------------------------------------------
    // Die, reset states
    //-------------------------------------------------------------------------
    public void OnKilled()
    {
        // Drops all states at once without going through RemoveState, so no talent RemoveEffect,
        // effect-object removal or animation re-enable runs for them.
        states = new CharacterState[10];
    }

    
    protected void Awake()
    {
        // Uses the inspector maximum; LoadFromString may overwrite both values later.
        hp = hitpoints;
        myEntity = (MapEntity)GetComponent(typeof(MapEntity));


        //Defaults
        mana = 5;

		// Arrays shorter than four are replaced, not copied, so any items set on a shorter array
		// are discarded.
		if (equipped == null || equipped.Length < 4)
		{
			equipped = new Item[4];
		}

        talents = (TalentLogic)GetComponent(typeof(TalentLogic));
		
		states = new CharacterState[10];

        // inventory must already be assigned here. Each non-null slot gets a fresh state with
        // quantity 1, and empty slots keep a null state.
        itemStates = new ItemState[inventory.Length];

        for (int n = 0; n < inventory.Length; n++)
        {
            if (inventory[n] != null)
            {
                itemStates[n] = new ItemState();
                itemStates[n].quantity = 1;
            }
        }
			
		// Equipped items missing from the inventory, by name, are added so that every equipped
		// weapon also appears as an owned item.
		foreach (Item item in equipped)
		{
			if (item != null)
			{
				if (!HasItem(item))
				{
					// Adds the prefab component loaded from Resources, not the equipped instance.
					// An item of type Melee named "Sword" loads "Items/Melee/Sword". A missing
					// resource makes the cast or GetComponent call throw.
					AddToInventory((Item)((GameObject)Resources.Load("Items/" + item.itemType.ToString() + "/" + item.name)).GetComponent(typeof(Item)));
				}
			}
		}
    }

	//-------------------------------------------------------------------------
	// Refresh states
	//-------------------------------------------------------------------------
	public void Refresh()
	{
	    // Restores full hp and mana and clears every state slot, but leaves inventory and
	    // equipment alone.
	    hp = hitpoints;
        mana = 5;
		
		states = new CharacterState[10];
	}
	
    //-------------------------------------------------------------------------
    // Add state to the character
    //-------------------------------------------------------------------------
    public bool AddState(CharacterSheet attacker, string name, int type, int duration)
    {
        // Dead characters, or ones at the death threshold, take no new states.
        if (entity.isAlive == false || hp <= hitpointThreshold)
        {
            return false;
        }

		// CheckImmunities also shows the "Immune to" floater, so a rejected state is visible to
		// the player.
		if (CheckImmunities(type))
		{
			return false;
		}

        // States a character applies to itself bypass the power field. When powerField is set,
        // attacker is dereferenced here, so it must be non-null in that case.
        if (attacker != this && powerField && !attacker.powerFieldPiercer)
        {
            return false;
        }

        //Slot to store the state
        int sslot = -1;

        // Keeps scanning after finding a free slot, so an existing state of the same name anywhere
        // in the array is extended instead of being duplicated.
        for (int n = 0; n < states.Length; n++)
        {
            //Did it already exist?  Extend duration
            if (states[n] != null && states[n].name == name)
            {
                states[n].ExtendTo(duration);
                // Returns false because no new slot was used, even though the existing state's
                // duration was extended.
                return false;
            }

            //Otherwise, locate a slot
            if (sslot == -1 && (states[n] == null || states[n].name == null || states[n].name.Trim() == string.Empty))
            {
                sslot = n;
            }
        }

        if (sslot != -1)
        {
            // Stun freezes the animation component; RemoveState turns it back on once no stun
            // state is left.
            if (type == CharacterState.Stunned)
            {
                animation.enabled = false;
            }

            //Create state
            states[sslot] = new CharacterState(this, name, type, duration);
            
            //Add state
            return true;
        }

        // All ten slots hold states with other names, so the state is dropped.
        return false;
    }

	//-------------------------------------------------------------------------
	// Check immunities against stun, cripple, silence
	//-------------------------------------------------------------------------
	public bool CheckImmunities(int type)
	{
		// Gathers stun and cripple immunity from the effects of equipped items so that gear and
		// the sheet's own flags both count.
		bool stunI = false;
		bool cripI = false;
		
		foreach (Item item in equipped)
		{
			if (item != null && item.myEffect != null)
			{
                if (item.myEffect.stunImmunity) { stunI = true; }
                if (item.myEffect.crippleImmunity) { cripI = true; }
			}
		}

        if (type == CharacterState.Stunned)
        {
            if (stunImmunity || stunI)
            {
                // The floater appears whenever this returns true, so calling it only to test
                // immunity still shows text to the player.
                entity.CreateFloaterAbove("Immune to stun", Color.white);
                return true;
            }
        }

        if (type == CharacterState.Rooted)
        {
            if (crippleImmunity || cripI)
            {
                entity.CreateFloaterAbove("Immune to cripple", Color.white);
                return true;
            }
        }

        if (type == CharacterState.Silenced && silenceImmunity)
        {
            entity.CreateFloaterAbove("Immune to silence", Color.white);
            return true;
        }

		return false;
	}

    //-------------------------------------------------------------------------
    // Add CharacterState to the character
    //-------------------------------------------------------------------------
    public bool AddState(CharacterSheet attacker, CharacterState state)
    {
        int sslot = -1;

        // The same gates as the named overload, except that a null attacker passes the power field
        // check instead of being dereferenced.
        if (entity.isAlive == false || hp <= hitpointThreshold)
        {
            return false;
        }

        if (attacker != this && powerField && attacker != null && 
            !attacker.powerFieldPiercer)
        {
            return false;
        }

		if (CheckImmunities(state.stateType))
		{
			return false;
		}
		
		// Talent immunities are only checked for states that carry a resolved talent; states
		// identified by talentName alone skip this check.
		if (state.talent != null)
		{
			foreach (Talent immunity in immunities)
			{
				if (immunity != null && immunity.name == state.talent.name)
				{
                    entity.CreateFloaterAbove("Immune to " + state.name, Color.white);
					return false;
				}
			}
		}
        // Counts copies of a stackable state found so far. With three copies present, a new one
        // takes a free slot and returns true; once a fourth match is found with count already 3,
        // that slot is overwritten instead, so at most four copies coexist.
        int count = 0;

        for (int n = 0; n < states.Length; n++)
        {
			
            if (states[n] != null && states[n].name == state.name)
			{
				if (!state.stackable)
				{
					// A non-stackable state of the same name is replaced outright by the new
					// object, which resets its duration and values; false means no extra slot was
					// used.
					states[n] = state;
					return false;
				}
				else
				{
					if (count == 3)
					{
						states[n] = state;
						return false;
					}

					count++;
				}
			}
			else if (states[n] == null && sslot == -1)
			{
				sslot = n;
			}
        }

        if (sslot != -1)
        {
            states[sslot] = state;
            return true;
        }

        return false;
    }

    //-------------------------------------------------------------------------
    // Remove CharacterState from the character
    //-------------------------------------------------------------------------
    public void RemoveState(CharacterState state)
    {
        // Removes by name, so every stacked copy sharing the name is cleared, not just this
        // instance.
        RemoveState(state.name);
    }

    //-------------------------------------------------------------------------
    // Remove state by name
    //-------------------------------------------------------------------------
    public void RemoveState(string name)
    {
        // The loop doesn't stop at the first match, so all same-name slots are removed and each
        // one's cleanup runs.
        for (int n = 0; n < states.Length; n++)
        {
            if (states[n] != null && states[n].name == name)
            {
                Debug.Log("removing " + name);
                CharacterState state = null;
                state = states[n];
                // The slot is cleared before the HasState check below, so animation comes back
                // only when no other stun state remains.
                states[n] = null;

                if (state.Is(CharacterState.Stunned) && !HasState(CharacterState.Stunned))
                {
                    animation.enabled = true;
                }

                // A resolved talent undoes its own effect; a state that only knows its talent name
                // has the matching effect object removed from the entity instead.
                if (state.talent != null)
                {
                    Debug.Log(state.talent);
                    state.talent.RemoveEffect(entity);
                }
				else if (state.talentName != null && state.talentName != string.Empty)
                {
                    Debug.Log("Removing " + state.talentName);
					entity.RemoveEffectObject(state.talentName);
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    // Check if character has state
    //-------------------------------------------------------------------------
    public bool HasState(int type)
    {
        foreach (CharacterState state in states)
        {
            if (state != null && state.Is(type))
            {
                return true;
            }
        }

        return false;
    }

    //-------------------------------------------------------------------------
    // Check if character has state by name
    //-------------------------------------------------------------------------
    public bool HasState(string name)
    {
        foreach (CharacterState state in states)
        {
            if (state != null && state.name == name)
            {
                return true;
            }
        }

        return false;
    }
	
    //-------------------------------------------------------------------------
    // Does the creature hold iron weapons?
    //-------------------------------------------------------------------------
	public bool HasIronWeapons()
	{
		// Looks through the whole inventory, not just equipped items; OnAttack's extra damage
		// against faeries uses the attacker's equipped weapon instead.
		foreach (Item item in inventory)
		{
			if (item != null && item.iron)
			{
				return true;
			}
		}
		
		return false;
	}

    //-------------------------------------------------------------------------
    // Do a standard rest recovery
    //-------------------------------------------------------------------------
    public void Rest(bool heal)
    {
        // Mana rises by one up to the cap of 5.
        RecoverMana(1);

        if (heal)
        {
            // Heals a fifth of maximum health, truncated: 30 hitpoints heals 6, 12 heals 2.
            RecoverHP((int)(hitpoints * 0.2f));
        }

        foreach (Item item in equipped)
        {
            if (item != null && item.myEffect != null)
            {
                // Equipped item effects get their own rest hook after the character's recovery.
                item.myEffect.OnRest(myEntity);
            }
        }
    }

    //-------------------------------------------------------------------------
    // Check if character has state an return name if the state exists
    //-------------------------------------------------------------------------
    public bool HasState(int type, out string name)
    {
        // name stays empty when no state matches, so callers can use it even when this returns
        // false.
        name = string.Empty;

        foreach (CharacterState state in states)
        {
            if (state != null && state.Is(type))
            {
                name = state.name;
                return true;
            }
        }

        return false;
    }
	
	//-------------------------------------------------------------------------
	// Update character states!
	//-------------------------------------------------------------------------
	public void RunTurn()
	{
		UpdateStates();
	}

    //-------------------------------------------------------------------------
    // Update the character states
    //-------------------------------------------------------------------------
    public void UpdateStates()
    {
		// Each occupied slot advances once per turn through its own Update.
		for (int n = 0; n < states.Length; n++)
		{
			if (states[n] != null)
			{
                states[n].Update();
			}
		}
    }

    //-------------------------------------------------------------------------
    // Find the index of an inventory item
    //-------------------------------------------------------------------------
    public int GetInventoryIndex(Item item)
    {
        // Compares references, while HasItem and RemoveFromInventory compare names, so a
        // separately loaded copy of an owned item isn't found here and gives -1.
        for (int n = 0; n < inventory.Length; n++)
        {
            if (inventory[n] == item)
            {
                return n;
            }
        }

        return -1;
    }

    //-------------------------------------------------------------------------
    // Get quantities of multiple items at once
    //-------------------------------------------------------------------------
    public int[] GetItemQuantities(Item[] items, bool includeEquipped)
    {
        int[] array = new int[items.Length];

        for (int n = 0; n < array.Length; n++)
        {
            int count = GetItemQuantity(items[n]);

            // Excluding equipped items removes one from the count when this exact instance sits in
            // its equipment slot (itemType below 4): two swords with one equipped reports 1.
            if (!includeEquipped && (int)items[n].itemType < 4 && equipped[(int)items[n].itemType] == items[n])
            {
                count--;
            }

            array[n] = count;
        }

        return array;
    }

    //-------------------------------------------------------------------------
    // Get quantity of an inventory item
    //-------------------------------------------------------------------------
    public int GetItemQuantity(Item item)
    {
        // Returns 0 for items not held by reference, so callers don't need to check ownership
        // first.
        if (GetInventoryIndex(item) == -1)
        {
            return 0;
        }

        return itemStates[GetInventoryIndex(item)].quantity;
    }
    
    //-------------------------------------------------------------------------
    // Handle item after post attack
    //-------------------------------------------------------------------------
    public void OnPostAttack(AttackType type)
    {
        // The attack type picks the equipment slot; a null slot falls through without changes.
        Item item = equipped[(int)type];

        ItemState state = null;

        if (GetInventoryIndex(item) != -1)
        {
            state = itemStates[GetInventoryIndex(item)];
        }

        // When the item reports it has been used up, a disposable item loses one unit and the slot
        // is emptied.
        if (item != null && item.Used(state) )
        {
            if (item.disposable)
            {
                RemoveFromInventory(item);
            }
            else if (state.broken)
            {
                // The stored broken flag is cleared and a one-unit broken entry is added; since
                // AddToInventory won't merge entries whose broken flags differ, that entry takes
                // its own slot.
                state.broken = false;
                AddToInventory(item, new ItemState(1, true));
            }

            // The slot is emptied without calling OnUnequip or RefreshWeapons.
            equipped[(int)type] = null;
        }
    }

    //-------------------------------------------------------------------------
    // Equip an item
    //-------------------------------------------------------------------------
    public void Equip(Item item)
    {
        // The old item's OnUnequip runs before the new item's OnEquip so effect bonuses are handed
        // over in order. The inventory isn't checked, so any item can be equipped.
        int slot = (int)item.itemType;
        if (equipped[slot] != null && equipped[slot].myEffect != null) equipped[slot].myEffect.OnUnequip(this);

        //Actually do the equipping
        equipped[slot] = item;
        if (item.myEffect != null) item.myEffect.OnEquip(this);

        RefreshWeapons();
    }

    //-------------------------------------------------------------------------
    // Unequip an item
    //-------------------------------------------------------------------------
    public void Unequip(Item item)
    {
        // Clears the slot matching the item's type, whether or not this item is the one equipped
        // there.
        if (item != null && equipped != null)
        {
            if (item.myEffect != null) item.myEffect.OnUnequip(this);
            equipped[(int)item.itemType] = null;
        }

        RefreshWeapons();
    }

	//-------------------------------------------------------------------------
	// Turn an array into a character sheet
	//-------------------------------------------------------------------------
	public void FromArray(string[] names, string[] values)
	{
		//Parse the names and values arrays line by line
		//to build string arrays that match
		//Using the data to load into our character sheet
		
		for (int n = 0; n < names.Length; n++)
		{
			// names and values are read in pairs, so values needs at least as many entries as
			// names. Unknown keys are ignored and numeric values go through int.Parse, which
			// throws on text that isn't a number.
			string key = names[n];
			string value = values[n];
			
			//Display Name
			if (key == "Display Name")
			{
				this.displayName = value;
			}
			
			//Hitpoints
			if (key == "Hitpoints")
			{
				this.hitpoints = int.Parse(value);
			}
			
			//Melee
			if (key == "Melee")
			{
				this.melee = int.Parse(value);
			}
			
			//Ranged
			if (key == "Ranged")
			{
				this.ranged = int.Parse(value);
			}
			
			//Magic
			if (key == "Magic")
			{
				this.magic = int.Parse(value);
			}
			
			//Armor
			if (key == "Armor")
			{
				this.baseArmor = int.Parse(value);
			}
			
			//Magic Resistance
			if (key == "Magic Res.")
			{
				this.magicResistance = int.Parse(value);
			}
			
			//Toughness
			if (key == "Toughness")
			{
				this.baseToughness = int.Parse(value);
			}
			
			//Deflection
			if (key == "Deflection")
			{
				this.baseDeflection = int.Parse(value);
			}
				
			//Melee Power
			if (key == "Melee POW")
			{
				this.meleePower = int.Parse(value);
			}
			
			//Ranged Power
			if (key == "Ranged POW")
			{
				this.rangedPower = int.Parse(value);
			}
			
			//Magic POW
			if (key == "Magic POW")
			{
				this.magicPower = int.Parse(value);
			}
			
			//Items
			if (key == "Weapon")
			{
				// Quotes are removed and the value may list several items separated by commas.
				value = value.Replace("\"", string.Empty);
				
				string[] orig;
				
				if (value.IndexOf(",") != -1)
				{
					orig = value.Split(new char[] { ','});
				}
				else
				{
					orig = new string[] { value };
				}
				
				// Equipment from an earlier pass is dropped; each listed item goes into the slot
				// of its own type, so a later item of the same type replaces an earlier one.
				equipped = new Item[4];
				
				foreach (string o in orig)
				{
					// The path here is "Items/" plus the name, with no type folder, unlike the
					// paths Awake and the save loader build.
					Item item = (Item)((GameObject)Resources.Load("Items/" + o.Trim())).GetComponent(typeof(Item));
					equipped[(int)item.itemType] = item;
				}
			}
		}
	}

    //-------------------------------------------------------------------------
    // Get all of the character's inventory
    //-------------------------------------------------------------------------
    public Item[] GetAllItems(bool includeEquipped)
    {
        // Items of type Other are never listed.
        ArrayList list = new ArrayList();

        foreach (Item item in inventory)
        {
            if (item != null && item.itemType != ItemSlot.Other)
            {
                // Without includeEquipped, an item is hidden only when it sits in an equipment
                // slot, is that slot's exact instance and is held as a single unit; an equipped
                // sword held twice is still listed.
                if (includeEquipped || (int)item.itemType > 3 || equipped[(int)item.itemType] != item ||
                    GetItemQuantity(item) > 1)
                {
                    list.Add(item);
                }
            }
        }

        return (Item[])list.ToArray(typeof(Item));
    }

    //-------------------------------------------------------------------------
    // Get all dismantlable items
    //-------------------------------------------------------------------------
    public Item[] GetDismantlableItems()
    {
        ArrayList list = new ArrayList();

        // Builds on GetAllItems(false), so a lone equipped item can't be offered for dismantling.
        foreach (Item item in GetAllItems(false))
        {
            if (item != null && item.canBeDismantled)
            {
                list.Add(item);
            }
        }

        return (Item[])list.ToArray(typeof(Item));


    }

    //-------------------------------------------------------------------------
    // Get character inventory of a certain item type
    //-------------------------------------------------------------------------
    public Item[] GetItemsOfType(ItemSlot type)
    {
        ArrayList list = new ArrayList();

        foreach (Item item in inventory)
        {
            if (item != null && item.itemType == type)
            {
                list.Add(item);
            }
        }

        // Copies the list into a typed array by hand; the result is the same as ArrayList.ToArray
        // with a type.
        Item[] k = new Item[list.Count];

        for (int n = 0; n < k.Length; n++)
        {
            k[n] = (Item)list[n];
        }

        return k;
    }

    //-------------------------------------------------------------------------
    // Notify talented states that the turn has started
    //-------------------------------------------------------------------------
    public void TurnStart()
    {
        // Only Talented states with a resolved talent get the turn-start hook, in slot order.
        foreach (CharacterState state in states)
        {
            if (state != null && state.Is(CharacterState.Talented) && state.talent != null)
            {
                state.talent.TurnStart(myEntity, state);
            }
        }
    }

    //-------------------------------------------------------------------------
    // Remove item from inventory
    //-------------------------------------------------------------------------
    public bool RemoveFromInventory(Item item)
    {
        //See where the inventory slot is
        for (int n = 0; n < inventory.Length; n++)
        {
            // Matches by name, takes one unit from the first matching slot and empties the slot at
            // zero. The array isn't compacted, so the hole is reused by AddToInventory later.
            if (inventory[n] != null && inventory[n].name == item.name)
            {
                itemStates[n].quantity--;

                if (itemStates[n].quantity <= 0)
                {
                    itemStates[n] = null;
                    inventory[n] = null;

                    // True only when the slot was emptied, not merely reduced.
                    return true;
                }

                return false;
            }
        }

        return false;
    }


    //-------------------------------------------------------------------------
    // Check to see if the player has an item in a slot
    //-------------------------------------------------------------------------
    public bool HasItemOfType(ItemSlot slot)
    {
        for (int n = 0; n < inventory.Length; n++)
        {
            if (inventory[n] != null && inventory[n].itemType == slot)
            {
                return true;
            }
        }

        return false;
    }

    //-------------------------------------------------------------------------
    // Check to see if the player has an item
    //-------------------------------------------------------------------------
    public bool HasItem(Item item)
    {
        // Matches by name, so any copy loaded from the same prefab counts as held.
        for (int n = 0; n < inventory.Length; n++)
        {
            if (inventory[n] != null && inventory[n].name == item.name)
            {
                return true;
            }
        }

        return false;
    }

    //-------------------------------------------------------------------------
    // Add an item to the inventory, or increment existing slot
    //-------------------------------------------------------------------------
    public void AddToInventory(Item item)
    {
        // A null state means add one unit with default item state.
        AddToInventory(item, null);
    }

    //-------------------------------------------------------------------------
    // Add an item to the inventory, or increment existing slot
    //-------------------------------------------------------------------------
    public void AddToInventory(Item item, ItemState state)
    {
        // Creates ten slots on first use, letting characters with no inventory receive items.
        if (inventory == null)
        {
            inventory = new Item[10];
        }
        if (itemStates == null)
        {
            itemStates = new ItemState[10];
        }

		// The quest system hears about the gain before the item is stored, including when the
		// stack is already at its cap.
		if (tag == "Player")
		{
            if (QuestLogic.instance != null)
            {
                QuestLogic.instance.ItemGained(item);
            }
		}

        for (int n = 0; n < inventory.Length; n++)
        {
            // An item whose name is already held merges into that slot. Without a state, the slot
            // gains one unit; with a state whose broken flag matches, it gains the state's
            // quantity; either way it is capped at 9, so 8 plus 3 gives 9.
            if (inventory[n] != null && inventory[n].name == item.name)
            {
                if (state == null)
                {
                    itemStates[n].quantity++;

                    if (itemStates[n].quantity > 9)
                    {
                        itemStates[n].quantity = 9;
                    }
                }
                else
                {
                    if (state.broken == itemStates[n].broken)
                    {
                        itemStates[n].quantity += state.quantity;

                        if (itemStates[n].quantity > 9)
                        {
                            itemStates[n].quantity = 9;
                        }
                    }
                    else
                    {
                        // Differing broken flags leave this loop and fall through to store the
                        // item in a separate slot.
                        break;
                    }
                }

                return;
            }
        }

        // The first empty slot takes the item, with the given state or a fresh one.
        for (int n = 0; n < inventory.Length; n++)
        {
            if (inventory[n] == null)
            {
                if (state == null)
                {
                    itemStates[n] = new ItemState();
                }
                else
                {
                    itemStates[n] = state;
                }

                inventory[n] = item;
                return;
            }
        }

        // With no free slot, both parallel arrays grow by ten, and the new item goes at the old
        // length, so a full ten-slot inventory puts it at index 10.
        Item[] newArray = new Item[inventory.Length + 10];
        ItemState[] stateArray = new ItemState[inventory.Length + 10];


        for (int n = 0; n < inventory.Length; n++)
        {
            newArray[n] = inventory[n];
            stateArray[n] = itemStates[n];
        }

        newArray[inventory.Length] = item;

        if (state == null)
        {
            stateArray[inventory.Length] = new ItemState();
        }
        else
        {
            stateArray[inventory.Length] = state;
        }

        inventory = newArray;
        itemStates = stateArray;
    }

    //-------------------------------------------------------------------------
    // Get MapEntity
    //-------------------------------------------------------------------------
    public MapEntity entity
    {
        get
        {
            return myEntity;
        }
    }

    //-------------------------------------------------------------------------
    // Get attack type weapon
    //-------------------------------------------------------------------------
    public Item GetWeapon(AttackType attackType)
    {
        return equipped[(int)attackType];
    }

	//-------------------------------------------------------------------------
	// Start
	//-------------------------------------------------------------------------
    protected IEnumerator Start()
    {
        //Default
        if (Meta.newGame && tag == "Player")
        {
            // A new game's player starts with the first inventory item in the melee slot, whatever
            // its type.
            equipped[(int)ItemSlot.Melee] = inventory[0];
        }

        RefreshWeapons();
        // The rest resumes on a later frame, so the objects looked up by name below have had time
        // to initialize.
        yield return null;

		//Add pending states
        if (pendingStates != null)
        {
            foreach (CharacterState state in pendingStates)
            {
				// States loaded with only a talent name find their caster by GameObject name and
				// get the talent from its TalentLogic. If no caster is found, the state is removed
				// by name.
				if (state.talentName != null && state.talent == null)
				{
					GameObject go = GameObject.Find(state.casterName);
					
					if (go != null)
					{
						state.caster = (TalentLogic)go.GetComponent(typeof(TalentLogic));
						state.talent = state.caster.GetTalent(state.talentName);
					}
                    else
                    {
                        RemoveState(state);
                    }
				}
					
                // Applies the effect for every pending state that now has a talent.
                if (state.talent != null)
                {
                    Debug.Log("Setting effect");
					state.talent.SetEffect(entity, state.talentName);
                }
            }

            pendingStates = null;
        }
    }

    //-------------------------------------------------------------------------
    // On disable
    //-------------------------------------------------------------------------
    public void OnDisable()
    {

    }

    //-------------------------------------------------------------------------
    // Setup creature's weapons
    //-------------------------------------------------------------------------
    public void RefreshWeapons()
    {
        //Set the weapons
        if (equipped[(int)ItemSlot.Melee] != null)
        {
            // SetWeapon returns the model attached to the right hand. meleeEmitter is cleared when
            // no model comes back, but this method never assigns it.
            meleeModel = entity.SetWeapon(equipped[(int)ItemSlot.Melee].model, "R Hand");

            if (meleeModel == null)
            {
                meleeEmitter = null;
            }
        }
        else
        {
            // An empty slot still calls SetWeapon with null, so the hand's earlier model is
            // replaced.
            entity.SetWeapon(null, "R Hand");
        }

        if (equipped[(int)ItemSlot.Ranged] != null)
        {
            gunModel = entity.SetWeapon(equipped[(int)ItemSlot.Ranged].model, "L Hand");

            if (gunModel != null)
            {
                // Collects every particle emitter under the gun model so that Shoot fires them all
                // together.
                gunEmitter = gunModel.GetComponentsInChildren<ParticleEmitter>();
            }
            else
            {
                gunEmitter = null;
            }
        }
        else
        {
            entity.SetWeapon(null, "L Hand");
        }



        //Set the texture
        if (tag == "Player")
        {
            // Only characters tagged "Player" change texture: armor provides its own, and no armor
            // shows nakedTexture.
            if (equipped[(int)ItemSlot.Armor] != null)
            {
                entity.SetTexture(equipped[(int)ItemSlot.Armor].armorTexture);
            }
            else
            {
                entity.SetTexture(nakedTexture);
            }
        }
    }

    //-------------------------------------------------------------------------
    // Shoot a weapon
    //-------------------------------------------------------------------------
    public void Shoot()
    {
        if (gunEmitter != null)
        {
            foreach (ParticleEmitter emit in gunEmitter)
            {
                emit.Emit();
            }
        }
    }

    //-------------------------------------------------------------------------
    // Get active talents
    //-------------------------------------------------------------------------
    public Talent[] GetActiveTalents()
    {
        // Null, not an empty array, when no TalentLogic is present, so callers must check for it.
        if (talents == null)
        {
            return null;
        }

        return talents.GetActiveTalents();
    }

    //-------------------------------------------------------------------------
    // Find a potion of a certain type and return its slot
    // Return -1 if it doesn't exist
    //-------------------------------------------------------------------------
    public int FindPotionIndex(PotionType type)
    {
        // Returns the first potion slot of the requested type. Items of potion type are cast to
        // Potion, so potion entries must be that class.
        for (int n = 0; n < inventory.Length; n++)
        {
            Item item = inventory[n];

            if (item != null && item.itemType == ItemSlot.Potion &&
                ((Potion)item).type == type)
            {
                return n;
            }
        }

        return -1;
    }

    //-------------------------------------------------------------------------
    // Convert rolls
    //-------------------------------------------------------------------------
	public int[] ConvertRolls(int[] results, AttackType attackType, bool isDefensive)
    {
        // The first Talented state whose talent returns a converted array wins; null tells the
        // caller that no state changed the rolls.
        foreach (CharacterState state in states)
        {
            if (state != null && state.Is(CharacterState.Talented) && state.talent != null)
            {
                int[] converted = state.talent.StateConvertRolls(results, attackType, isDefensive);

                if (converted != null)
                {
                    return converted;
                }
            }
        }

        return null;
    }

    //-------------------------------------------------------------------------
    // Get a potion count
    //-------------------------------------------------------------------------
    public int GetPotionCount(PotionType type)
    {
        // Reads the quantity of the first matching potion slot, or 0 when there is none.
        int index = FindPotionIndex(type);

        if (index != -1)
        {
            return itemStates[index].quantity;
        }

        return 0;
    }

	//-------------------------------------------------------------------------
	// Check doubling
	//-------------------------------------------------------------------------
	public bool HasDoubleHealthEfficiency()
	{
        // Any equipped item effect with the flag turns the bonus on.
        foreach (Item item in equipped)
        {
            if (item != null && item.myEffect != null && item.myEffect.doubleHealthPotions)
            {
                return true;
            }
        }

        return false;
	}

    //-------------------------------------------------------------------------
    // Can the player consume a potion?
    //-------------------------------------------------------------------------
    public bool CanConsumePotion(PotionType type)
    {
        // Healing at full health and mana at the cap of 5 are refused even when a potion is held.
        if (type == PotionType.Healing && hp == hitpoints)
        {
            return false;
        }
        if (type == PotionType.Mana && mana == 5)
        {
            return false;
        }

        int index = FindPotionIndex(type);

        if (index != -1 && itemStates[index].quantity > 0)
        {
            return true;
        }

        return false;
    }

    //-------------------------------------------------------------------------
    // Consume a potion
    //-------------------------------------------------------------------------
    public bool ConsumePotion(PotionType type)
    {
        // Re-checks through CanConsumePotion so that callers can skip asking first.
        if (!CanConsumePotion(type))
        {
            return false;
        }

        int index = FindPotionIndex(type);

        if (index != -1 && itemStates[index].quantity > 0)
        {
            ((Potion)inventory[index]).Consume(this);
            // The potion's effect runs first, then one unit is removed by name; the last unit
            // frees the slot.
            RemoveFromInventory(inventory[index]);
            return true;
        }

        return false;
    }

    //-------------------------------------------------------------------------
    // Get weapon value
    //-------------------------------------------------------------------------
	public int GetWeaponValue(AttackType attackType, bool attack)
	{
		// Adds attack or defence bonuses from every equipped item, armor included, not just the
		// weapon matching the attack type.
		int iValue = 0;
		
        foreach (Item item in equipped)
        {
            if (item != null)
            {
				iValue += (attack? 
					item.GetAttackBonus(attackType) : 
					item.GetDefenseBonus(attackType));
            }
        }

        return iValue;
	}

	//-------------------------------------------------------------------------
	// Get value in specified slot
	//-------------------------------------------------------------------------
	public int GetCombatValue(AttackType attackType, bool attack, Talent talent)
	{
		int iValue = 0;

        // A weapon effect can swap the attack type, so the stat, talent bonuses and weapon bonuses
        // all use the new type. A melee weapon whose effect overrides to Magic scores with the
        // magic stat.
        if (GetEffect(attackType) != null && GetEffect(attackType).overrideAttackValue)
        {
            attackType = GetEffect(attackType).myAttackType;
        }
		
		// Types other than Melee, Ranged and Magic start from 0.
		switch (attackType)
		{
			case AttackType.Melee	: iValue = melee;	break;
			case AttackType.Ranged	: iValue = ranged;	break;
			case AttackType.Magic	: iValue = magic;	break;
		}

        if (talent != null)
        {
            // The talent sees the value built so far and returns an amount to add.
            iValue += talent.GetCombatValue(attackType, iValue, attack);
        }

        // A Raged character has no defence value at all; this returns before state and weapon
        // bonuses are added.
        if (!attack && HasState(CharacterState.Raged))
        {
            return 0;
        }

        if (HasState(CharacterState.Talented))
        {
            // Each Talented state gets the running total, so earlier bonuses change what later
            // states see.
            foreach (CharacterState state in states)
            {
                if (state != null && state.Is(CharacterState.Talented) && state.talent != null)
                {
                    iValue += state.talent.GetCombatValue(attackType, iValue, attack);
                }
            }
        }
		
        //Add weapon values
		iValue += GetWeaponValue(attackType, attack);
		
		return iValue;
	}
	
	//-------------------------------------------------------------------------
	// Get ID
	//-------------------------------------------------------------------------
	public string GetID()
	{
		// This string is also the key LoadFromString looks up in the parsed save.
		return "CharacterSheet";
	}
	
	//-------------------------------------------------------------------------
	// Save
	//-------------------------------------------------------------------------
	public string GetSaveString()
	{
		// Stats are stored under fixed keys that LoadFromString reads back by name.
		Hashtable h = new Hashtable();
		
		//melee, ranged, magic, hp, hitpoints, mana
		h.Add("melee", melee);
		h.Add("ranged", ranged);
		h.Add("magic", magic);
		
		h.Add("hp", hp);
		h.Add("hitpoints", hitpoints);
		
		h.Add("mana", mana);

		//rolls & power
		h.Add("meleePower", meleePower);
		h.Add("magicPower", magicPower);
		h.Add("rangedPower", rangedPower);
		
		//inventory is a string[] with item names
		if (inventory != null)
		{
            string[] inv = new string[inventory.Length];
            string[] invState = new string[itemStates.Length];

			for (int n = 0; n < inv.Length; n++)
			{
                if (inventory[n] != null)
                {
                    // Entries take the form "type/name", matching the path LoadFromString appends
                    // to "Items/"; empty slots stay null in the list.
                    inv[n] = inventory[n].itemType.ToString() + "/" + inventory[n].name;

                    int quantityValue = itemStates[n].quantity;

                    // The broken flag is folded into the sign: three broken units are saved as
                    // "-3".
                    if (itemStates[n].broken)
                    {
                        quantityValue *= -1;
                    }
                    
                    invState[n] = quantityValue.ToString();
                }
			}
			
			h.Add("inventory", Toolbox.CreateList(inv));
            h.Add("itemStates", Toolbox.CreateList(invState));
		}
		
		if (equipped != null)
		{
			string[] weap = new string[equipped.Length];
			
			for (int n = 0; n < weap.Length; n++)
			{
				if (equipped[n] != null)
				{
					// Stored by name, with the array position as the slot, so loading depends on
					// finding these names in the loaded inventory.
					weap[n] = equipped[n].name;
				}
			}
			
			h.Add("equipped", Toolbox.CreateList(weap));
		}
		
        //States
        if (states != null && states.Length > 0)
        {
            string[] st = new string[states.Length];

            for (int n = 0; n < states.Length; n++)
            {
                if (states[n] != null)
                {
                    // Empty slots are written as empty strings so that the list keeps its length.
                    st[n] = states[n].ToString();
                }
                else
                {
                    st[n] = string.Empty;
                }
            }

            h.Add("states", Toolbox.CreateList(st));
        }

		h.Add("baseArmor", baseArmor);
        // Saved as the text of the bool, which bool.Parse reads back on load.
        h.Add("piercer", powerFieldPiercer.ToString());
		
		return Toolbox.ConvertToString("Component", h);
	}

    /// <summary>
    /// A missing key loads as 0; a present value that isn't an integer throws.
    /// </summary>
    private int Parse(object obj)
    {
        if (obj == null)
        {
            return 0;
        }

        return int.Parse(obj.ToString());
    }
	
	//-------------------------------------------------------------------------
	// Load
	//-------------------------------------------------------------------------
	public void LoadFromString(string saveString)
	{
		// The outer string is parsed first, and the section stored under this class's ID is parsed
		// again into its own table.
		Hashtable h = Toolbox.ParseString(saveString, Toolbox.ParseOptions.ParseComponent);
		
		if (h["CharacterSheet"] != null)
		{
			Hashtable sheetT = Toolbox.ParseString(h["CharacterSheet"].ToString(), Toolbox.ParseOptions.ParseComponent);
			
            //Armor
            baseArmor = Parse(sheetT["baseArmor"]);
			//Initialize the numbers first
            melee = Parse(sheetT["melee"]);
            magic = Parse(sheetT["magic"]);
            ranged = Parse(sheetT["ranged"]);

            meleePower = Parse(sheetT["meleePower"]);
            rangedPower = Parse(sheetT["rangedPower"]);
			magicPower = Parse(sheetT["magicPower"]);
            mana = Toolbox.Parse(sheetT["mana"]);

            // A missing key leaves the current piercer setting unchanged.
            if (sheetT["piercer"] != null)
            {
                powerFieldPiercer = bool.Parse(sheetT["piercer"].ToString());
            }

            hp = Parse(sheetT["hp"]);
            hitpoints = Parse(sheetT["hitpoints"]);

            // After a restart the player gets back at least half of the maximum, using integer
            // division: 30 hitpoints and 10 hp becomes 15.
            if (Meta.restarted && myEntity.type == EntityType.Player && hp < hitpoints / 2)
            {
                hp = hitpoints / 2;
            }

			// hitpoints from the save must be positive for this fraction to mean anything.
			myEntity.UpdateHP((float)hp / (float)hitpoints);
			
			//strings (equipped == strings of inventory items, states = strings)
			if (sheetT["inventory"] != null && sheetT["inventory"].ToString().Trim() != string.Empty)
			{
				// These locals shadow the fields of the same name, which is why the fields are
				// written with "this." below.
				string[] inventory = Toolbox.ParseList(sheetT["inventory"].ToString());
                string[] itemStates = Toolbox.ParseList(sheetT["itemStates"].ToString());

                // Blank entries are removed from both lists separately, which compacts the
                // inventory and keeps names and quantities paired only because the save writes
                // them together for each occupied slot.
                ArrayList cleanList = new ArrayList();
                foreach (string s in inventory)
                {
                    if (s != null)
                    {
                        if (s.Trim() != string.Empty)
                        {
                            cleanList.Add(s);
                        }
                    }
                }

                inventory = (string[])cleanList.ToArray(typeof(string));

                cleanList.Clear();
                foreach (string s in itemStates)
                {
                    if (s != null)
                    {
                        if (s.Trim() != string.Empty)
                        {
                            cleanList.Add(s);
                        }
                    }
                }

                itemStates = (string[])cleanList.ToArray(typeof(string));

                this.inventory = new Item[inventory.Length];
                this.itemStates = new ItemState[inventory.Length];

				for (int n = 0; n < inventory.Length; n++)
				{
					if (inventory[n].Trim() == string.Empty)
					{
						continue;
					}
					
					// A missing resource makes the cast or GetComponent call throw.
					this.inventory[n] = (Item)((GameObject)Resources.Load("Items/" + inventory[n])).GetComponent(typeof(Item));
                    this.itemStates[n] = new ItemState();

                    //Broken or not?  negative is broken
                    int intValue = int.Parse(itemStates[n]);

                    if (intValue > 9)
                    {
                        intValue = 9;
                    }

                    if (intValue < 0)
                    {
                        this.itemStates[n].broken = true;
                    }

                    this.itemStates[n].quantity = Mathf.Abs(intValue);
				}
			}
			
			//weapons from inventory
			if (sheetT["equipped"] != null && sheetT["equipped"].ToString().Trim() != string.Empty)
			{
				// Here inventory is the field, already reloaded above, and a name found in it is
				// equipped at the saved position; names not found leave the slot empty.
				string[] weapon = Toolbox.ParseList(sheetT["equipped"].ToString());
				
				equipped = new Item[4];
				
				for (int n = 0; n < weapon.Length; n++)
				{
					if (weapon[n].Trim() == string.Empty)
					{
						continue;
					}
					
					foreach (Item item in inventory)
					{
						if (item.name == weapon[n])
						{
							equipped[n] = item;
							break;
						}
					}
				}
			}
			
			//States
			if (sheetT["states"] != null && sheetT["states"].ToString().Trim() != string.Empty)
            {
				// Each saved entry, empty strings included, goes through CharacterState.Parse.
				string[] st = Toolbox.ParseList(sheetT["states"].ToString().Trim());
				
				states = new CharacterState[st.Length];
				
				for (int n = 0; n < st.Length; n++)
				{
					states[n] = CharacterState.Parse(this, st[n]);
				}
        	}
		}
		
        // Runs even when the save has no section for this class, so the models match the current
        // equipment either way.
        RefreshWeapons();
    }

    //-------------------------------------------------------------------------
    // Get power in an attack type
    //-------------------------------------------------------------------------
    public int GetPower(AttackType type, Talent talent)
    {
        // Starts from the sheet's own power for the attack type; other types start at 0.
        int power = 0;

        switch (type)
        {
            case AttackType.Melee: power = meleePower; break;
            case AttackType.Ranged: power = rangedPower; break;
            case AttackType.Magic: power = magicPower; break;
        }

        // Adds the matching power from every equipped item, whatever its slot.
        if (equipped != null)
        {
            foreach (Item item in equipped)
            {
                if (item == null)
                {
                    continue;
                }

                switch (type)
                {
                    case AttackType.Melee: power += item.meleePower; break;
                    case AttackType.Ranged: power += item.rangedPower; break;
                    case AttackType.Magic: power += item.magicPower; break;
                }
            }
        }

        if (myEntity.currentCircle != null)
        {
            // The circle the entity stands in and then the talent each see the running total, so
            // their bonuses can scale with it.
            power += myEntity.currentCircle.GetAttackPower(type, power);
        }

        if (talent != null)
        {
            power += talent.GetAttackPower(type, power);
        }

        return power;
    }
	
	//-------------------------------------------------------------------------
	// Get the damage
	//-------------------------------------------------------------------------
	public int GetDamage(AttackType attackType, int hits, Talent talent, out int talentDamage)
	{
        // Example: power 5 and a weapon dealing 4 gives 9; a talent returning 3 and one Talented
        // state adding 1 make talentDamage 4, and 13 is returned.
        int power = GetPower(attackType, talent);
        int basePower = power;
		
		int itemValue = 0;
		
        string weaponName = string.Empty;
        string talentName = string.Empty;
        //Get weapon damage if Melee or Range (this doesn't work for magic!)
        if (attackType == AttackType.Melee || attackType == AttackType.Ranged)
        {
            // Magic attacks get no weapon damage; only melee and ranged look up their weapon.
            if (GetWeapon(attackType) != null)
            {
				itemValue = GetWeapon(attackType).GetDamage();
                weaponName = GetWeapon(attackType).name;
				power += itemValue;
            }
        }
		
		//Get talent damage, simply the attribute value for now
		if (talent != null)
		{
            // The talent sees power including weapon damage.
            talentDamage = talent.GetDamage(power);
            talentName = talent.name;
		}
        else
        {
            talentDamage = 0;
        }

        // The breakdown is reported before state bonuses are added, so it shows the base, weapon
        // and talent parts only.
        BattleHandler.instance.CreateDamageString(attackType, weaponName, itemValue, basePower, talentName, talentDamage);

        int damage = power;
        if (HasState(CharacterState.Talented))
        {
            foreach (CharacterState state in states)
            {
                if (state != null && state.Is(CharacterState.Talented) && state.talent != null)
                {
                    Debug.Log(state.talent.name);
                    //Amount added by talent receiving
                    talentDamage += state.talent.GetDamage(attackType, damage);
                }
            }
        }
		
        power += talentDamage;
		return power;
	}
	
	//-------------------------------------------------------------------------
	// Armor effectiveness
	//-------------------------------------------------------------------------
	public int GetArmorValue(AttackType attackType)
	{
		// Base armor plus every equipped item's armor, then Talented states each get the running
		// total and add their bonus.
		int value = baseArmor;
		
        foreach (Item item in equipped)
        {
            if (item != null)
            {
                value += item.armor;
            }
        }

        if (HasState(CharacterState.Talented))
        {
            foreach (CharacterState state in states)
            {
                if (state != null && state.Is(CharacterState.Talented) && state.talent != null)
                {
                    value += state.talent.GetArmorBonus(value, attackType);
                }
            }
        }

		return value;
	}

	//-------------------------------------------------------------------------
	// Toughness effectiveness
	//-------------------------------------------------------------------------
	public int GetToughness(AttackType attackType)
	{
		// Base plus item toughness, then the TalentLogic bonus computed from that sum.
		int value = baseToughness;
		
        foreach (Item item in equipped)
        {
            if (item != null)
            {
                value += item.toughness;
            }
        }
		
		if (talents != null)
		{
			value += talents.GetToughnessAndDeflection(attackType, value);
		}

        //Add additional bonuses from states
        int beforeValue = value;
        foreach (CharacterState state in states)
        {
            if (state != null && state.Is(CharacterState.Talented) && state.talent != null)
            {
                value += state.talent.GetToughnessAndDeflectionBonus(true, attackType, beforeValue);
            }
        }
		
		return value;
	}
	
	//-------------------------------------------------------------------------
	// Deflection effectiveness
	//-------------------------------------------------------------------------
	public int GetDeflection()
	{
		// Deflection is what magic hits are compared against in OnAttack, which is why talents are
		// queried with AttackType.Magic.
		int value = baseDeflection;
	
        foreach (Item item in equipped)
        {
            if (item != null)
            {
                value += item.deflection;
            }
        }
		
		if (talents != null)
		{
			value += talents.GetToughnessAndDeflection(AttackType.Magic, value);
		}

        //Add additional bonuses from states
        int beforeValue = value;
        foreach (CharacterState state in states)
        {
            if (state != null && state.Is(CharacterState.Talented) && state.talent != null)
            {
                value += state.talent.GetToughnessAndDeflectionBonus(true, AttackType.Magic, beforeValue);
            }
        }

        return value;
	}
	
	//-------------------------------------------------------------------------
	// Magic resistance value
	//-------------------------------------------------------------------------
	public int GetMagicResistance()
	{
		int value = magicResistance;
		
        foreach (Item item in equipped)
        {
            if (item != null)
            {
                value += item.magicResistance;
            }
        }

        // Each Talented state gets the base-plus-items total, not the running total, and its bonus
        // adds to value2.
        int value2 = value;
		
        if (HasState(CharacterState.Talented))
        {
            foreach (CharacterState state in states)
            {
                if (state != null && state.Is(CharacterState.Talented) && state.talent != null)
                {
                    value2 += state.talent.GetMagicResistanceBonus(value);
                }
            }
        }
		
		return value2;
	}
	
    //-------------------------------------------------------------------------
    // Recover SP (mana)
    //-------------------------------------------------------------------------
	public void RecoverMana(int amount)
	{
		// Mana at or above the cap is left alone with no floater; otherwise it rises and is
		// clamped to 5.
		if (mana < 5)
		{
			mana += amount;
			
			if (mana > 5)
			{
				mana = 5;
			}
			
            if (myEntity.type == EntityType.Player)
            {
                PlayerLogic.Instance.UpdateStatusBar();
            }

            // The floater shows the requested amount, not what was actually added: at 4 mana,
            // recovering 2 shows "+2 mana".
            myEntity.CreateFloaterAbove("+" + amount + " mana", GUILogic.GetColour(Colours.MANA));
		}
	}
	
    //-------------------------------------------------------------------------
    // Handle an attack with standard mapping
    //-------------------------------------------------------------------------
    public int OnAttack(MapEntity attacker, AttackType attackType, int hits, int damage, int talentDamage, Talent talent)
    {
        // A power field absorbs the whole hit. The return is 0, or -1 when the special event's
        // check returns true.
        if (attacker != null && powerField && !attacker.characterSheet.powerFieldPiercer)
        {
            myEntity.CreateFloaterAbove("No effect!", Color.white);

			if (specialEvent != null && specialEvent.Check(entity, attacker.EndTurn))
			{
				return -1;
			}

            return 0;
        }

        bool piercing = false;
		
		// Magic compares hits with deflection: with deflection 5, 4 hits and damage 10 against
		// resistance 3 leave 7, while 6 hits pierce and keep all 10.
		if (attackType == AttackType.Magic)
		{
			if (hits <= GetDeflection())
			{
				int resistance = GetMagicResistance();
				damage -= resistance;
			}
			else
			{
				piercing = true;
			}
		}
		else if (attackType != AttackType.Debuff)
		{
			// Physical hits compare with toughness and subtract armor; a piercing talent always
			// pierces. Debuff damage skips both checks and never pierces.
			if (hits <= GetToughness(attackType) && (talent == null || talent.piercing == false))
			{
				int armor = GetArmorValue(attackType);
				damage -= armor;
			}
			else
			{
				piercing = true;
			}
		}

        int beginningDamage = damage;

        if (piercing)
        {
            if (talent != null)
            {
                // On a pierce the attacking talent and then the attacker's talents may add damage,
                // and this character's talents are told the result.
                damage += talent.OnPiercingHit(this, damage);
            }
			
			if (attacker != null && attacker.talents != null)
			{
				damage += attacker.talents.PiercingHit(damage, attackType);
			}
			
			if (talents != null)
			{
				talents.OnPierced(attackType, damage);
			}
			
			// The piercing tutorial only appears in the two named intro levels.
			if (Application.loadedLevelName == "Intro-ingame" || Application.loadedLevelName == "Intro-outside")
			{
				IngameUI.instance.ShowTutorial("TUTORIAL_PIERCING");
			}
        }

        // Reductions can bring damage to zero or below, which skips all of the effects below.
        if (damage > 0)
        {
            //DEBUFF TALENT DAMAGE
			if (HasState(CharacterState.Talented))
			{
				// Every Talented state sees the same pre-state damage, and the talent making the
				// attack is skipped so it doesn't affect its own hit.
				int modValue = damage;

				foreach (CharacterState state in states)
				{
					if (state != null && state.Is(CharacterState.Talented) && state.talent != null && talent != state.talent)
					{
						int value = state.talent.DebuffDamage(modValue, myEntity);
						damage += value;
                        state.talent.DamageThrough(modValue, attacker);
					}
                }
			}

            //Iron weapons deal extra damage to faeries

            if (attackType != AttackType.Magic && attackType != AttackType.Debuff &&
                attacker != null && attacker.characterSheet.GetWeapon(attackType) != null)
            {
                // Iron weapons deal 30% extra to faeries, rounded up: 10 becomes 13, and 7 becomes
                // 10.
                if (attacker.characterSheet.GetWeapon(attackType).iron && faerie)
                {
                    damage += Mathf.CeilToInt((float)damage * 0.30f);
                }
            }

			if (talents != null)
			{
				// The defender's talents return an amount to subtract from the final damage.
				damage -= talents.ReduceDamage(damage);
			}

			hp -= damage;

            if (piercing)
            {
                Follow.instance.Shake(.50f);
            }

            if (damage < beginningDamage)
            {
                beginningDamage = damage;
            }

			int normalDamage = damage;
            if (talentDamage > 0)
            {
                normalDamage -= talentDamage;
            }

            if (normalDamage < 0)
            {
                normalDamage = 0;
            }

            // Debuff damage is labelled with the talent's name, so a Debuff attack needs a
            // non-null talent. Piercing hits use the critical colour.
            myEntity.CreateFloaterAbove((attackType == AttackType.Debuff ? talent.name + ": " : string.Empty) + damage, piercing ? GUILogic.GetColour(Colours.CRITICAL) : Color.white);

            if (attacker != null)
            {
                // Hit effects need both the gore setting and a known attacker, since the effect is
                // turned to face it.
                if (Settings.gore)
                {
                    string hitEffect = "EffectHitNormal";

                    if (piercing)
                    {
                        hitEffect = "EffectHitPiercing";
                    }

                    InstantiateHitEffect(hitEffect, attacker);
                }
            }

            // hp can't fall below the threshold. The killing talent is told before the entity
            // dies.
            if (hp <= hitpointThreshold)
            {
                hp = hitpointThreshold;

                if (talent != null)
                {
                    talent.OnKill();
                }

                myEntity.Die();
            }
            else
            {
                // Survivors broadcast to components on this GameObject; DontRequireReceiver keeps
                // it quiet when none handle the message.
                SendMessage("AttackResponce", SendMessageOptions.DontRequireReceiver);
            }

            myEntity.UpdateHP((float)hp / (float)hitpoints);
        }
        else
        {
            myEntity.CreateFloaterAbove("No damage!", Color.white);
        }

        // Negative damage is reported as 0; -1 only comes from the power-field branch.
        return damage < 0 ? 0 : damage;
    }

    //-------------------------------------------------------------------------
    // Spawn a hit effect on the character, facing the attacker
    //-------------------------------------------------------------------------
    public void InstantiateHitEffect(string effectString, MapEntity attacker)
    {
        // The effect is rotated to look from this character toward the attacker.
        Quaternion rotation = Quaternion.LookRotation(attacker.transform.position - transform.position);

        Transform spawnProp = ((GameObject)Instantiate(BattleHandler.instance.GetAttackEffect(effectString), Vector3.zero, rotation)).transform;

        // The spawn position doesn't matter: parenting to the "Spine" transform and zeroing the
        // local position puts the effect on that bone.
        spawnProp.parent = myEntity.FindHand(transform, "Spine");
        spawnProp.localPosition = Vector3.zero;
    }
	
	//-------------------------------------------------------------------------
	// Update
	//-------------------------------------------------------------------------
	void Update ()
	{
	}
}
