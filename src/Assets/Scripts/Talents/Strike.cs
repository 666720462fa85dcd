/*
 * Configurable strike usable only on adjacent targets. It attacks with attackType, adds diceBonus
 * to the combat value for any attack type, and scales damage by damageMultiplier.
 */
using UnityEngine;

public class Strike : Talent
{
    public int minDamage;
    public int maxDamage;
    public int diceBonus;
    public AttackType attackType;
    public float damageMultiplier;

    protected override bool CanBeUsedOn (MapEntity target)
    {
       return talents.entity.IsAdjacentTo(target);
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

    public override int GetDamage(int baseDamage)
    {
        
        // The cast truncates toward zero: base 7 with multiplier 1.5 gives 10, not 11.
        return (int)(baseDamage*damageMultiplier);
    }

    public override void OnHit(MapEntity entity, int damage)
    {
        
    }
}
