/*
 * Passive damage reduction that grows as the owner's proportional HP falls. It has no activation
 * effect and gives no armor, dice or damage bonus.
 */
using UnityEngine;

public class Resilience : Talent
{
    public float multiplier = 0.25f;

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

    public override int ReduceDamage (int baseDamage)
    {
        Debug.Log("Resilience: "+ talents.entity.name);
        float hpRate = talents.entity.characterSheet.GetProportionalHP();

        float mult = 0;
        // Reduction tiers: below 25% HP removes 75%, below 50% removes 50%, below 75% removes 25%,
        // otherwise none. At 40% HP, a 10-damage hit returns 5.
        if(hpRate < 0.25f)
        {
            mult = 0.75f;
        }
        else if(hpRate < 0.5f)
        {
            mult = 0.5f;
        }
        else if(hpRate < 0.75f)
        {
            mult = 0.25f;
        }

        return Mathf.RoundToInt(baseDamage*mult);
    }

    public override int GetArmorBonus(int armor, AttackType attackType)
    {
        return 0;
    }
}
