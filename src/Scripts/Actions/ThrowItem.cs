/*
 * Spawns a copy of the item at the event entity and makes the camera follow it. A coroutine then
 * carries it up and back before destroying it, releasing the camera and ending the action.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Actions/Throw Item")]
public class ThrowItem : MapAction 
{
	public GameObject item;
	public float height = 10;
	public float duration = 3;
	
	public override bool OnRun ()
	{
		GameObject itemThrown = (GameObject)Instantiate(item,myEvent.entity.transform.position,Quaternion.identity);
		
		Follow.instance.followThis = itemThrown.transform;
		
		StartCoroutine(Animate(itemThrown));
		
		return false;
	}
	
	public IEnumerator Animate(GameObject target)
	{
		// start is the player's position, and end sits height units above the point halfway
		// between the player and the spawned item.
		Vector3 start = PlayerLogic.Instance.transform.position;
		Vector3 mid = start + ((target.transform.position - start) * 0.5f);
		Vector3 end = mid + new Vector3(0,height,0);
		
		float t = 0;
		while(t < duration)
		{
			// Each frame moves the item a deltaTime fraction of the remaining gap while spinning
			// it, so at 60 fps it covers about 1/60 of the distance per frame for duration
			// seconds.
			target.transform.position = Vector3.Lerp(target.transform.position,end,Time.deltaTime);
			target.transform.Rotate(0,Time.deltaTime*200,0);
			yield return null;
			t += Time.deltaTime;
		}
		
		t = 0;
		while(t < duration)
		{
			// The second phase eases back toward the player's starting position for another
			// duration seconds, spinning on a different axis.
			target.transform.position = Vector3.Lerp(target.transform.position,start,Time.deltaTime);
			target.transform.Rotate(Time.deltaTime*200,0,0);
			yield return null;
			t += Time.deltaTime;
		}
		
		Follow.instance.EndFollow();
		
		Destroy(target);
		
		EndAction();
	}
}
