/*
 * Flickers this object's light in bursts: after a random on period it switches off and on a random
 * number of times using shorter off delays, then starts a new burst.
 */
using UnityEngine;

public class Flicker : MonoBehaviour 
{
	
	private int flickerCount;
	private int flickers;
	public float offTime = 5;
	
	public float onTime = 10;
		
	void Start () 
	{
		// The integer Random.Range excludes its maximum, so each burst count is 3 to 9.
		flickers = Random.Range(3, 10);
		flickerCount = 0;
		Invoke("TurnOff", Random.Range(onTime / 2, onTime));
		
	}
	
	void TurnOff()
	{
		light.enabled = false;
		Invoke("TurnOn", Random.Range(offTime / 2, offTime));
	}
		
	void TurnOn()
	{
		light.enabled = true;
		if (flickerCount < flickers)
		{
			flickerCount ++;
			Invoke("TurnOff", Random.Range(offTime / 2, offTime));
		}
		else 
		{	
			flickerCount = 0;
			flickers = Random.Range(3, 10);
			Invoke("TurnOff", Random.Range(onTime / 2, onTime));
		}
	}
}
