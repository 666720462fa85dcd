/*
 * Removes the event's entity or a named object from the scene. Map entities are unregistered, and
 * plain objects can be recorded so the tilemap removes them permanently.
 */
using UnityEngine;

/// <summary>
/// Usefull action that removes target entity or object
/// </summary>
[AddComponentMenu("Actions/Remove Entity")]
public class RemoveEntity : MapAction 
{
	public string target;
	
	public bool removePermanently = false;
	
	public override void Create (string[] arguments)
	{
		target = arguments[0];
		if(arguments.Length > 1)
		{
			removePermanently = bool.Parse(arguments[1]);
		}
	}
	
	public override bool OnRun ()
	{
		// A null or empty target means the event's own entity.
		if(target == null || target == string.Empty)
		{
			MapEntity entity = myEvent.entity;
			EntitiesLogic.Instance.RemoveEntity(entity);
			Destroy(entity.gameObject);
		}
		
		else
		{
			GameObject targetObj = GameObject.Find(target);
			
			if(targetObj != null)
			{
				if(targetObj.GetComponent<MapEntity>() != null)
				{
					EntitiesLogic.Instance.RemoveEntity(targetObj.GetComponent<MapEntity>());
				}
				
				else
				{
					// Only non-entity objects can be recorded as permanent removables, keyed by
					// the target name; entities are just unregistered and destroyed.
					if(removePermanently)
					{
						TilemapLogic.Instance.AddToRemovables(target);
					}
				}
				
				Destroy(targetObj);
			}
		}
		
		return true;
	}
}
