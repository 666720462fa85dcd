/*
 * Holds an equippable item's stats and turns them into game behavior. FromArray fills the stat
 * fields from parallel heading and value rows, and GetDescription renders the non-zero stats as
 * text for the UI. The combat helpers read the stats back per attack type, roll damage and check
 * range. Used decides, on each use, whether a consumable runs out or the item breaks. ItemState
 * carries the per-copy quantity and broken flag that Used changes, while Used leaves the stat
 * fields here untouched.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
	public int minimumDamage;
	public int maximumDamage;
	public int attackBonus;
	public int meleeAttack;
	public int meleeDefense;
	public int rangedAttack;
	public int rangedDefense;
	public int magicAttack;
	public int magicDefense;
	public int armor;
	public int magicResistance;
	public GameObject model;
	public ItemSlot itemType;
	public bool disposable = false;
	public int breakdown = 0;

    public int toughness = 0;
    public int deflection = 0;
    public bool canBeDismantled = false;
    public int brass = 0;
    public int gears = 0;
    public int amber = 0;
	public bool iron = false;
		
	public Texture2D icon;
	public Texture2D armorTexture;

	public int meleePower;
	public int rangedPower;
	public int magicPower;

	public ItemEffect myEffect;
	
	/// <summary>
	/// Range bounds used by IsWithinRange, inclusive at both ends; they are private and nothing in
	/// this class changes them.
	/// </summary>
	int minRange = 1;
	int maxRange = 3;
    public int cost;
    public ItemRarity rarity;

    public Color colour
    {
        get
        {
            return GUILogic.GetColour(this);
        }
    }

    public static Color[] GetItemColours(Item[] items)
    {
        // The result is parallel to the input: index i holds the colour of items[i], and null
        // slots get default(Color), with all channels zero, so empty slots keep their position.
        Color[] colours = new Color[items.Length];
        for (int index = 0; index < items.Length; index++)
            colours[index] = items[index] == null ? default(Color) : items[index].colour;

        return colours;
    }

    public string GetDescription()
    {
		return GetDescription(true);
    }

    public int[] GetResources()
    {
        // The order is brass, gears, amber; callers reading by index depend on it.
        return new int[] { brass, gears, amber };
    }

    public void FromArray(string[] headings, string[] values)
    {
        // Headings and values are parallel rows: headings {"Armor","Cost"} with values {"2","15"}
        // sets armor to 2 and cost to 15. Headings past the end of values are skipped,
        // unrecognized headings are ignored, and int.Parse throws FormatException on a non-numeric
        // value under any numeric heading.
        for(int index = 0; index < headings.Length; index++)
        {
            string h = headings[index].Trim();
            if (index >= values.Length) continue;
            string v = values[index].Trim();

            if (h == "Min. DMG")
            {
                minimumDamage = int.Parse(v);
            }
            if (h == "Max DMG")
            {
                maximumDamage = int.Parse(v);
            }
            if (h == "Melee ATK")
            {
                meleeAttack = int.Parse(v);
            }
            if (h == "Ranged ATK")
            {
                rangedAttack = int.Parse(v);
            }
            if (h == "Magic ATK")
            {
                magicAttack = int.Parse(v);
            }
            if (h == "Melee DEF")
            {
                meleeDefense = int.Parse(v);
            }
            if (h == "Ranged DEF")
            {
                rangedDefense = int.Parse(v);
            }
            if (h == "Magic DEF")
            {
                magicDefense = int.Parse(v);
            }
            if (h == "Melee POW")
            {
                meleePower = int.Parse(v);
            }
            if (h == "Ranged POW")
            {
                rangedPower = int.Parse(v);
            }
            if (h == "Magic POW")
            {
                magicPower = int.Parse(v);
            }
            if (h == "Armor")
            {
                armor = int.Parse(v);
            }
            if (h == "TGH")
            {
                toughness = int.Parse(v);
            }
            if (h == "Magic Res")
            {
                magicResistance = int.Parse(v);
            }
            if (h == "DEFL")
            {
                deflection = int.Parse(v);
            }
            if (h == "Cost")
            {
                cost = int.Parse(v);
            }
            // Rarity text other than these four names leaves rarity unchanged; "Rare" maps to
            // ItemRarity.Rate.
            if (h == "Rarity")
            {
                if (v == "Common")
                {
                    rarity = ItemRarity.Common;
                }
                if (v == "Uncommon")
                {
                    rarity = ItemRarity.Uncommon;
                }
                if (v == "Rare")
                {
                    rarity = ItemRarity.Rate;
                }
                if (v == "Legendary")
                {
                    rarity = ItemRarity.Legendary;
                }
            }
            // Resource columns are read only when canBeDismantled is already true before the call,
            // since FromArray never sets it; the "Bolts" column fills gears.
            if (canBeDismantled)
            {
                if (h == "Bolts")
                    gears = int.Parse(v);
                if (h == "Brass")
                    brass = int.Parse(v);
                if (h == "Amber")
                    amber = int.Parse(v);
            }
        }
    }

	public string GetDescription(bool includeName)
	{
        // Each stat line is added only when its stat is non-zero, positives with an explicit plus
        // sign and negatives with their own minus, so a zero stat produces no text.
        int lines = 0;
		string message = includeName ? name + "\n" : string.Empty;
		if(maximumDamage != 0)
		{
			message += minimumDamage + " - " + maximumDamage + " Damage\n";
		}
		if(meleeAttack > 0)
		{
			message += "+" + meleeAttack + " Melee Attack Dice\n";
		}
        if (meleeAttack < 0)
        {
            message += meleeAttack + " Melee Attack Dice\n";
        }
        if (meleeDefense > 0)
        {
            message += "+" + meleeDefense + " Melee Defense Dice\n";
        }
        if (meleeDefense < 0)
        {
            message += meleeDefense + " Melee Defense Dice\n";
        }
		if (rangedAttack > 0)
		{
			message += "+" + rangedAttack + " Ranged Attack Dice\n";
		}
		if (rangedDefense > 0)
		{
			message += "+" + rangedDefense + " Ranged Defense Dice\n";
		}
		if (rangedAttack < 0)
		{
			message += rangedAttack + " Ranged Attack Dice\n";
		}
		if (rangedDefense < 0)
		{
			message += rangedDefense + " Ranged Defense Dice\n";
		}
		if (magicAttack > 0)
		{
			message += "+" + magicAttack + " Magic Attack Dice\n";
		}
		if (magicDefense > 0)
		{
			message += "+" + magicDefense + " Magic Defense Dice\n";
		}
		if (magicAttack < 0)
		{
			message += magicAttack + " Magic Attack Dice\n";
		}
		if (magicDefense < 0)
		{
			message += magicDefense + " Magic Defense Dice\n";
		}
		if (meleePower > 0)
		{
			message += "+" + meleePower + " Melee Power\n";
		}
		if (rangedPower > 0)
		{
			message += "+" + rangedPower + " Ranged Power\n";
		}
		if (magicPower > 0)
		{
			message += "+" + magicPower + " Magic Power\n";
		}
        if (meleePower < 0)
        {
            message += meleePower + " Melee Power\n";
        }
        if (rangedPower < 0)
        {
            message += rangedPower + " Ranged Power\n";
        }
        if (magicPower < 0)
        {
            message += magicPower + " Magic Power\n";
        }
		if (armor > 0)
		{
			message += "+" + armor + " Armor\n";
		}
        if (armor < 0)
        {
            message += armor + " Armor\n";
        }
        if (toughness > 0)
        {
            message += "+" + toughness + " Toughness\n";
        }
        if (toughness < 0)
        {
            message += toughness + " Toughness\n";
        }
		if (magicResistance > 0)
		{
			message += "+" + magicResistance + " Magic Resistance\n";
		}
        if (magicResistance < 0)
        {
            message += magicResistance + " Magic Resistance\n";
        }
        if (deflection > 0)
        {
            message += "+" + deflection + " Deflection\n";
        }
        if (deflection < 0)
        {
            message += deflection + " Deflection\n";
        }
		// Effect text comes last, prefixed by the UI's topic colour string and looked up by
		// descriptionId; it gets no trailing newline.
		if(myEffect != null)
		{
			message += IngameUI.instance.topicColor + Screenplay.instance.GetDescription(myEffect.descriptionId);
		}
        // Splitting counts the empty piece after the final newline, so a name plus six stat lines
        // gives 8 pieces and triggers the editor-only warning, while a name plus five gives 7 and
        // does not.
        lines = message.Split("\n"[0]).Length;
        if (lines > 7 && Application.isEditor)
            Debug.LogWarning("Description too long: " + name);
		return message;
	}
	
	public static Item LoadItem(ItemSlot slot, string name)
	{
		// The slot's name and the item name are joined into the Resources path
		// Items/<slot>/<name>, and the Item component is taken from the loaded GameObject.
		GameObject o = (GameObject)Resources.Load("Items/"+slot.ToString()+"/"+name);
		return o.GetComponent<Item>();
	}
	
	public int GetDamage()
	{
		// Unity's integer Random.Range excludes its upper bound, hence the +1: min 2 and max 5
		// yields 2, 3, 4 or 5 with equal odds.
		return Random.Range(minimumDamage, maximumDamage+1);
	}
	
	/// <summary>
	/// Return true if the item needs to be removed from play.
	/// </summary>
	/// <returns>
	/// The used.
	/// </returns>
	public bool Used(ItemState myState)
	{
		// A disposable item spends one from the ItemState's quantity per use; when that reaches
		// zero or below it reports removal without the breakage roll.
		if(disposable)
		{
			myState.quantity--;
			if(myState.quantity <= 0)
				return true;
		}
		// Random.Range(0, 100) gives 0 to 99, so breakdown acts as a percent chance: 5 breaks on
		// rolls 0 to 4, and 100 or more always breaks. A disposable item with quantity left still
		// takes this roll.
		if(breakdown != 0)
		{
			int percent = Random.Range(0, 100);
			// small chance for it to break
			if(percent < breakdown)
			{
				myState.broken = true;
				return true;
			}
		}
		return false;
	}
	
	public bool IsWithinRange(MapEntity entity, MapEntity target)
	{
		// With no target the answer is false, before any position is read.
		if(target == null)
		{
			return false;
		}
		
		float distance = TilemapLogic.Instance.DistanceBetween( entity.Position, target.Position, true);
		
		// Both bounds are inclusive, so with the 1 to 3 range a target at distance 0 is out of
		// range and one at exactly 3 is in.
		if(distance >= minRange && distance <= maxRange)
		{
			return true;
		}
		return false;
	}

    public int GetAttackBonus(AttackType attackType)
    {
        // Attack types other than these three give no bonus; GetDefenseBonus follows the same
        // pattern for the defense fields.
        switch (attackType)
        {
            case AttackType.Melee:
                return meleeAttack;
            case AttackType.Ranged:
                return rangedAttack;
            case AttackType.Magic:
                return magicAttack;
            default:
                return 0;
        }
    }

    public int GetDefenseBonus(AttackType attackType)
    {
        switch (attackType)
        {
            case AttackType.Melee:
                return meleeDefense;
            case AttackType.Ranged:
                return rangedDefense;
            case AttackType.Magic:
                return magicDefense;
            default:
                return 0;
        }
    }
}
