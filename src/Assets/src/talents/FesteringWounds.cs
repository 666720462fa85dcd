/*
 * Activation puts this talent's state on the target for duration turns. DebuffDamage scales the
 * debuff damage by damageMultiplier and rounds it, so 5 at 1.5 gives 7.5, which rounds to 8. The
 * cost comes from manaCost, not baseManaCost.
 */
using UnityEngine;

public class FesteringWounds : Talent	{
	
	public float damageMultiplier;
	public int duration = 3;
	
	protected override int GetManaCost ()	{
		return manaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity entity)	{
		return true;
	}
	
	protected override void ActivateOn (MapEntity entity)	{
		AddAsState(entity, duration);
	}
	
	public override int GetCombatValue(AttackType type, int baseValue)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
	public override int DebuffDamage(int baseDamage, MapEntity target)	{
		return Mathf.RoundToInt(baseDamage * damageMultiplier);
	}
	
}
