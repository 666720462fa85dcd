using UnityEngine;

/// <summary>
/// This aggregate script handles the logic of the Call of the Elements talent.
/// </summary>
public class CallOfTheElements : Talent	{
	
	public override void TurnStart ()	{
		talents.entity.characterSheet.RecoverMana(1);
	}
	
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
	
}
