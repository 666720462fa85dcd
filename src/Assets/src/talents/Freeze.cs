/*
 * Attacks a target in range with the configured attack type and diceBonus. On a hit, it stuns the
 * target with a Frozen state and also adds this talent's state, both lasting duration turns. When
 * DebuffDamage is called for that target, both states are removed. The base damage comes back as
 * extra damage only when the boost is held.
 */
using UnityEngine;

public class Freeze : Talent	{
	
	public int diceBonus;
	public int duration = 5;
	public AttackType attackType;
	public float damageMultiplier;
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		
		float distance = TilemapLogic.Instance.DistanceBetween(talents.entity.Position, target.Position, true);
		
		if(distance >= minRange && distance <= maxRange)	{
			return true;
		}

		return false;
	}
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
		talents.entity.Attack(target, attackType, this);
		
	}
	
	public override int GetCombatValue(AttackType attackType, int value)	{
		return diceBonus;
	}
	
	public override int DebuffDamage(int baseDamage, MapEntity target)	{
		
		Debug.Log("hit - removing");
		target.characterSheet.RemoveState("Freeze");
		target.characterSheet.RemoveState("Frozen");
		
		if(HasBoost())	{
			return baseDamage;
		}
		
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
		entity.characterSheet.AddState(talents.entity.characterSheet, "Frozen", CharacterState.Stunned, duration);
		AddAsState(entity, duration);
	}
	
}
