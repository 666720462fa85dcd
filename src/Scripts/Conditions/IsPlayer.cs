/*
 * Condition that passes only when the checked entity has type Player.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Is Player")]
public class IsPlayer : MapCondition
{
	public IsPlayer()
	{
	}

	public override bool Check (MapEntity entity)
	{
		return entity.type == EntityType.Player;
	}
}
