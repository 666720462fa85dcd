/*
 * Ranged shot that, when boosted, applies the boost to the hit entity as a two-turn state.
 */
using UnityEngine;

public class StealthShot : Talent
{
    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override bool CanBeUsedOn (MapEntity target)
    {
        return talents.entity.CanShoot(target);
    }

    protected override void ActivateOn(MapEntity target)
    {
        talents.entity.Attack(target, AttackType.Ranged, this);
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
        if(HasBoost())
        {
            myBoost.AddAsState(entity, 2);
        }
    }

    public override int AdjustDefense (AttackType type, int value)
    {
        if(type == AttackType.Ranged)
        {
            // Against ranged attacks, the adjustment is the negated input: a value of 3 gives -3.
            // Other attack types use the base adjustment.
            return -value;
        }

        return base.AdjustDefense (type, value);
    }
}
