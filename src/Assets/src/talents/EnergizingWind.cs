/*
 * When PiercingHit is called for a magic attack, the owner recovers manaRecovery mana, 2 by
 * default. PiercingHit returns 0, and the other hooks are empty or return zero.
 */
using UnityEngine;

public class EnergizingWind : Talent	{
	
	public int manaRecovery = 2;
	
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
	
	public override int PiercingHit(int damage, AttackType attackType)	{
		
		if(attackType == AttackType.Magic)	{
			
			talents.entity.characterSheet.RecoverMana(manaRecovery);
		}
		
		return 0;
	}
	
}
