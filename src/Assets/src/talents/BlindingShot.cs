/*
 * A passive talent whose only effect is a fixed -1 from GetCombatValue for any attack type.
 * Activation does nothing, and CanBeUsedOn always allows it.
 */
using UnityEngine;

public class BlindingShot : Talent	{
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		return true;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
	}
	
	public override int GetCombatValue(AttackType type, int value)	{
		
		Debug.Log("Blinding Shot - Get Combat Value");
		return -1;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
}
