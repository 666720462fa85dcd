/*
 * Sets the Meta variable named by the first argument to the string in the second; both arguments
 * are required.
 */
using UnityEngine;

[AddComponentMenu("Actions/Set Variable")]
public class SetVariable : MapAction 
{
	public string variable;
	public string value;
	
	public override void Create (string[] arguments)
	{
		variable = arguments[0];
		value = arguments[1];
	}
	
	public override bool OnRun ()
	{
		Meta.SetVariable(variable,value);
		return true;
	}
}
