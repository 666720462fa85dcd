/*
 * Kills an entity named in the first argument, or the event's own entity when no name is given,
 * and can spawn a piercing hit effect when gore is enabled.
 */
using UnityEngine;

/// <summary>
/// Make an NPC die.
/// </summary>
[AddComponentMenu("Actions/Die")]
public class Die : MapAction 
{	
	public string target;
	public string shooter;
	public bool bloodEffect = false;
	
	public override void Create (string[] arguments)
	{
		target = arguments[0];
		
		// The second argument goes through bool.Parse, so it must read true or false; the optional
		// third argument names the shooter.
		if(arguments.Length > 1)
		{
			bloodEffect = bool.Parse(arguments[1]);
		}
		
		if(arguments.Length > 2)
		{
			shooter = arguments[2];
		}
	}
	
	public override bool OnRun ()
	{
		if(string.IsNullOrEmpty(target))
		{
			// The event's own entity dies without the death sound that a named target gets.
			myEvent.entity.Die();
		}
		
		else
		{
			MapEntity entity = EntitiesLogic.Instance.FindEntity(target);
			
			entity.PlaySound("death");
			entity.Die();
			
			if(bloodEffect && Settings.gore)
			{
				// Without a shooter name, the target itself is passed as the source of the hit
				// effect.
				MapEntity shooterEntity = entity;
				if(!string.IsNullOrEmpty(shooter))
				{
					shooterEntity = EntitiesLogic.Instance.FindEntity(shooter);
				}
				
				entity.characterSheet.InstantiateHitEffect("EffectHitPiercing",shooterEntity);
			}
		}
					
		return true;
	}
}
