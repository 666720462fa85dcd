/*
 * At turn start, the owner recovers one mana unless a surrounding entity is neither friendly nor
 * interactive; the loop returns at the first such entity. An empty list of surrounding entities
 * also grants the mana.
 */
using UnityEngine;

public class Evasion : Talent	{
	public override void TurnStart ()	{
		MapEntity[] entities = talents.entity.GetSurroundingEntities();
		foreach(MapEntity entity in entities)	{
			if(entity.type != EntityType.Friendly && entity.type != EntityType.Interactive)
				return;
		}
		
		talents.entity.characterSheet.RecoverMana(1);		
	}
	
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
}
