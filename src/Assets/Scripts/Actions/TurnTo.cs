/*
 * Map-event action that turns an object. Create reads a target name and either a direction word or
 * a second object name. OnRun then either rotates the target to face that object or turns a
 * MapEntity toward a fixed grid direction, and finishes at once.
 */
using UnityEngine;

[AddComponentMenu("Actions/Turn To")]
public class TurnTo : MapAction
{
	public enum Direction {Right, Up, Down, Left};
	public Direction lookAt;
	public string target;
	public string whom;
	public bool useLookAt = false;
	/// <summary>
	/// Indexed by the Direction value, so the vectors must stay in enum order: Right (1,0), Up
	/// (0,1), Down (0,-1), Left (-1,0).
	/// </summary>
	Vector2[] positions = {new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1), new Vector2(-1, 0)};
	
	public override void Create(string[] arguments)
	{
		bool exists = false;
		
		// Compares arguments[1] with the enum names ignoring case, so "up" picks Direction.Up; any
		// other text is taken as an object name for LookAt. At least two arguments are needed.
		foreach(Direction dir in System.Enum.GetValues(typeof(Direction)))
		{
			if(arguments[1].ToLower() == dir.ToString().ToLower())
			{
				exists = true;
				target = arguments[0];
				lookAt = dir;
				break;
			}
		}
		
		if(!exists)
		{
			useLookAt = true;
			target = arguments[0];
			whom = arguments[1];
		}
	}
	
	public override bool OnRun ()
	{
		if(useLookAt)
		{
			GameObject go = GameObject.Find(target);
			GameObject who = GameObject.Find(whom);
			go.transform.LookAt(who.transform.position);
		}
		else
		{
			MapEntity entity;
			
			// An empty or whitespace target falls back to the entity that triggered the event.
			if(target == null || target.Trim() == string.Empty)
				entity = myEvent.entity;
			else
				entity = (MapEntity)GameObject.Find(target).GetComponent(typeof(MapEntity));

			entity.TurnTo(positions[(int)lookAt]);
		}

		return true;
	}
}
