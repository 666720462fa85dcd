/*
 * Fires up to three ranged shots chained through OnHit, each weaker than the last, and the owner's
 * hailTurns counts the shots. ActivateOn resets the count and fires without ending the turn. Each
 * OnHit increments the count and, after the first and second shots, fires another attack a second
 * later; the second of these ends the turn. On the third shot (hailTurns 2), the modifiers are -4
 * dice and -70% of the base damage.
 */
using UnityEngine;
using System.Collections;

public class HailOfArrows : Talent	{
	public int maxTurns = 3;
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		
		if(talents.entity.hailTurns < maxTurns)
			return talents.entity.CanShoot(target);
		else
			return false;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
		talents.entity.hailTurns = 0;
		talents.entity.Attack(target, AttackType.Ranged, this, false);
		
	}
	
	public override int GetCombatValue(AttackType type, int value)	{
		
		return talents.entity.hailTurns * -2;
	}
	
	public override int GetDamage(int baseDamage)	{
		
		float multiplier = talents.entity.hailTurns * -0.35f;
		return Mathf.RoundToInt(baseDamage * multiplier);
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
		
		talents.entity.hailTurns++;
		
		Debug.Log("HailTurns: " + talents.entity.hailTurns);
		
		// Ends the volley early when the target is gone or dead, or when the penalty leaves no
		// positive ranged combat value.
		if(entity == null || !entity.isAlive || talents.entity.characterSheet.GetCombatValue(AttackType.Ranged, true, this) <= 0)	{
			StartCoroutine(EndTurn());
			return;
		}
		
		if(talents.entity.hailTurns == 1)	{
			Debug.Log("Don't End Turn");
			StartCoroutine(NewAttack(entity, false));
		}
		else if(talents.entity.hailTurns == 2)	{
			Debug.Log("End Turn!");
			StartCoroutine(NewAttack(entity, true));
		}
		
		
	}
	
	public IEnumerator NewAttack(MapEntity entity, bool endTurn)	{

		yield return new WaitForSeconds(1.0f);
		
		talents.entity.Attack(entity, AttackType.Ranged, this, endTurn);
	}
	
	public IEnumerator EndTurn()	{
		
		yield return new WaitForSeconds(1.0f);
		
		talents.entity.EndTurn();
	}
	
}
