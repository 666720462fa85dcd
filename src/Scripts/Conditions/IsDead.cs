/*
 * Condition that counts the target as dead when no object has that name, the object has no
 * MapEntity, or its entity is not alive.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Is Dead")]
public class IsDead : MapCondition
{
	public string target;
	
	public override bool Check (MapEntity entity)
	{
		GameObject go = GameObject.Find(target);
		
		if(go == null)
		{
			return true;
		}
		
		MapEntity m = (MapEntity)go.GetComponent(typeof(MapEntity));
		
		return m == null || !m.isAlive;
	}
}
