/*
 * Stores the configured shop level in Meta and finishes at once.
 */
using UnityEngine;

[AddComponentMenu("Actions/Set Shop Level")]
public class SetShopLevel : MapAction 
{

	public int level;
	
	public override bool OnRun ()
	{
		Meta.SetShopLevel(level);
		return true;
	}
}
