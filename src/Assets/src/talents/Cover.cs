/*
 * At turn start, the owner recovers one mana when the tilemap reports its tile as in cover. The
 * talent can never be activated, because CanBeUsedOn returns false.
 */
using UnityEngine;

public class Cover : Talent	{
	
	public override void TurnStart ()	{
		Debug.Log("testing cover");
		if(TilemapLogic.Instance.InCover(talents.entity.Position))
			talents.entity.characterSheet.RecoverMana(1);
	}
	
	protected override int GetManaCost ()	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn(MapEntity target)	{
		return false;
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
