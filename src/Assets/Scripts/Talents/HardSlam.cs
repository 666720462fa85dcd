/*
 * Melee talent, usable only on an entity adjacent to its owner. It attacks through the owner's
 * Attack with itself attached and adds nothing to dice or damage.
 */
using UnityEngine;

public class HardSlam : Talent
{

    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override bool CanBeUsedOn (MapEntity entity)
    {
        if(talents.entity.IsAdjacentTo(entity))
        {
            return true;
        }

        return false;
    }

    protected override void ActivateOn(MapEntity target)
    {
        talents.entity.Attack(target, AttackType.Melee, this);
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
        // A hit stuns the target for one turn, passing the owner's sheet as the source. With a
        // boost, the boost is also added to the target as a three-turn state.
        entity.characterSheet.AddState(talents.entity.characterSheet, "Stun", CharacterState.Stunned, 1);

        if(HasBoost())
        {
            myBoost.AddAsState(entity, 3);
        }
    }
}
