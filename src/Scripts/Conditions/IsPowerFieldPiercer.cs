/*
 * Condition on the player sheet's powerFieldPiercer flag that ignores the checked entity; invert
 * flips the result.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Is Power Field Piercer")]
public class IsPowerFieldPiercer : MapCondition
{
	public bool invert;
	
	public override bool Check (MapEntity entity)
	{
		if(PlayerLogic.Instance.sheet.powerFieldPiercer)
		{
			return !invert;
		}
		
		return invert;
	}
}
