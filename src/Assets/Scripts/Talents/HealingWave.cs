/*
 * Heals a target at once and again over time. ActivateOn stores the target and plays magic1 with
 * RecoverHP as its callback. RecoverHP heals a rolled amount, adds this talent as a state for
 * duration turns, then plays magic2 and ends the owner's turn. At each TurnStart of that state,
 * the holder heals by multiplier times the owner's magic power.
 */
using UnityEngine;

public class HealingWave : Talent
{
    public int duration = 3;
    public float maxMultiplier = 1.5f;
    public float multiplier = 0.25f;
    private MapEntity entity;

    public override void TurnStart(MapEntity entity, CharacterState state)
    {
        // With no owner entity left, the state is removed instead of healing.
        if(talents.entity != null)
        {
            entity.characterSheet.RecoverHP(Mathf.RoundToInt(talents.entity.characterSheet.GetPower(AttackType.Magic, this)*multiplier));

            if(HasBoost())
            {
                entity.characterSheet.RecoverMana(1);
            }
        }
        else
        {
            entity.characterSheet.RemoveState(state.name);
        }
    }

    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override bool CanBeUsedOn (MapEntity entity)
    {
        return true;
    }

    protected override void ActivateOn(MapEntity entity)
    {
        this.entity = entity;
        talents.entity.RunAnimation("magic1", RecoverHP);
        talents.entity.StartCasting(castingParticleTexture, castingObject);
    }

    public void RecoverHP()
    {
        // The heal is rolled between 75% and 115% of magic power. Power 20 gives min 15 and max
        // 23, and max+1 makes 23 reachable because the int Random.Range excludes its upper bound.
        int min = Mathf.RoundToInt(talents.entity.characterSheet.GetPower(AttackType.Magic, this)*0.75f);
        int max = Mathf.RoundToInt(talents.entity.characterSheet.GetPower(AttackType.Magic, this)*1.15f);
        int amount = Random.Range(min, max+1);
        entity.characterSheet.RecoverHP(amount);
        AddAsState(entity, duration);
        talents.entity.RunAnimation("magic2", talents.entity.EndTurn);
        talents.entity.StopCasting();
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
