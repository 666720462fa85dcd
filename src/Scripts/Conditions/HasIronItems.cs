/*
 * Condition that ignores the passed entity and asks the player's character sheet whether it has
 * iron weapons.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Has Iron Items")]
public class HasIronItems : MapCondition
{
	public override bool Check (MapEntity entity)
	{
		return PlayerLogic.Instance.sheet.HasIronWeapons();
	}
}
