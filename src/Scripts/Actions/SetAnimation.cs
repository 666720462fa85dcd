/*
 * Enables or disables the Animation component of the event's entity, or of every registered entity
 * whose name contains entityName as a substring.
 */
using UnityEngine;

[AddComponentMenu("Actions/Set Animation")]
public class SetAnimation : MapAction 
{
	public bool value;
	public string entityName;
	public override bool OnRun ()
	{
		if(entityName == string.Empty)
		{
			myEvent.entity.animation.enabled = value;
		}
		
		else
		{
			foreach(MapEntity entity in EntitiesLogic.Instance.GetAll())
			{
				if(entity.name.IndexOf(entityName) != -1)
				{
					entity.animation.enabled = value;
				}
			}
		}
		
		return true;
	}
}
