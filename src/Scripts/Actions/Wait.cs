/*
 * Action that pauses the event chain for a number of seconds parsed from its first argument.
 */
using UnityEngine;

[AddComponentMenu("Actions/Wait")]
public class Wait : MapAction
{
	public float delay;
	
	public override void Create (string[] arguments)
	{
		delay = float.Parse(arguments[0]);
	}
	
	public override bool OnRun ()
	{
		// Returning false keeps the event waiting; Invoke calls EndAction after delay seconds to
		// resume it.
		Invoke("EndAction", delay);
		return false;
	}
}
