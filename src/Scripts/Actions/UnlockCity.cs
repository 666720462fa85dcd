/*
 * Action that unlocks a named city in the save data, only when Meta.saveGame is set, and finishes
 * at once.
 */
using UnityEngine;

[AddComponentMenu("Actions/Unlock City")]
public class UnlockCity : MapAction
{
	public string cityName;

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
	
	public override bool OnRun ()
	{
		// The literal "$param" is replaced by the owning event's param, and the field itself is
		// overwritten.
		if(cityName == "$param")
		{
			cityName = myEvent.param;
		}
		
		Debug.Log("onrun unlockcity");
		
		if(Meta.saveGame)
		{
			Debug.Log("City unlocked: " + cityName);
			Meta.UnlockCity(cityName);
		}
		
		return true;
	}
}
