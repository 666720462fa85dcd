/*
 * Talent that grants the owner extra turns through AddTurns(1, 5). For a player owner, it shows
 * the controls again after half a second.
 */
using UnityEngine;

public class Sprint : Talent
{
    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override bool CanBeUsedOn (MapEntity target)
    {
        // Use is blocked only when the target is an enemy standing next to the player entity. Any
        // other target, including a non-enemy one, allows use.
        if(target.type == EntityType.Enemy && target.IsAdjacentTo(PlayerLogic.Instance.entity))
        {
            return false;
        }
        return true;
    }

    protected override void ActivateOn(MapEntity target)
    {
        int turns = 1;

        talents.entity.AddTurns(turns, 5); 

        if(talents.entity.type == EntityType.Player)
        {
            ControlLogic.Instance.Invoke("ShowControls", 0.5f);
        }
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
