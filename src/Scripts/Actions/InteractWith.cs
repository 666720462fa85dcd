/*
 * Makes the named InteractiveEntity respond as if the event's own entity interacted with it.
 */
using UnityEngine;

[AddComponentMenu("Actions/Interact With")]	
public class InteractWith : MapAction 
{
	public string targetName;
	
	public override bool OnRun ()
	{
		InteractiveEntity targetEntity = (InteractiveEntity)GameObject.Find(targetName).GetComponent(typeof(InteractiveEntity));
		
		targetEntity.Interact(myEvent.entity);
		
		return true;
	}
}
