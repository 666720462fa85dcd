/*
 * Points the camera follow at the named object's transform, or clears it when the name is null or
 * blank.
 */
using UnityEngine;

[AddComponentMenu("Actions/Follow Transform")]
public class FollowTransform : MapAction
{
	public string target;
	
	public override bool OnRun ()
	{
		if(target != null && target.Trim() != string.Empty)
		{
			Follow.instance.followThis = GameObject.Find(target).transform;
		}
		
		else
		{
			Follow.instance.followThis = null;
		}
			
		return true;
	}
}
