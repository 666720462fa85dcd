/*
 * Builds one button per filled inventory slot, reading the quantity and broken flag from
 * itemStates at the same index as the item. A tap drinks a potion, takes off the equipped item or
 * equips another, then rebuilds the list.
 */
using UnityEngine;
using System.Collections.Generic;

// The inventory window: the player's items with their quantities and states; selecting one equips it (or takes it off), or drinks a potion
public class InventoryUI : WindowBaseUI
{
	private List<GameObject> buttons = new List<GameObject>();

	public override void OnOpen()
	{
		UIPanel panel = UIParser.instance.GetPanel("Inventory");
		UIParser.instance.RemoveElements(panel, buttons);
		CharacterSheet sheet = PlayerLogic.Instance.sheet;
		for (int i = 0; i < sheet.inventory.Length; i++)
		{
			Item item = sheet.inventory[i];
			// Empty slots and items of type Other get no button, and they take no row.
			if (item == null || item.itemType == ItemSlot.Other)
			{
				continue;
			}
			GameObject slot = UIParser.instance.CreateCustomElement(panel, -200, "itemslot", new string[] { "-200", (200 - buttons.Count * 40).ToString(), item.name, "None" }, "Inventory");
			UIButton button = slot.GetComponent<UIButton>();
			// The equipped mark needs the type index to be below 4 before it looks into equipped.
			button.Text = item.name + " x" + sheet.itemStates[i].quantity + (sheet.itemStates[i].broken ? " (broken)" : "")
				+ ((int)item.itemType < 4 && sheet.equipped[(int)item.itemType] == item ? " (equipped)" : "");
			button.data = item;
			button.AddInputDelegate(ButtonDelegate);
			buttons.Add(slot);
		}
	}

	public void ButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Item item = (Item)ptr.hitInfo.collider.GetComponent<UIButton>().data;
			CharacterSheet sheet = PlayerLogic.Instance.sheet;
			if (item.itemType == ItemSlot.Potion)
			{
				// The && keeps the order: the potion is removed only when it may be drunk, and
				// consumed only when the removal succeeds.
				bool drunk = sheet.CanConsumePotion(((Potion)item).type) && sheet.RemoveFromInventory(item);
				if (drunk)
				{
					((Potion)item).Consume(sheet);
				}
				Debug.Log("Drink " + item.name + ": " + drunk);
			}
			else if (sheet.equipped[(int)item.itemType] == item)
			{
				sheet.Unequip(item);
				Debug.Log("Unequipped " + item.name);
			}
			else
			{
				sheet.Equip(item);
				Debug.Log("Equipped " + item.name);
			}
			OnOpen();
		}
	}
}
