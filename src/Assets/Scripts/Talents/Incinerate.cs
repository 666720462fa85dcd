/*
 * Magic talent that attacks a target at a distance within an inclusive range band and, on a hit,
 * attaches a timed damage-over-time state to the target. The per-turn damage is the multiplier
 * applied to either the hit's damage (item effects) or the owner's magic power. Each TurnStart on
 * that state deals the stored damage as a Debuff attack, or removes the state once the owning
 * entity is gone or dead. The private damage field travels only through the int-parameter getter
 * and setter and is separate from state.damage.
 */
using UnityEngine;

public class Incinerate : Talent
{
    public int duration = 5;
    public float multiplier = 0.5f;
    public string debuffName = "Incinerate";
    private int damage;

    protected override bool GetHasIntParameter()
    {
        return true;
    }

    public override void TurnStart(MapEntity entity, CharacterState state)
    {  
        // && binds tighter than ||, so item effects always tick, while talent effects need an
        // existing, living owning entity.
        if( isItemEffect || talents != null && talents.entity != null && talents.entity.isAlive)
        {
            // No attacker is passed, and the ceiling of state.damage is the damage argument, so a
            // stored 7 deals 7 each turn.
            entity.characterSheet.OnAttack(null, AttackType.Debuff, 0, Mathf.CeilToInt(state.damage), 0, this);
        }
        else
        {
            // The removal finds the state only because OnHit renames it to debuffName.
            entity.characterSheet.RemoveState(debuffName);
        }
    }

    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override bool CanBeUsedOn (MapEntity target)
    {
        float distance = TilemapLogic.Instance.DistanceBetween(talents.entity.Position, target.Position, true);

        // Both ends count: with minRange 1 and maxRange 4, a target at distance 4 is valid.
        if(distance >= minRange && distance <= maxRange)
        {
            return true;
        }

        return false;
    }

    protected override void ActivateOn(MapEntity target)
    {
        talents.entity.Attack(target, AttackType.Magic, this);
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
        Debug.Log("damage = "+ damage);
        CharacterState state = AddAsState(entity, duration, HasBoost());
        state.name = debuffName;

        // Mathf.RoundToInt rounds halves to even, so with multiplier 0.5 a hit of 9 stores 4 and a
        // hit of 11 stores 6.
        if(isItemEffect)
        {
            state.damage = Mathf.RoundToInt(damage*multiplier);
        }
        else
        {
            state.damage = Mathf.RoundToInt(talents.entity.characterSheet.GetPower(AttackType.Magic, this)*multiplier);
        }
    }

    public override int GetIntParameter()
    {
        Debug.Log("Get Int Param: "+ damage);
        return damage;
    }

    public override void SetIntParameter(int param)
    {
        Debug.Log("Set Int Param: "+ param);
        damage = param;
    }
}
