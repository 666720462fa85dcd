/*
 * Subtracts the configured brass, gears and amber from the player's BlueprintLogic totals and
 * finishes at once; a negative amount adds to the total instead.
 */
using UnityEngine;

[AddComponentMenu("Actions/Take Resources")]
public class TakeResources : MapAction 
{
	public int brass;
	public int gears;
	public int amber;
	
	public override bool OnRun ()
	{
		BlueprintLogic blueprintLogic = (BlueprintLogic)PlayerLogic.Instance.GetComponent(typeof(BlueprintLogic));
		
		blueprintLogic.brass -= brass;
		blueprintLogic.gears -= gears;
		blueprintLogic.amber -= amber;
		
		return true;
	}
}
