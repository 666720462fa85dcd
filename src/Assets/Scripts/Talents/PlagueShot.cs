/*
 * Ranged shot that leaves a spreading damage-over-time state. OnHit adds the state for three
 * turns, with damage set to the owner's ranged power. Each TurnStart of that state deals that
 * damage to its holder as a Debuff attack. It also copies the state, with the same damage, to
 * surrounding enemies that lack it. When boosted, StateConvertRolls turns offensive critical
 * results into plain hits.
 */
using UnityEngine;

public class PlagueShot : Talent
{
    public override void TurnStart(MapEntity entity, CharacterState state)
    {
        entity.characterSheet.OnAttack(null, AttackType.Debuff, 0, state.damage, 0, this);

        MapEntity[]  entities = entity.GetSurroundingEntities();
        foreach(MapEntity e in entities)
        {
            // The HasState check keeps an enemy from being infected twice, so the spread skips
            // already-afflicted targets.
            if(e.type == EntityType.Enemy && !e.characterSheet.HasState("Plague Shot"))
            {
                CharacterState s = AddAsState(e, 3);
                if(s != null)
                {
                    s.damage = state.damage;
                }
            }
        }
    }

    public override int[] StateConvertRolls(int[] results, AttackType attackType, bool isDefensive)
    {
        if(!HasBoost())
        {
            return null;
        }

        if(!isDefensive)
        {
            // Results are copied into a new array. Null is returned when no critical was found,
            // just as in the unboosted and defensive cases.
            int[] cRes = new int[results.Length];
            bool hasCrit = false;

            for(int i = 0; i < results.Length; i++)
            {
                if(results[i] == DiceHolder.Critical)
                {
                    cRes[i] = DiceHolder.Hit;
                    hasCrit = true;
                }
                else
                {
                    cRes[i] = results[i];
                }
            }

            if(hasCrit)
            {
                return cRes;
            }
        }

        return null;
    }
    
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
        
        // Halves damage as a negative adjustment: base 9 gives -4, because Mathf.RoundToInt rounds
        // 4.5 to the even number.
        return -Mathf.RoundToInt(baseDamage*0.5f);
    }

    public override void OnHit(MapEntity entity, int damage)
    {
        CharacterState state = AddAsState(entity, 3);
        if(state != null)
        {
            state.damage = talents.entity.characterSheet.GetPower(AttackType.Ranged, this);
        }
    }
}
