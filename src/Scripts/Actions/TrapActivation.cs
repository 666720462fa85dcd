/*
 * Finds a trap by id and either toggles it or sets it to on; a missing trap only logs a warning,
 * and the action still finishes.
 */
using UnityEngine;

[AddComponentMenu("Actions/Set Trap Active")]
public class TrapActivation : MapAction 
{
	public string trapId;
	public bool on;
	
	public bool toggle = false;
	
	public override bool OnRun ()
	{
		Trap trap = TilemapLogic.Instance.FindTrap(trapId);
		
		if(trap != null)
		{
			if(toggle)
			{
				trap.Toggle();
			}
			
			else
			{
                trap.SetActive(on);
			}
		}
		
		else
		{
			Debug.LogWarning("Trap not found!");
		}
		
		return true;
	}
}
