/*
 * Makes a melee attack on an adjacent target whose HP is below 30% of its maximum. GetDamage
 * returns the base damage unchanged as its value, so base 8 returns 8. At exactly 30% the talent
 * cannot be used.
 */
using UnityEngine;

public class Execute : Talent	{
	
	public int manaRecovery = 5;
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		
		if(talents.entity.IsAdjacentTo(target) && target.characterSheet.GetProportionalHP() < 0.3f)
			return true;
		
		return false;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
		talents.entity.Attack(target, AttackType.Melee, this);
		
	}
	
	public override int GetCombatValue(AttackType type, int baseValue)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return Mathf.RoundToInt(baseDamage * 1.00f);
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
	public override void OnKill()	{
 		
	}
	
}
