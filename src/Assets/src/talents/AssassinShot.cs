using UnityEngine;

/// <summary>
/// This aggregate script handles the logic of the Assassin Shot talent.
/// </summary>
public class AssassinShot : Talent	{
	
	//// Talent methods ////
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)
	{
		return talents.entity.CanShoot(target);
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
		talents.entity.Attack(target, AttackType.Ranged, this);
	}
	
	public override int GetCombatValue(AttackType type, int value)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		if(HasBoost())	{
			return Mathf.RoundToInt(baseDamage * 0.5f);
		}
		
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
}
