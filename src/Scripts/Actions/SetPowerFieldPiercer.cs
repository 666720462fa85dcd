using UnityEngine;

/// <summary>
/// Toggle the player's power field piercer. Used in cutscenes/tutorial where the player needs to perform a shooting action.
/// </summary>
[AddComponentMenu("Actions/Set Power Field Piercer")]
public class SetPowerFieldPiercer : MapAction 
{

	public bool piercerValue;
	
	public override bool OnRun ()
	{
		myEvent.entity.characterSheet.powerFieldPiercer = piercerValue;
		
		return true;
	}
}
