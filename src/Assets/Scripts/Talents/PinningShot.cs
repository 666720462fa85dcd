/*
 * Ranged shot that roots the target with a Crippled state for four turns and cuts its own damage.
 * When boosted, it also adds a four-turn Silenced state.
 */
using UnityEngine;

public class PinningShot : Talent
{
    public float damagePenalty = 0.8f;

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
    }


    public override int GetCombatValue (AttackType type, int value)
    {
        return 0;
    }

    public override int GetDamage(int baseDamage)
    {

        // The penalty is returned as a negative value: base 10 with the 0.8 penalty gives -8.
        return -Mathf.RoundToInt(baseDamage*damagePenalty);
    }

    public override void OnHit(MapEntity entity, int damage)
    {
        int duration = 4;

        if(HasBoost())
        {
            entity.characterSheet.AddState(talents.entity.characterSheet, "Silenced", CharacterState.Silenced, duration);
        }
        Debug.Log("Pinned");
        AddAsState(entity, "Crippled", CharacterState.Rooted, duration);
    }
}
