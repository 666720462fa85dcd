/*
 * Calls DestroyChild on every object tagged Prop whose name equals the first argument, so several
 * props sharing that name are all emptied.
 */
using UnityEngine;

[AddComponentMenu("Actions/Empty Props")]
public class EmptyProps : MapAction
{
	public string propName;
	
	public override void Create (string[] arguments)
	{
		propName = arguments[0];
	}
	
	public override bool OnRun ()
	{
		GameObject[] props = GameObject.FindGameObjectsWithTag("Prop");
		
		foreach(GameObject prop in props)
		{
			if(prop.name == propName)
			{
				Prop myProp = (Prop)prop.GetComponent(typeof(Prop));
				
				myProp.DestroyChild();
			}
		}
		
		return true;
	}
}
