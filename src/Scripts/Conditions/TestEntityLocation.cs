/*
 * Condition testing whether a named entity stands on given coordinates. When a flag is set, the
 * coordinates come from the tile found under that flag name instead of from x and y.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Test Entity Location")]
public class TestEntityLocation : MapCondition
{
	public float x;
	public float y;
	public string entityName;
	public string flag;
	
	public TestEntityLocation()
	{
	}
	
	/// <summary>
	/// Expects two arguments: the entity name, then the flag name.
	/// </summary>
	public override void Create(string[] arguments)
	{
		entityName = arguments[0];
		flag = arguments[1];
	}
	
	public override bool Check (MapEntity entity)
	{
		Debug.Log("TestEntityLocation");
		
		GameObject go = GameObject.Find(entityName);
		
		if(go == null)
		{
			Debug.Log("Could not find " + entityName);
			return false;
		}
		
		if(flag != null && flag.Trim() != string.Empty)
		{
			Debug.Log("Flag " + flag);
			Tile t = TilemapLogic.Instance.FindTile(flag);
	
			// The tile's coordinates are written into the fields, so a flag overrides any x and y
			// set before.
			x = t.x;
			y = t.y;
		}
		
		MapEntity ent = (MapEntity)go.GetComponent(typeof(MapEntity));
		
		// Exact float equality; both coordinates must match.
		if(ent.Position.x == x)
		{
			if(ent.Position.y == y)
			{
				return true;
			}
		}
		
		return false;
	}
}
