/*
 * Talent that returns damage to its source. ActivateOn adds this talent as a state on the target
 * for duration turns, remembers the target's sheet and shows the controls after one second.
 * DamageThrough deals the passed-through damage back to the attacker as a Debuff attack. If that
 * result is not -1 and a boost exists, it heals the remembered sheet by 20% of the damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Reflection : Talent
{
    public int duration = 2;
    public float damageMultiplier = 0.5f;
    private CharacterSheet mySheet;

    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override bool CanBeUsedOn (MapEntity target)
    {
        return true;
    }

    protected override void ActivateOn(MapEntity target)
    {
        mySheet = target.characterSheet;
        AddAsState(target, duration);
        ControlLogic.Instance.Invoke("ShowControls", 1f);  
    }

    public void EndTurn()
    {
     
        talents.entity.EndTurn();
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

    public override void DamageThrough(int damage, MapEntity attacker)
    {
        Debug.Log("Reflection"); 
        if(attacker != null)
        {
            int i = attacker.characterSheet.OnAttack(talents.entity, AttackType.Debuff, 0, damage, 0, this);
            if(i != -1 && HasBoost())
            {

                StartCoroutine(RecoverHP(Mathf.RoundToInt(damage * 0.2f)));
            }
        }
    }

    public IEnumerator RecoverHP(int amount)
    {
        // Waiting one frame defers the heal, so the sheet's entity is checked for being alive only
        // afterwards.
        yield return null;

        if(mySheet != null && mySheet.entity != null && mySheet.entity.isAlive)
        {
            mySheet.RecoverHP(amount);
        }
    }
}
