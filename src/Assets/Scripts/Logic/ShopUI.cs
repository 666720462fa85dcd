/*
 * OnOpen lists the shop's stock for its level, or in sellMode the player's items, as priced
 * buttons, and records which mode it listed. OnUpdate rebuilds when sellMode has changed since
 * then. A tap keeps the item in selected and asks for confirmation; Accept then moves the item and
 * the gold and rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

// The shop window: buy the shop's items into the player's inventory, or sell the player's items (sellMode), for gold
public class ShopUI : WindowBaseUI
{
	public Shop shop;
	public bool sellMode;

	private List<GameObject> buttons = new List<GameObject>();
	private Item selected;
	private bool listedSellMode;

	public override void OnOpen()
	{
		UIPanel panel = UIParser.instance.GetPanel("ShopItems");
		UIParser.instance.RemoveElements(panel, buttons);
		// OnUpdate compares against this to know the list is out of date.
		listedSellMode = sellMode;
		Item[] items = sellMode ? PlayerLogic.Instance.sheet.GetAllItems(false) : shop.GetItems();
		for (int i = 0; i < items.Length; i++)
		{
			GameObject slot = UIParser.instance.CreateCustomElement(panel, -200, "itemslot", new string[] { "-200", (150 - i * 40).ToString(), items[i].name, "None" }, "ShopItems");
			UIButton button = slot.GetComponent<UIButton>();
			button.Text = items[i].name + " - " + GetPrice(items[i]) + " gold";
			button.data = items[i];
			button.AddInputDelegate(ButtonDelegate);
			buttons.Add(slot);
		}
		UIParser.instance.GetText("Shop Gold").Text = PlayerLogic.Instance.gold + " gold";
	}

	// IngameUI's Buy and Sell switch sellMode while the window is open
	public override void OnUpdate()
	{
		if (sellMode != listedSellMode)
		{
			OnOpen();
		}
	}

	public void ButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Kept for Accept, which runs after the confirmation.
			selected = (Item)ptr.hitInfo.collider.GetComponent<UIButton>().data;
			IngameUI.instance.ShowConfirm(selected.name, (sellMode ? "Sell for " : "Buy for ") + GetPrice(selected) + " gold?");
		}
	}

	// Items sell for half their cost
	int GetPrice(Item item)
	{
		// Integer division rounds down: cost 15 sells for 7, cost 1 for 0.
		return sellMode ? item.cost / 2 : item.cost;
	}

	public override void Accept()
	{
		PlayerLogic player = PlayerLogic.Instance;
		int price = GetPrice(selected);
		if (sellMode)
		{
			player.sheet.RemoveFromInventory(selected);
			player.gold += price;
			Debug.Log("Sold " + selected.name + " for " + price);
		}
		else if (player.gold >= price)
		{
			player.gold -= price;
			player.sheet.AddToInventory(selected);
			Debug.Log("Bought " + selected.name + " for " + price);
		}
		else
		{
			// The gold line shows the refusal, and the early return skips the rebuild, so the
			// message stays until the next OnOpen.
			UIParser.instance.GetText("Shop Gold").Text = "Not enough gold";
			return;
		}
		IngameUI.instance.UpdateShopButtons();
		OnOpen();
	}
}
