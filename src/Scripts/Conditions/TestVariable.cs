/*
 * Condition that compares a global Meta variable with an expected string. Create takes the
 * variable name and then the value.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Test Variable")]
public class TestVariable : MapCondition
{
	public string variable;
	public string value;
	
	public override void Create(string[] arguments)
	{
		this.variable = arguments[0];
		this.value = arguments[1];
	}

	public override bool Check (MapEntity entity)
	{
		return Meta.GetVariable(this.variable) == this.value;
	}
}
