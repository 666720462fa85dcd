/*
 * Sets walkability of the tile found by flag; "$this" uses the event entity's name and overwrites
 * tileFlag with it.
 */
using UnityEngine;

[AddComponentMenu("Actions/Set Walkable")]
public class SetWalkable : MapAction 
{
	public string tileFlag;
	
	public bool value;
	
	public override bool OnRun ()
	{
		if(tileFlag == "$this")
		{
			tileFlag = myEvent.entity.name;
		}
		
		TilemapLogic.Instance.FindTile(tileFlag).walkable = value;
		
		return true;
	}
}
