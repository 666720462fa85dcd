/*
 * Puts the owner into stealth. At the start of a turn, stealth drops when any adjacent entity is
 * neither Friendly nor Interactive.
 */
using UnityEngine;

public class Stealth : Talent
{
    public override void TurnStart()
    {
        MapEntity[] entities = talents.entity.GetAdjacentEntities();

        foreach(MapEntity e in entities)
        {
            if(e.type != EntityType.Friendly && e.type != EntityType.Interactive)
            {
                talents.entity.inStealth = false;
            }
        }
    }

    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override bool CanBeUsedOn (MapEntity target)
    {
        // Use requires active monsters, a target not already in stealth and no adjacent entities
        // of any type, so even a friendly neighbour blocks it.
        if(!EntitiesLogic.Instance.activeMonsters)
        {
            return false;
        }

        if(target.inStealth)
        {
            return false;
        }

        if(target.GetAdjacentEntities().Length > 0)
        {
            return false;
        }

        return true;
    }

    protected override void ActivateOn(MapEntity target)
    {
        // Stealth is set on the owner, not on the target that passed the checks.
        talents.entity.inStealth = true;
        ControlLogic.Instance.Invoke("ShowControls", 0.5f);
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
