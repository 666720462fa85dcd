/*
 * Turns emission on or off for the legacy ParticleEmitter on the named object; the second argument
 * must parse as a boolean.
 */
using UnityEngine;

[AddComponentMenu("Actions/Start Emitting")]
public class StartEmitting : MapAction 
{
	public string emitterName;
	public bool emit;
	
	public override void Create (string[] arguments)
	{
		emitterName = arguments[0];
		emit = bool.Parse(arguments[1]);
	}
	
	public override bool OnRun ()
	{
		ParticleEmitter e = GameObject.Find(emitterName).particleEmitter;
		
		e.emit = emit;
		
		return true;
	}
}
