/*
 * Ranged shot followed by ducking. After attacking, the owner gets this talent as a one-turn
 * state, whose GetDefenseValue returns the base ranged defense value as a bonus and nothing for
 * other attack types.
 */
using UnityEngine;

public class ShootDuck : Talent
{
    int duration = 1;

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
        // The state goes on the shooter, not the target, so the defense bonus applies to the
        // owner.
        AddAsState(talents.entity, duration);

        if(HasBoost())
        {
            talents.entity.AddTurns(1, 5);
        }
    }

    public override int GetCombatValue (AttackType type, int value)
    {
        return 0;
    }

    public override int GetDefenseValue (AttackType type, int baseValue)
    {
        if(type == AttackType.Ranged)
        {
            return baseValue;
        }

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
