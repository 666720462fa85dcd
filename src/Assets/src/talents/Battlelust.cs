/*
 * At the start of each turn, the owner recovers mana equal to the number of surrounding entities
 * when there are at least two; the activation hooks do nothing. Example: three neighbours give 3
 * mana, while one neighbour gives none.
 */
using UnityEngine;

/// <summary>
/// This aggregate script handles the logic of the Battlelust talent.
/// </summary>
public class Battlelust : Talent	{
	
	//// Talent methods ////
	
	public override void TurnStart ()	{
		
		MapEntity[] entities = talents.entity.GetSurroundingEntities();
		if(entities != null)	{
			int surrounding = talents.entity.GetSurroundingEntities().Length;
			if(surrounding > 1)
				talents.entity.characterSheet.RecoverMana(surrounding);
		}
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
