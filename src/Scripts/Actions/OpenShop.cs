/*
 * Shows the event entity's shop, then ends the action from Update once the in-game UI is no longer
 * open.
 */
using UnityEngine;

[AddComponentMenu("Actions/Open Shop")]
public class OpenShop : MapAction 
{

	public override bool OnRun ()
	{
		IngameUI.instance.ShowShop(myEvent.entity.GetComponent<Shop>());
		return false;
	}

	void Update ()
	{
		if (myEvent != null && !IngameUI.instance.isOpen) EndAction();
	}
}
