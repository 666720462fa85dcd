/*
 * A talent with no effect: it costs its base mana, accepts any target, and adds zero combat value
 * and damage.
 */
using UnityEngine;

public class TalentBase : Talent {

	protected override int GetManaCost()
	{
		return baseManaCost;
	}
	protected override bool CanBeUsedOn(MapEntity target)
	{
		return true;
	}
	
	protected override void ActivateOn(MapEntity target)
	{
		
	}
	
	public override int GetCombatValue(AttackType type, int value)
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
