/*
 * Passive talent: whenever the owner is pierced, OnPierced gives the owner manaRecovery mana, 2 by
 * default. Activating it does nothing, and it adds no dice or damage.
 */
using UnityEngine;

public class PoweringPain : Talent
{
    public int manaRecovery = 2;

    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    public override void OnPierced (AttackType attackType, int damage)
    {
        talents.entity.characterSheet.RecoverMana(manaRecovery);
    }

    protected override bool CanBeUsedOn (MapEntity entity)
    {
        return true;
    }

    protected override void ActivateOn(MapEntity entity)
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
