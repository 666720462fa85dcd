/*
 * Defensive talent that only works inside the circle named Circle of Runes. There, ConvertRolls
 * turns each Hit result of a defensive roll into a Shield.
 */
using UnityEngine;

public class SpiritWalk : Talent
{
    public override int[] ConvertRolls(int[] results, AttackType attackType, bool isDefensive)
    {
        // Offensive rolls, having no current circle, or standing in any other circle all fall back
        // to the base conversion.
        if(!isDefensive || talents.entity.currentCircle == null || talents.entity.currentCircle.name != "Circle of Runes")
        {
            return base.ConvertRolls(results, attackType, isDefensive);
        }

        Debug.Log("SpiritWalk--");
        
        int[] cRes = new int[results.Length];
        bool hasWin = false;

        for(int i = 0; i < results.Length; i++)
        {
            if(results[i] == DiceHolder.Hit)
            {
                cRes[i] = DiceHolder.Shield;
                hasWin = true;
            }
            else
            {
                cRes[i] = results[i];
            }
        }

        // Returns null when no Hit was converted, instead of the unchanged copy. For example,
        // [Hit, Critical] becomes [Shield, Critical], while [Critical] yields null.
        if(hasWin)
        {
            return cRes;
        }

      
        return null;
    }

    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override bool CanBeUsedOn (MapEntity target)
    {
        return true;
    }

    protected override void ActivateOn(MapEntity target)
    {

    }

    public override int GetCombatValue (AttackType type, int value)
    {
        return 0;
    }

    public override int GetDamage(int baseDamage)
    {
        return 0;
    }

    public override void OnHit(MapEntity entity, int damage)
    {

    }
}
