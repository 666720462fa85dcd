/*
 * Adjacent attack with a configurable attack type that spreads the hit's damage over duration
 * turns as a debuff state. When the talent has a boost, the boost adds its own state with the same
 * duration. TurnStart deals the stored per-turn amount as a Debuff attack while the owner lives,
 * and otherwise removes the state named "Rend".
 */
using UnityEngine;

public class Rend : Talent
{
    public AttackType attackType;
    public float damageMultiplier;
    public int duration;
    private int attackValue;

    public override void TurnStart(MapEntity target, CharacterState state)
    {
        if( isItemEffect || talents != null && talents.entity != null && talents.entity.IsAlive())
        {
            target.characterSheet.OnAttack(null, AttackType.Debuff, 0, state.damage, 0, this);
        }
        else
        {
            // The removal depends on the added state being named "Rend".
            target.characterSheet.RemoveState("Rend");
        }
    }

    protected override bool CanBeUsedOn (MapEntity target)
    {
        if(talents.entity.IsAdjacentTo(target))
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

    public override void OnHit (MapEntity target, int damage)
    {
        // The hit damage is split evenly per turn and rounded: 10 damage over 3 turns gives
        // RoundToInt(3.33) = 3, so the total dealt can differ from the hit.
        attackValue = Mathf.RoundToInt((float)damage/(float)duration);

        if(HasBoost())
        {
            // The boost state is added before the main state and lasts the same number of turns.
            myBoost.AddAsState(target, duration);
        }

        CharacterState state = AddAsState(target, duration);
        // AddAsState can yield null here, and the per-turn damage is set only when a state was
        // actually created.
        if(state != null)
        {
            state.damage = attackValue; 
        }
    }

    public override int GetCombatValue (AttackType attackType, int value)
    {
        return 0;
    }

    public override int GetDamage(int baseDamage)
    {
        return 0;
    }
}
