/*
 * Sets whether the named EventNPC follows an entity; both arguments are required, and the second
 * must parse as a boolean.
 */
using UnityEngine;

[AddComponentMenu("Actions/Turn To")]
public class SetFollow : MapAction 
{
	public string target;
	public bool follow;
	
	public override void Create (string[] arguments)
	{
		target = arguments[0];
		follow = bool.Parse(arguments[1]);
	}
	
	public override bool OnRun ()
	{
		EventNPC npc = GameObject.Find(target).GetComponent<EventNPC>();
		npc.followEntity = follow;
		
		return true;
	}
}
