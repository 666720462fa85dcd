/*
 * Condition that compares the player's BlueprintLogic stock with the set thresholds. Brass, gears
 * and amber must each be met or exceeded.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Has Resources")]
public class HasResources : MapCondition
{
	public int brass;
	public int gears;
	public int amber;
	
	public override bool Check (MapEntity entity)
	{
		BlueprintLogic blog = (BlueprintLogic)PlayerLogic.Instance.GetComponent(typeof(BlueprintLogic));

		return blog.brass >= brass && blog.gears >= gears && blog.amber >= amber;
	}
}
