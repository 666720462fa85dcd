/*
 * Plays an animation on the event's entity, or on every registered entity with a matching name.
 * When no entity matches, it plays directly on a GameObject found by that name.
 */
using UnityEngine;

[AddComponentMenu("Actions/Run Animation")]
public class RunAnimation : MapAction 
{
	public string animationName;
	
	public string entityName;
	
	public bool pauseAfterThis = false;
	
	public WrapMode wrapMode = WrapMode.Once;
	
	public override bool OnRun ()
	{
		if(entityName == string.Empty)
		{
			myEvent.entity.RunAnimation(animationName,wrapMode,pauseAfterThis);
		}
		
		else
		{
			bool foundEnt = false;
			foreach(MapEntity entity in EntitiesLogic.Instance.GetAll())
			{
				if(entity.name == entityName)
				{
					entity.RunAnimation(animationName,wrapMode,pauseAfterThis);
					foundEnt = true;
				}
			}
			
			// The fallback uses the object's legacy Animation component and sets wrapMode before
			// Play.
			if(!foundEnt)
			{
				GameObject tgt = GameObject.Find(entityName);
				
				if(tgt != null)
				{
					tgt.animation.wrapMode = wrapMode;
					tgt.animation.Play (animationName);
				}
			}
		}
		
		return true;
	}
}
