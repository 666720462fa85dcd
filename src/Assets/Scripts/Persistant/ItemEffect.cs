/*
 * Adds optional behavior to an item: OnEquip and OnUnequip set and clear the character sheet's
 * stun and cripple immunity flags, OnHit and OnRest are empty virtual hooks, and GiveFreeRerollFor
 * reports whether a talent gets a free reroll.
 */
using UnityEngine;

public class ItemEffect : MonoBehaviour
{
    public Talent talent;
    public bool overrideAttackValue;
    public bool doubleHealthPotions;

    public AttackType myAttackType;
    public string descriptionId;

    public Talent freeRerollTalent;

    public bool stunImmunity = false;
    public bool crippleImmunity = false;

    public float effectProbability = 1.0f;
    public virtual void OnEquip(CharacterSheet sheet)
    {
        if (stunImmunity)
        {
            sheet.stunImmunity = true;
        }
        if (crippleImmunity)
        {
            sheet.crippleImmunity = true;
        }
    }

    /// <summary>
    /// Each flag this effect grants goes back to false, whatever else had set it.
    /// </summary>
    public virtual void OnUnequip(CharacterSheet sheet)
    {
        if (stunImmunity)
        {
            sheet.stunImmunity = false;
        }
        if (crippleImmunity)
        {
            sheet.crippleImmunity = false;
        }
    }

    public virtual void OnHit(MapEntity attacker, MapEntity target)
    {
 
    }

    public virtual void OnRest(MapEntity entity)
    {

    }

    public bool GiveFreeRerollFor(Talent talent)
    {
        // Talents match by name, not by reference; with no reroll talent set, nothing matches.
        if (freeRerollTalent == null) return false;
        return talent.name == freeRerollTalent.name;
    }
}
