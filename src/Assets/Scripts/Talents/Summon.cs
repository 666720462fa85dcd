/*
 * Summoning talent whose CanBeUsedOn counts the summoned entities on the map, caches that count,
 * and refuses use at the cap. ActivateOn starts a coroutine that picks a spawn position, plays a
 * timed casting sequence, and instantiates a random prefab marked as summoned. The coroutine names
 * the new entity with the cached count, makes its AI notice the player, and always ends the
 * caster's turn. The cached count comes from CanBeUsedOn, so that check must run before activation
 * for the name suffix to be current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Summon : Talent
{
    public MapEntity[] summonables;
    private int summonedCount;
    public bool inRandomPosition;
    public int maxSummonsActive = 3;

    protected override int GetManaCost ()
    {
        return baseManaCost;
    }

    protected override bool CanBeUsedOn (MapEntity target)
    {
        MapEntity[] entities = EntitiesLogic.Instance.GetAll();
        int count = 0;
        foreach(MapEntity e in entities)
        {
            if(e.summoned)
            {
                count ++;
            }
        }

        // Caching the count here supplies the suffix used when the coroutine names the new entity.
        summonedCount = count;

        // Example: with maxSummonsActive 3, two existing summons still allow a third, and three
        // block any more.
        if(count >= maxSummonsActive)
        {
            return false;
        }


        return true;
    }

    protected override void ActivateOn(MapEntity target)
    {
        StartCoroutine(SummonAnimation());
    }

    public IEnumerator SummonAnimation()
    {
        Vector2 position;

        if (inRandomPosition)
        {
            Tile target = TilemapLogic.Instance.GetRandomWalkableTile(PlayerLogic.Instance.transform.position);

            // With no tile found, the position falls back to the caster's own, which later causes
            // the spawn to be skipped.
            position = target != null ? new Vector2(target.x, target.y) : talents.entity.Position;
        }
        else
        {
            position = talents.entity.FindFreePositionAround(talents.entity.Position);
        }

        // A position equal to the caster's means no spot was found, so the cast and spawn are
        // skipped but the turn still ends.
        if(position != talents.entity.Position)
        {
            if(castingParticleTexture != null)
            {
                talents.entity.StartCasting(castingParticleTexture, castingObject);
            }

            talents.entity.PlaySound("magic");
            talents.entity.RunAttackAnimation(AttackType.Magic, 1, null, true);

            yield return new WaitForSeconds(2f);

            talents.entity.PlaySound("magic2");
            talents.entity.RunAttackAnimation(AttackType.Magic, 2, null, false);

            // The int overload of Random.Range excludes the upper bound, so any index it returns
            // is within the array.
            MapEntity prefab = summonables[Random.Range(0, summonables.Length)];

            MapEntity summoned = (MapEntity)Instantiate(prefab, TilemapLogic.Instance.GetWorldPosition(position), talents.entity.transform.rotation);

            summoned.summoned = true;
            // Example: a prefab named Imp with a cached count of 2 becomes "Imp #S2"; the count
            // predates this summon.
            summoned.name = prefab.name+" #S"+summonedCount;

            // The cast assumes every summonable prefab carries an EnemyAI component.
            EnemyAI summonedAI = (EnemyAI)summoned.GetComponent(typeof(EnemyAI));
            summonedAI.NoticePlayer();

            yield return new WaitForSeconds(1);

            if(castingParticleTexture != null)
            {
                talents.entity.StopCasting();
            }
        }


        // This runs whether or not anything was spawned, so the caster's turn always ends after
        // activation.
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
}
