/*
 * Opens, or with onlyUnlock just unlocks, a single door. The door is named by doorName, or by the
 * event parameter when doorName is empty. When openAll is set, every Door under the tilemap is
 * handled instead.
 */
using UnityEngine;

[AddComponentMenu("Actions/Open Door")]
public class OpenDoor : MapAction
{
	public string doorName;
	
	public bool onlyUnlock = false;
	public bool openAll = false;
	
	public override bool OnRun ()
	{
		if(!openAll)
		{
			string tgt;
			if(doorName == string.Empty)
			{
				tgt = myEvent.param;
			}
			
			else
			{
				tgt = doorName;
			}
		
			Door door = (Door)GameObject.Find(tgt).GetComponent(typeof(Door));
		
			if(!onlyUnlock)
			{
				door.Open(myEvent.entity);
			}
			
			else
			{
				door.locked = false;
			}
		}
		
		else
		{
			// The true argument includes inactive children, so hidden doors are opened or unlocked
			// too.
			Component[] doors = TilemapLogic.Instance.GetComponentsInChildren(typeof(Door),true);
			
			foreach(Door door in doors)
			{
				if(!onlyUnlock)
				{
					door.Open(myEvent.entity);
				}
				
				else
				{
					door.locked = false;
				}
			}
		}
		
		return true;
	}
}
