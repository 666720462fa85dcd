/*
 * Casts a damage-over-time state on a target in range that does not already carry it. The cast
 * coroutine runs casting effects and two animation stages over about four seconds. It sets the
 * state's damage to 70% of the caster's magic power and then ends the caster's turn. At each of
 * the bearer's turn starts, the stored damage grows by 30% and is dealt as a debuff attack while
 * the caster lives; otherwise the state is removed.
 */
using UnityEngine;
using System.Collections;

public class Doom : Talent	{
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	public override void TurnStart(MapEntity entity, CharacterState state)	{
		
		// The damage grows on every call, even when the state is about to be removed. Example: 10
		// becomes 13, then 16.9, which rounds to 17.
		state.damage = Mathf.RoundToInt(state.damage * 1.3f);
		
		if(talents != null && talents.entity != null && talents.entity.isAlive)	{
		
			entity.characterSheet.OnAttack(null, AttackType.Debuff, 0, Mathf.CeilToInt(state.damage), 0, this);
			
		}
		else	{
			entity.characterSheet.RemoveState(name);
		}
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		
		float distance = TilemapLogic.Instance.DistanceBetween(talents.entity.Position, target.Position, true);
		
		if(distance >= minRange && distance <= maxRange && !target.characterSheet.HasState(name))	{
			return true;
		}
		
		return false;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		StartCoroutine(AttackSequence(target));
	}
	
	IEnumerator AttackSequence(MapEntity target)	{
		
		if(castingParticleTexture != null)	{
			talents.entity.StartCasting(castingParticleTexture, castingObject);
		}
		
		talents.entity.PlaySound("magic");
		talents.entity.RunAttackAnimation(AttackType.Magic, 1, null, true);
		yield return new WaitForSeconds(2.0f);
		
		CharacterState state = AddAsState(target, 1000);
		state.damage = Mathf.RoundToInt(talents.entity.characterSheet.magicPower*0.7f);
		
		talents.entity.PlaySound("magic2");
		talents.entity.RunAttackAnimation(AttackType.Magic, 2, null, true);
		yield return new WaitForSeconds(1.0f);
		
		target.CreateFloaterAbove("Doomed", Color.white);
		yield return new WaitForSeconds(1.0f);
		
		if(castingParticleTexture != null)
			talents.entity.StopCasting();
		
		talents.entity.Invoke("EndTurn", 0.5f);
	}
	
	public override int GetCombatValue(AttackType type, int value)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
}
