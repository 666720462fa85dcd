/*
 * Condition that is true when the player is adjacent to the checked entity, or is in its line of
 * sight, passes IsWithinAngle with 80 around the negated direction, and is less than 4 units away.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Can See")]
public class CanSee : MapCondition
{
	public enum Direction {Right, Up, Down, Left};
	public Direction lookAt;
	Vector2[] positions = {new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1), new Vector2(-1, 0)};
	
	public override bool Check (MapEntity entity)
	{
		// The direction is negated before the angle test; lookAt Right gives (1,0), so the test
		// runs around (-1,0).
		Vector2 dir = positions[(int)lookAt];
		MapEntity player = PlayerLogic.Instance.entity;
		
		if((entity.HasLOSTo(player) && entity.IsWithinAngle(-dir, 80, player) && Vector2.Distance(entity.Position, player.Position) < 4)
			|| entity.IsAdjacentTo(player))
		{
			return true;
		}
		
		return false;
	}
}
