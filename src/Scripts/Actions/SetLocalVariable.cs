using UnityEngine;

/// <summary>
/// For non-player entities there are local variables. These variables are used to make the entities 'remember'
/// facts about the player
/// </summary>
[AddComponentMenu("Actions/Set Local Variable")]
public class SetLocalVariable : MapAction 
{
	public string variable;
	public string value;
	
	public override bool OnRun ()
	{
		FriendlyNPC f = (FriendlyNPC)myEvent.entity.GetComponent(typeof(FriendlyNPC));
		f.SetLocalVariable(variable,value);
		
		return true;
	}
	
}
