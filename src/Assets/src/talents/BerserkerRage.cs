/*
 * Puts a Rage state and this talent's own state on the target for duration turns, then ends that
 * target's turn half a second later. GetDamage adds half the base damage, or the full base damage
 * when the boost talent is held. Example: base 6 gives 3, or 6 with the boost.
 */
using UnityEngine;

public class BerserkerRage : Talent	{
	
	MapEntity target;
	public int duration = 5;
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		return true;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
		this.target = target;
		
		target.characterSheet.AddState(talents.entity.characterSheet, "Rage", CharacterState.Raged, duration);
		
		AddAsState(target, duration);
		Invoke ("EndTurn", 0.5f);
	}
	
	public void EndTurn()	{
		target.EndTurn();
	}
	
	public override int GetCombatValue(AttackType type, int baseValue)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		
		float multiplier = 0.5f;
		
		if(myBoost != null && talents.HasTalent(myBoost))
			multiplier = 1.0f;
		
		return Mathf.RoundToInt(baseDamage * multiplier);
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
}
