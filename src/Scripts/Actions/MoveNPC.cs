/*
 * Walks an entity along a path to a tile, given either by a tile flag or by x and y, then runs an
 * optional follow-up action and ends.
 */
using UnityEngine;

[AddComponentMenu("Actions/Move NPC")]
public class MoveNPC : MapAction
{
	public int x;
	public int y;
	public string flag;
	
	public string entityName;
	
	
	public MapAction postMove;
	
	public override void Create (string[] arguments)
	{
		entityName = arguments[0];
		flag = arguments[1];
	}
	
	public override bool OnRun ()
	{
		MapEntity entity;
		
		// An empty name selects the event's own entity.
		if(entityName == string.Empty)
		{
			entity = myEvent.entity;
		}
		
		else
		{
			entity = (MapEntity)GameObject.Find(entityName).GetComponent(typeof(MapEntity));
		}
		
		// A non-blank flag overrides x and y with the coordinates of the tile found by that flag.
		if(flag != null && flag.Trim() != string.Empty)
		{
			Tile t = TilemapLogic.Instance.FindTile(flag);
			x = t.x;
			y = t.y;
		}
		
		entity.MoveWithPathTo(new Vector2(x,y), new MapEntity.MoveDone(EndMove));
		return false;
	}
	
	public void EndMove()
	{
		if(postMove != null)
		{
			// The return value of postMove's OnRun is ignored, and EndAction follows straight
			// away.
			postMove.OnRun();
		}
		
		EndAction();
	}
}
