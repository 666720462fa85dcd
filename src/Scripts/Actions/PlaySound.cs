/*
 * Plays audio on a named object: its AudioSource when no sound name is given, otherwise the
 * MapEntity's named sound; if the object is not found, nothing plays.
 */
using UnityEngine;

public class PlaySound : MapAction 
{
	public string entity;
	public string sound;
	public override void Create (string[] arguments)
	{
		entity = arguments[0];
		if(arguments.Length > 1)
		{
			sound = arguments[1];
		}
	}

	public override bool OnRun ()
	{
		GameObject e = GameObject.Find(entity);
		
		if(e != null)
		{
			if(string.IsNullOrEmpty(sound))
			{
				e.audio.Play ();
			}
			
			else
			{
				e.GetComponent<MapEntity>().PlaySound(sound);
			}
		}
		
		return true;
	}
}
