using UnityEngine;

public class CoRTalent : Talent	{
	
	public int duration = 5;
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		return MagicCircleLogic.instance.GetCircleAt(target.Position) == null;
	}
	
	protected override void ActivateOn (MapEntity target)	{
		
		// Creates the magic circle object
		MagicCircle.CreateNew("Circle of Runes", target.Position, duration);
		Invoke ("EndTurn", 0.5f);
	}
	
	// Basic turn end for after activation
	public void EndTurn()	{
		if(talents.entity.type == EntityType.Player) ControlLogic.Instance.ShowControls();
	}
	
	// Basic stubs for the rest of the methods
	public override int GetCombatValue(AttackType type, int value)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}
	
	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
}
