/*
 * Sets the EntityType of map entities at run time, with the target name and new type read from
 * script arguments by Create.
 */
using UnityEngine;
using System;

[AddComponentMenu("Actions/Set Entity Type")]
public class SetEntityType : MapAction 
{
	public EntityType newType;
	
	public string entityName;
	
	public override void Create (string[] arguments)
	{
		entityName = arguments[0];
		
		// The match ignores case; if no enum name matches, newType keeps its prior value.
		foreach(EntityType type in Enum.GetValues(typeof(EntityType)))
		{
			if(arguments[1].ToLower() == type.ToString().ToLower())
			{
				newType = type;
				break;
			}
		}
	}
	
	public override bool OnRun ()
	{
		if(entityName == string.Empty)
		{
			myEvent.entity.type = newType;
		}
		
		else
		{
			foreach(MapEntity entity in EntitiesLogic.Instance.GetAll())
			{
				// This is a substring match, so every entity whose name contains entityName is
				// changed.
				if(entity.name.IndexOf(entityName) != -1)
				{
					entity.type = newType;
					
					if(newType == EntityType.Enemy)
					{
						EnemyAI enemyAI = (EnemyAI)entity.GetComponent(typeof(EnemyAI));
						
						// An entity turned into an enemy gets a health bar if it had none.
						if(enemyAI.noHealthBars)
						{
							enemyAI.CreateHealthBar();
						}
					}
				}
			}
		}
		
		return true;
	}
}
