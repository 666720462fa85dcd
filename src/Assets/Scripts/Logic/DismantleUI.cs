/*
 * Lists each item the sheet reports as dismantlable as a button. A tap removes the item from the
 * inventory, adds its amber, brass and gears to BlueprintLogic, refreshes the shop buttons and
 * calls OnOpen again to rebuild the list.
 */
using UnityEngine;
using System.Collections.Generic;

// The dismantle window (from the shop): the player's dismantlable items; dismantling one turns it into its amber, brass and gears
public class DismantleUI : WindowBaseUI
{
	private List<GameObject> buttons = new List<GameObject>();

	public override void OnOpen()
	{
		UIPanel panel = UIParser.instance.GetPanel("Dismantle");
		// OnOpen runs again after every dismantle, so the old buttons go first or the rows would
		// pile up.
		UIParser.instance.RemoveElements(panel, buttons);
		UIParser.instance.GetText("Dismantle Resources").Text = BlueprintLogic.instance.GetResourcesString().Replace("\n", " ");
		foreach (Item item in PlayerLogic.Instance.sheet.GetDismantlableItems())
		{
			// The row comes from the number of buttons made so far: y 200, then 160, then 120.
			GameObject slot = UIParser.instance.CreateCustomElement(panel, -200, "itemslot", new string[] { "-200", (200 - buttons.Count * 40).ToString(), item.name, "None" }, "Dismantle");
			UIButton button = slot.GetComponent<UIButton>();
			button.Text = item.name + " - Amber: " + item.amber + " Brass: " + item.brass + " Gears: " + item.gears;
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
			BlueprintLogic blueprintLogic = BlueprintLogic.instance;
			PlayerLogic.Instance.sheet.RemoveFromInventory(item);
			blueprintLogic.amber += item.amber;
			blueprintLogic.brass += item.brass;
			blueprintLogic.gears += item.gears;
			Debug.Log("Dismantled " + item.name);
			IngameUI.instance.UpdateShopButtons();
			OnOpen();
		}
	}
}
