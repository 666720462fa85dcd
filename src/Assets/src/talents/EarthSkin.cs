/*
 * Each piercing hit on the owner refreshes a two-turn state, and while that state lasts
 * ReduceDamage cuts damage by half, rounded up (7 gives 4). firstDamage exempts the first damage
 * after the state is newly gained, and any call without a reduction clears that flag.
 */
using UnityEngine;

public class EarthSkin : Talent	{
	
	public float multiplier;
	
	bool firstDamage;
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		return true;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
	}
	
	public override int GetCombatValue(AttackType type, int value)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
	public override void OnPierced(AttackType attackType, int damage)	{
		
		if(!talents.entity.characterSheet.HasState(name))
			firstDamage = true;
		
		AddAsState(talents.entity, 2);
	}
	
	public override int ReduceDamage(int baseDamage)	{
		
		if(!firstDamage && talents.entity.characterSheet.HasState(name))
			return Mathf.CeilToInt(baseDamage * 0.5f);
		else
			firstDamage = false;
		
		return 0;
	}
	
}
