/*
 * When applied as a state, lowers toughness or deflection against melee and ranged attacks by half
 * the base value, rounded up. Example: base 5 gives -3. Outside a state, or for other attack
 * types, it changes nothing.
 */
using UnityEngine;

/// <summary>
/// This aggregate script handles the logic of the Dazing Blow talent.
/// </summary>
public class DazingBlow : Talent	{
	
	//// Talent methods ////
	
	protected override int GetManaCost ()	{
		return 0;
	}
	
	protected override bool CanBeUsedOn(MapEntity entity)	{
		return true;
	}
	
	protected override void ActivateOn (MapEntity entity)	{
		
	}
	
	public override int GetCombatValue(AttackType type, int baseValue)	{
		return 0;
	}
	
	public override int GetToughnessAndDeflectionBonus(bool isState, AttackType attackType, int baseValue)
	{
		if(!isState)
			return 0;
		
		if(attackType == AttackType.Melee || attackType == AttackType.Ranged)	{
			return -Mathf.CeilToInt(baseValue * 0.5f);
		}
		
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
}
