/*
 * While the owner has at most a quarter of its HP, each Hit die in its offensive melee rolls
 * becomes a Critical. A new array comes back only when a die changed; in every other case the
 * result is null, including defensive rolls, non-melee rolls and a healthier owner. Example:
 * exactly 0.25 still converts, while 0.26 does not.
 */
using UnityEngine;

public class FuryOfTheBerserker : Talent	{
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	public override int[] ConvertRolls(int[] results, AttackType attackType, bool isDefensive) {
		
		if(isDefensive || attackType != AttackType.Melee || talents.entity.characterSheet.GetProportionalHP() > 0.25f)
			return null;
		
		Debug.Log("Converting..");
		int[] newRolls = new int[results.Length];
		bool convert = false;
		
		for(int i = 0; i < results.Length; i ++)	{
			if(results[i] == DiceHolder.Hit)	{
				newRolls[i] = DiceHolder.Critical;
				
				convert = true;
			}
			else	{
				newRolls[i] = results[i];
			}
		}
		
		if(convert)
			return newRolls;
		else
			return null;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		return true;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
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
