/*
 * Attacks a target inside the minRange to maxRange window with the configured attack type and adds
 * a fixed diceBonus to the combat value. The extra damage is random, from 0 up to but not
 * including half the owner's magic power, rounded. Example: power 9 gives 4.5, which rounds to 4,
 * so the result is 0 to 3.
 */
using UnityEngine;

public class CuttingWinds : Talent	{
	
	public int diceBonus;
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
	
	public override int GetDamage(int baseDamage)	{
		return Random.Range(0, Mathf.RoundToInt(talents.entity.characterSheet.GetPower(AttackType.Magic, null) * 0.5f));
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
}
