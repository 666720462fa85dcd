/*
 * Shows the item's name as a floating label in its colour and adds the item to the player's
 * inventory.
 */
using UnityEngine;

[AddComponentMenu("Actions/Give Item")]	
public class GiveItem : MapAction 
{
	public Item item;
	public override bool OnRun ()
	{
		Floaters.instance.Create(item.name,item.colour);
		PlayerLogic.Instance.sheet.AddToInventory(item);
		
		return true;
	}
}
