/*
 * Puts the Aim state on a unit that can shoot the currently selected target and lacks that state,
 * and starts its held ranged animation. For a player owner it also turns the unit toward that
 * target and shows the controls again after half a second. While the state is present,
 * StateConvertRolls turns each Shield die in an offensive ranged roll into a Critical.
 * GetNonMeleeDamage removes the owner's Aim state on every call.
 */
using UnityEngine;

/// <summary>
/// This aggregate scripts handles the logic of the Aim talent.
/// </summary>
public class Aim : Talent	{
	
	//// Talent methods ////
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		if(ControlLogic.Instance.currentTarget == null || !target.CanShoot(ControlLogic.Instance.currentTarget))
			return false;
		
		
		return !target.characterSheet.HasState("Aim");
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
		AddAsState(target, 1);
		target.RunAnimation("ranged1", WrapMode.ClampForever, true);
		target.isAiming = true;
		
		if(talents.entity.type == EntityType.Player)		{
			target.transform.LookAt(ControlLogic.Instance.currentTarget.transform);
			Invoke ("ShowControls", 0.5f);
		}
	}
	
	public override bool GetFreeReroll()	{
		Debug.Log ("Aim - free reroll");
		return talents.entity.characterSheet.FreeRerollFor(this);
	}

	public void ShowControls()	{
		ControlLogic.Instance.ShowControls();
	}
	
	
	public override int GetCombatValue(AttackType type, int baseValue)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
	public override int[] StateConvertRolls(int[] results, AttackType attackType, bool isDefensive)	{
		
		Debug.Log("Aim - convert rolls");
		
		if(attackType == AttackType.Ranged && !isDefensive)	{
			
			int[] newResults = new int[results.Length];
			bool changed = false;
			
			for(int i = 0; i < results.Length; i++)	{
				
				if(results[i] == DiceHolder.Shield)	{
					newResults[i] = DiceHolder.Critical;
					changed = true;
				}
				else	{
					newResults[i] = results[i];
				}
				
			}

			Debug.Log("Converted: " + changed);			
			// Null rather than an unchanged copy signals that no die was converted.
			if(changed)
				return newResults;
			else
				return null;
		}
		
		return null;
	}
	
	protected override int GetNonMeleeDamage(AttackType type, int damage)	
	{
		talents.entity.characterSheet.RemoveState("Aim");
		
		if(type == AttackType.Ranged && HasBoost())	{
			// Example: damage 7 gives 3.5, which Mathf.RoundToInt rounds to the even 4; damage 5
			// gives 2.5, which rounds to 2.
			return Mathf.RoundToInt(damage * 0.5f);
		}
		
		return 0;
	}
	
}
