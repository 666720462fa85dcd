/*
 * Ranged debuff talent that attacks with the configured attackType and adds diceBonus. On a hit it
 * adds both a Stunned state named Petrified and this talent's own state, each lasting duration
 * turns.
 */
using UnityEngine;

public class Petrify : Talent
{
    public int diceBonus;
    public AttackType attackType;
    public float damageMultiplier;
    public int duration = 5;
    
    protected override bool CanBeUsedOn (MapEntity target)
    {
        float distance = TilemapLogic.Instance.DistanceBetween(talents.entity.Position, target.Position, true);

        // The range check excludes the top value: with minRange 2 and maxRange 5, distances from 2
        // to 4 pass and 5 fails.
        if(distance >= minRange && distance <= maxRange-1)
        {
            return true;
        }

        return false;
    }

    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override void ActivateOn(MapEntity target)
    {
        talents.entity.Attack(target, attackType, this);
    }

    public override int GetCombatValue (AttackType attackType, int value)
    {
        return diceBonus;
    }

    public override int DebuffDamage(int baseDamage, MapEntity target)
    {
        return 0;
    }

    public override int GetDamage(int baseDamage)
    {
        return 0;
    }

    public override void OnHit(MapEntity entity, int damage)
    {
        entity.characterSheet.AddState(talents.entity.characterSheet, "Petrified", CharacterState.Stunned,  duration);
        AddAsState(entity, duration);
    }
}
