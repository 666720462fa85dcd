/*
 * On defensive melee or ranged rolls, converts each Miss die into a Shield and returns a new
 * array, leaving the input as it is. Each call to Blocked gives the owner two mana. Activation
 * does nothing.
 */
using UnityEngine;

public class DefensiveStance : Talent	{
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	public override int[] ConvertRolls(int[] results, AttackType attackType, bool isDefensive)	{
		
		Debug.Log("Defensive Stance - Convert");
		
		if(isDefensive && (attackType == AttackType.Melee || attackType == AttackType.Ranged))	{
			
			Debug.Log("Converting..");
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
		
		// Null means no conversion took place; offensive rolls and magic rolls always end here.
		return null;
	}
	
	public override void Blocked(AttackType attackType)	{
		talents.entity.characterSheet.RecoverMana(2);
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		return true;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
	}
	
	public override int GetCombatValue(AttackType type, int baseValue)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
}
