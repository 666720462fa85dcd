/*
 * Restores fixed amounts of HP and mana on a hit or on rest, each path gated by its own flag; on a
 * hit the attacker, not the target, is restored.
 */
using UnityEngine;

public class RestoreEffect : ItemEffect
{
    public int health;
    public int mana;
    public bool restoreOnHit = false;
    public bool restoreOnRest = false;

    public override void OnHit(MapEntity attacker, MapEntity target)
    {
        Debug.Log("onhit");
        if(restoreOnHit)
        {
            // Non-positive amounts are skipped, so a value of zero or below never reaches
            // RecoverHP or RecoverMana.
            if(health > 0)
            {
                attacker.characterSheet.RecoverHP(health);
            }

            if(mana > 0)
            {
                attacker.characterSheet.RecoverMana(mana);
            }
        }
    }

    public override void OnRest(MapEntity entity)
    {
        Debug.Log("onrest");
        if (restoreOnRest)
        {
            if (health > 0)
            {
                entity.characterSheet.RecoverHP(health);
            }

            if (mana > 0)
            {
                entity.characterSheet.RecoverMana(mana);
            }
        }
    }
}
