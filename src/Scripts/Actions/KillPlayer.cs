/*
 * Kills the player's entity and finishes immediately.
 */
using UnityEngine;

[AddComponentMenu("Actions/Kill Player")]	
public class KillPlayer : MapAction 
{
	
	public override bool OnRun ()
	{
		PlayerLogic.Instance.entity.Die();
		
		return true;
	}
}
