using UnityEngine;

/// <summary>
/// Lock a City. If a city is locked the player can't travel to that City on the worldmap.
/// This action is used at various places in the game, mostly when taking quests given by the locals.
/// </summary>
[AddComponentMenu("Actions/Lock City")]	
public class LockCity : MapAction 
{
	public string cityName;
		
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override bool OnRun ()
	{
		if(cityName == "$param")
		{
			cityName = myEvent.param;
		}
		Debug.Log("onrun lockcity");
		if(Meta.saveGame)
		{
			Debug.Log("City locked: " + cityName);
			Meta.LockCity(cityName);
		}
			
		
		return true;
	}
}
