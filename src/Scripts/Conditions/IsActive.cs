/*
 * Condition that reads whether the interactive entity found by name in the tilemap is active, with
 * invert flipping the answer.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Is Active")]
public class IsActive : MapCondition
{
	public string target;
	public bool invert;
	
	public override bool Check (MapEntity entity)
	{
		InteractiveEntity ie = TilemapLogic.Instance.FindInteractiveEntity(target);
		
		if(ie.isActive)
		{
			return !invert;
		}
		
		return invert;
	}
}
