/*
 * On defensive rolls of any attack type, turns each Miss die into a Shield and returns the
 * converted copy. It returns null when nothing changed or when the roll is offensive. The input
 * array is left untouched, and the other hooks are empty or return zero.
 */
using UnityEngine;

public class BlurringSpeed : Talent	{
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	public override int[] ConvertRolls(int[] results, AttackType attackType, bool isDefensive) {
		
		if(isDefensive)	{
			
			int[] newRolls = new int[results.Length];
			bool convert = false;
			
			for(int i = 0; i < results.Length; i ++)	{
				if(results[i] == DiceHolder.Miss)	{
					newRolls[i] = DiceHolder.Shield;
					
					convert = true;
				}
				else	{
					newRolls[i] = results[i];
				}
				
			}
			
			if(convert)
				return newRolls;
			
		}
		
		return null;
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
