/*
 * Fades the named entity's material from its current colour to transparent over about one second
 * in a coroutine, then ends the action; OnRun returns false so the event waits.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Actions/Fade Away")]
public class FadeAway : MapAction
{
	public string target;
	public override bool OnRun ()
	{
		MapEntity entity = (MapEntity)GameObject.Find(target).GetComponent(typeof(MapEntity));
		
		StartCoroutine(Animate(entity));
		
		return false;
	}
	
	public IEnumerator Animate(MapEntity entity)
	{
		Renderer rendr = entity.meshRenderer;
		Color start = rendr.material.color;
		
		float t = 0;
		while(t < 1)
		{
			rendr.material.color = Color.Lerp(start,Color.clear,t);
			yield return null;
			t += Time.deltaTime;
		}
		
		EndAction();
	}
}
