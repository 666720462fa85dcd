/*
 * Condition that holds when no living map entity's name contains the target text.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Are Dead")]
public class AreDead : MapCondition
{
	public string target;
	
	public override bool Check (MapEntity entity)
	{
		MapEntity[] entities = EntitiesLogic.Instance.GetAll();
		
		foreach(MapEntity e in entities)
		{
			// This is a substring match, so a target of "Guard" also covers "Guard2".
			if(e.name.IndexOf(target) != -1 && e.isAlive)
			{
				return false;
			}
		}
		
		return true;
	}
}
