/*
 * Condition that compares a FriendlyNPC's local variable with a string. It uses the checked
 * entity's NPC when targetName is empty and the named object's NPC otherwise.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Test Local Variable")]
public class TestLocalVariable : MapCondition
{
	public string variable;
	public string value;
	public string targetName;
	
	public override bool Check (MapEntity entity)
	{
		FriendlyNPC friendly = null;
	
		// Only an exactly empty string selects the checked entity; a null or whitespace name takes
		// the lookup branch.
		if(targetName == string.Empty)
		{
			friendly = (FriendlyNPC)entity.GetComponent(typeof(FriendlyNPC));
		}
		else
		{
			friendly = (FriendlyNPC)GameObject.Find(targetName).GetComponent(typeof(FriendlyNPC));
		}
		
		// String == compares contents, so the text must match exactly.
		return friendly.GetLocalVariable(variable) == value;
	}
}
