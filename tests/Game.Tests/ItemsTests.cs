/*
 * Plays dungeon-1 through the host's steps to check items end to end. It covers the character
 * windows and the HUD, equipping and its effect on the CharacterSheet, buying, selling and
 * dismantling at the shop keeper, building from blueprints, and keeping all of it across Save and
 * Continue. Most tests enter the level directly through Dungeon. The save test goes through the
 * main menu so that a slot exists to continue from. Items are put straight into the sheet, either
 * with Item.LoadItem or built on a new GameObject, and are then used through taps so the menus'
 * own code paths run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Items in dungeon-1, played through the host's scenes: the character windows, equipping, the shop keeper, dismantling,
// engineering and their save; then the rules they rest on.
public class ItemsTests : GameTest
{
	// From the spawn point of dungeon-1: the chest (the key and 5 gold), the locked door, the tile right of the shop keeper.
	static readonly string[] toTheShop =
	{
		"press Right", "wait 1", "press Down", "wait 1", "press Down", "wait 2", "press Right", "wait 1", "press Right", "wait 2",
		"press Right", "wait 1", "press Right", "wait 1", "press Down", "wait 1", "press Down", "wait 2", "press Accept", "wait 2",
		"press Down", "wait 1", "press Down", "wait 1", "press Left", "wait 1", "press Left", "wait 1", "press Left", "wait 1",
	};

	static bool Hud(List<string> screen)
	{
		// The HUD counts as shown when any screen line starts with "  hud "; an open window hides
		// it.
		return screen.Any(line => line.StartsWith("  hud "));
	}

	static CharacterSheet Sheet
	{
		// The sheet is read from PlayerLogic.Instance on every use, so after a level reload or
		// Continue it is the new player's sheet.
		get { return PlayerLogic.Instance.sheet; }
	}

	static Item Load(ItemSlot slot, string name)
	{
		// The result is compared with inventory entries in HasItem, GetItemQuantity and
		// GetInventoryIndex.
		return Item.LoadItem(slot, name);
	}

	void Dungeon()
	{
		Host.Start(data, log.Add);
		// The level step loads dungeon-1 without going through New Game, a slot or the intro.
		Run("wait 1", "level dungeon-1", "wait 3");
	}

	// Talking to the shop keeper from where the player stands, as the talk control does.
	void Talk()
	{
		// Uses the first entity with a Shop component and calls TalkTo on its FriendlyNPC, so no
		// walking is needed; the wait lets the shop's panels draw.
		EntitiesLogic.Instance.GetAll().First(entity => entity.GetComponent<Shop>() != null).GetComponent<FriendlyNPC>().TalkTo();
		Run("wait 1");
	}

	[Fact]
	public void WindowsOpenByKeySidebarAndSpriteWhileTheHudHides()
	{
		Dungeon();
		// This quest replaces QuestLogic's list so the Quests window has a known entry: progress 1
		// of quantity 3 is shown as " 1/3".
		Quest quest = new GameObject("Rats").AddComponent<Quest>();
		quest.description = "RATS";
		quest.quantity = 3;
		quest.progress = 1;
		QuestLogic.instance.quests = new Quest[] { quest };
		Run("press Character", "wait 1");
		List<string> screen = Screen();
		Assert.Contains("panel Character", screen);
		Assert.Contains("  text Character Dice: Dice: Melee 3 Ranged 2 Magic 0 (y 50)", screen);
		Assert.False(Hud(screen));
		foreach (string window in new[] { "Inventory", "Engineering", "Quests" })
		{
			Run("tap " + window, "wait 1");
			Assert.Contains("panel " + window, Screen());
		}
		// The quest line is checked while Quests is the last window opened in the loop above.
		Assert.Contains(Screen(), line => line.StartsWith("  text Rats: Rats: ") && line.Contains(" 1/3"));
		Run("tap Close", "wait 2");
		Assert.True(Hud(Screen()));
		foreach (string window in new[] { "Inventory", "Engineering", "Quests" })
		{
			Run("press " + window, "wait 1");
			screen = Screen();
			Assert.Contains("panel " + window, screen);
			Assert.False(Hud(screen));
			Run("tap Close", "wait 2");
		}
		// After keys and taps, a click at screen coordinates must also open the Character window.
		Run("click 1172 32", "wait 1");
		Assert.Contains("panel Character", Screen());
	}

	[Fact]
	public void EquippingFromTheInventoryChangesTheSheetTheModelAndTheEffect()
	{
		Dungeon();
		Sheet.AddToInventory(Load(ItemSlot.Melee, "Brass Cutlass"));
		Sheet.AddToInventory(Load(ItemSlot.Accessory, "Amber Charm"));
		// This accessory has only crippleImmunity, so swapping it with the charm shows that one
		// immunity is removed as the other is added.
		Item ward = new GameObject("Cripple Ward").AddComponent<Item>();
		ward.itemType = ItemSlot.Accessory;
		ward.myEffect = ward.gameObject.AddComponent<ItemEffect>();
		ward.myEffect.crippleImmunity = true;
		Sheet.AddToInventory(ward);
		Run("press Inventory", "wait 1", "tap Brass Cutlass", "wait 1");
		Assert.Contains("  UIButton Brass Cutlass: Brass Cutlass x1 (equipped)", Screen());
		// Equipping takes effect on the sheet at once: melee combat value 4 and power 9.
		Assert.Equal(4, Sheet.GetCombatValue(AttackType.Melee, true, null));
		Assert.Equal(9, Sheet.GetPower(AttackType.Melee, null));
		Assert.NotNull(PlayerLogic.Instance.transform.FindChild("Model").FindChild("R Hand").FindChild("Brass Cutlass Model"));
		Run("tap Amber Charm", "wait 1");
		Assert.True(Sheet.stunImmunity && !Sheet.crippleImmunity);
		Run("tap Cripple Ward", "wait 1");
		Assert.True(Sheet.crippleImmunity && !Sheet.stunImmunity);
		// Tapping the equipped ward again takes it off, which leaves neither immunity.
		Run("tap Cripple Ward", "wait 1");
		Assert.False(Sheet.stunImmunity || Sheet.crippleImmunity);
		Run("tap Character", "wait 1");
		Assert.Contains("  text Character Power: Power: Melee 9 Ranged 3 Magic 4 (y 10)", Screen());
	}

	[Fact]
	public void TheShopKeeperBuysSellsAndLetsTheEventEnd()
	{
		Dungeon();
		Run(toTheShop);
		// The game is saved first; stepping Left into the keeper then opens the shop.
		Run("key Escape", "wait 2", "tap Save", "wait 2", "press Left", "wait 2");
		List<string> screen = Screen();
		// The 5 gold comes from the chest on the way. Dismantle starts disabled and becomes
		// enabled once the cutlass is bought (checked below).
		Assert.Contains("  text Shop Gold: 5 gold (y 250)", screen);
		Assert.Contains("  UIButton Riveted Vest: Riveted Vest - 30 gold", screen);
		Assert.Contains("  UIButton Sell: Sell", screen);
		Assert.Contains("  UIButton Dismantle: Dismantle (disabled)", screen);
		Run("tap Brass Cutlass", "wait 1", "tap Accept", "wait 1");
		// 5 − 2 = 3, so the cutlass costs 2 gold.
		Assert.Equal(3, PlayerLogic.Instance.gold);
		Run("key Escape", "wait 2");
		screen = Screen();
		Assert.Contains("  UIButton Dismantle: Dismantle", screen);
		Assert.Contains("panel ShopItems", screen);
		Assert.DoesNotContain("panel Sidebar", screen);
		Run("tap Sell", "wait 1");
		// The sell price is half the buy price of 2, and 3 + 1 = 4 after the sale.
		Assert.Contains("  UIButton Brass Cutlass: Brass Cutlass - 1 gold", Screen());
		Run("tap Brass Cutlass", "wait 1", "tap Accept", "wait 1");
		Assert.Equal(4, PlayerLogic.Instance.gold);
		Assert.False(Sheet.HasItem(Load(ItemSlot.Melee, "Brass Cutlass")));
		Run("tap Leave", "wait 2");
		// Leave ends the shop event, so Meta.eventRunning is false again.
		Assert.Contains("End event: Shop Event", log);
		Assert.False(Meta.eventRunning);
		// At shop level 1 the stock changes: the musket appears and the vest is no longer offered.
		Meta.SetShopLevel(1);
		// A cutlass is given back so the Dismantle panel has something to list.
		Sheet.AddToInventory(Load(ItemSlot.Melee, "Brass Cutlass"));
		Run("press Left", "wait 2");
		screen = Screen();
		Assert.Contains("  UIButton Tin Musket: Tin Musket - 20 gold", screen);
		Assert.DoesNotContain("  UIButton Riveted Vest: Riveted Vest - 30 gold", screen);
		Run("tap Dismantle", "wait 1");
		Assert.Contains("panel Dismantle", Screen());
		Run("tap Leave", "wait 2");
		Assert.False(Meta.eventRunning);
	}

	[Fact]
	public void DismantledResourcesBuildTheBlueprintsItem()
	{
		Dungeon();
		Run(toTheShop);
		Run("press Left", "wait 2", "tap Brass Cutlass", "wait 1", "tap Accept", "wait 1");
		Run("tap Dismantle", "wait 1", "tap Brass Cutlass", "wait 1", "tap Leave", "wait 2");
		// GetResources returns brass, gears, amber in that order, so [2, 1, 0] is the cutlass's
		// "Brass: 2 Gears: 1 Amber: 0".
		Assert.Equal(new[] { 2, 1, 0 }, BlueprintLogic.instance.GetResources());
		// The pistol blueprint is already known without being added, and it costs exactly what the
		// cutlass gave, so building it leaves [0, 0, 0].
		Run("press Engineering", "wait 1", "tap Steam Pistol Blueprint", "wait 1");
		Assert.Contains("Show notice: New item: Steam Pistol", log);
		Assert.True(Sheet.HasItem(Load(ItemSlot.Ranged, "Steam Pistol")));
		Assert.Equal(new[] { 0, 0, 0 }, BlueprintLogic.instance.GetResources());
	}

	[Fact]
	public void SavingAndContinuingKeepItemsTheirStatesBlueprintsAndResources()
	{
		Host.Start(data, log.Add);
		// Enters through the main menu so Slot 1 holds a save for Continue to load.
		Run("wait 1", "tap New Game", "wait 1", "tap Slot 1", "wait 1", "type Rose Aria", "tap Play", "wait 2", "key Escape", "wait 4");
		Item cutlass = Load(ItemSlot.Melee, "Brass Cutlass");
		Sheet.AddToInventory(cutlass);
		// The cutlass is added twice, so its quantity is 2 and one copy is equipped.
		Sheet.AddToInventory(cutlass);
		// The broken flag given here is read back from itemStates after Continue.
		Sheet.AddToInventory(Load(ItemSlot.Ranged, "Tin Musket"), new ItemState(1, true));
		Sheet.Equip(cutlass);
		BlueprintLogic.instance.AddBlueprint("Tin Musket Blueprint");
		// Amber 1, brass 2 and gears 3 come back as [2, 3, 1] because of the brass, gears, amber
		// order.
		BlueprintLogic.instance.amber = 1;
		BlueprintLogic.instance.brass = 2;
		BlueprintLogic.instance.gears = 3;
		Run("key Escape", "wait 2", "tap Main Menu", "wait 3", "tap Continue", "wait 1", "tap Slot 1", "wait 6");
		Assert.Equal("dungeon-1", Application.loadedLevelName);
		Assert.Equal(2, Sheet.GetItemQuantity(cutlass));
		Assert.Equal(cutlass, Sheet.equipped[0]);
		int musket = Sheet.GetInventoryIndex(Load(ItemSlot.Ranged, "Tin Musket"));
		Assert.True(Sheet.itemStates[musket].broken);
		Assert.Equal(new[] { "Steam Pistol Blueprint", "Tin Musket Blueprint" }, BlueprintLogic.instance.blueprints.Select(b => b.name));
		Assert.Equal(new[] { 2, 3, 1 }, BlueprintLogic.instance.GetResources());
	}

	// A save whose blueprint list holds an empty entry loads the others, and a blueprint is added to them as to any
	[Fact]
	public void BlueprintsLoadPastAnEmptyEntry()
	{
		Dungeon();
		BlueprintLogic logic = BlueprintLogic.instance;
		// The leading ", " makes the first blueprint entry empty, ahead of the musket's name.
		logic.LoadFromString("@BlueprintLogic\nblueprints=, Tin Musket Blueprint\namber=0\nbrass=0\ngears=0\n/BlueprintLogic");
		logic.AddBlueprint("Steam Pistol Blueprint");
		// The added blueprint goes after the loaded one, and nothing takes the empty entry's
		// place.
		Assert.Equal(new[] { "Tin Musket Blueprint", "Steam Pistol Blueprint" }, logic.blueprints.Select(b => b.name));
	}

	[Fact]
	public void PricesAreTheCostToBuyAndHalfToSellAndGoldMustCoverThem()
	{
		Dungeon();
		// With 3 gold the cutlass (2) leaves 1, which is short of the brew's price of 2; with 2
		// gold the brew then leaves 0.
		PlayerLogic.Instance.gold = 3;
		Talk();
		Run("tap Brass Cutlass", "wait 1", "tap Accept", "wait 1");
		Assert.Equal(1, PlayerLogic.Instance.gold);
		Run("tap Cellar Brew", "wait 1", "tap Accept", "wait 1");
		Assert.Contains("  text Shop Gold: Not enough gold (y 250)", Screen());
		Assert.Equal(1, PlayerLogic.Instance.gold);
		Assert.False(Sheet.HasItem(Load(ItemSlot.Potion, "Cellar Brew")));
		PlayerLogic.Instance.gold = 2;
		Run("tap Cellar Brew", "wait 1", "tap Accept", "wait 1");
		Assert.Equal(0, PlayerLogic.Instance.gold);
		// The vest sells for 15, half its price of 30. The equipped cutlass is not offered for
		// sale. Selling one of the two brews gives 1 gold, half of 2, and leaves one brew.
		Sheet.AddToInventory(Load(ItemSlot.Armor, "Riveted Vest"));
		Sheet.AddToInventory(Load(ItemSlot.Potion, "Cellar Brew"));
		Sheet.Equip(Load(ItemSlot.Melee, "Brass Cutlass"));
		Run("tap Sell", "wait 1");
		List<string> screen = Screen();
		Assert.Contains("  UIButton Riveted Vest: Riveted Vest - 15 gold", screen);
		Assert.DoesNotContain(screen, line => line.Contains("Brass Cutlass"));
		Run("tap Cellar Brew", "wait 1", "tap Accept", "wait 1");
		Assert.Equal(1, PlayerLogic.Instance.gold);
		Assert.Equal(1, Sheet.GetItemQuantity(Load(ItemSlot.Potion, "Cellar Brew")));
		Run("tap Leave", "wait 2");
	}

	[Fact]
	public void EquippedItemsAddTheirBonusesAndASwapTakesTheOldOnesOff()
	{
		Dungeon();
		foreach (string path in new[] { "Armor/Riveted Vest", "Accessory/Amber Charm", "Ranged/Tin Musket", "Ranged/Steam Pistol", "Potion/Cellar Brew" })
			Sheet.AddToInventory((Item)Resources.Load("Items/" + path, typeof(Item)));
		// The ring has no ItemEffect; putting it in place of the charm removes the charm's stun
		// immunity and its magic resistance of 5.
		Item ring = new GameObject("Plain Ring").AddComponent<Item>();
		ring.itemType = ItemSlot.Accessory;
		Sheet.AddToInventory(ring);
		Run("press Inventory", "wait 1", "tap Riveted Vest", "tap Amber Charm", "tap Tin Musket", "wait 1");
		Assert.Equal(10, Sheet.GetArmorValue(AttackType.Melee));
		Assert.Equal(1, Sheet.GetToughness(AttackType.Melee));
		Assert.Equal(1, Sheet.GetDeflection());
		Assert.Equal(5, Sheet.GetMagicResistance());
		Assert.Equal(3, Sheet.GetCombatValue(AttackType.Ranged, true, null));
		// Equipping armour also sets the player's renderer texture to the vest's armorTexture.
		Assert.Equal(Load(ItemSlot.Armor, "Riveted Vest").armorTexture, ((Renderer)PlayerLogic.Instance.GetComponentInChildren(typeof(Renderer))).material.mainTexture);
		Run("tap Plain Ring", "tap Steam Pistol", "wait 1");
		Assert.False(Sheet.stunImmunity);
		Assert.Equal(0, Sheet.GetMagicResistance());
		Assert.Equal(4, Sheet.GetCombatValue(AttackType.Ranged, true, null));
		Assert.Equal(8, Sheet.GetPower(AttackType.Ranged, null));
		Transform hand = PlayerLogic.Instance.transform.FindChild("Model").FindChild("L Hand");
		// The pistol replaces the musket, so L Hand holds only the pistol's model.
		Assert.Equal(new[] { "Steam Pistol Model" }, hand.Cast<Transform>().Select(t => t.name));
		Run("tap Cellar Brew", "wait 1");
		// The first drink is refused, and the log records False.
		Assert.Contains("Drink Cellar Brew: False", log);
		Sheet.hitpoints = 100;
		Run("tap Cellar Brew", "wait 1");
		Assert.Equal(80, Sheet.GetHP());
		Assert.Equal(1, Sheet.GetPotionCount(PotionType.Healing));
		Assert.False(Sheet.HasItem(Load(ItemSlot.Potion, "Cellar Brew")));
	}

	[Fact]
	public void DismantlingAddsTheItemsResourcesAndBuildingTakesTheBlueprints()
	{
		Dungeon();
		Item cutlass = Load(ItemSlot.Melee, "Brass Cutlass");
		Sheet.AddToInventory(cutlass);
		Sheet.AddToInventory(cutlass);
		Sheet.AddToInventory(Load(ItemSlot.Armor, "Riveted Vest"));
		// One of the two cutlasses is equipped; only the spare is listed for dismantling, and the
		// vest is not listed at all.
		Sheet.Equip(cutlass);
		// Starting with 4 amber shows that dismantling adds to the resources: [2, 1, 4].
		BlueprintLogic.instance.amber = 4;
		Talk();
		Run("tap Dismantle", "wait 1");
		List<string> screen = Screen();
		Assert.Contains("  UIButton Brass Cutlass: Brass Cutlass - Amber: 0 Brass: 2 Gears: 1", screen);
		Assert.DoesNotContain(screen, line => line.Contains("Riveted Vest"));
		Run("tap Brass Cutlass", "wait 1");
		Assert.Equal(new[] { 2, 1, 4 }, BlueprintLogic.instance.GetResources());
		// Only the equipped cutlass is left, so the Dismantle list no longer shows it.
		Assert.Equal(1, Sheet.GetItemQuantity(cutlass));
		Assert.DoesNotContain(Screen(), line => line.Contains("UIButton Brass Cutlass"));
		Run("tap Leave", "wait 2");
		// With no gears the blueprint is drawn disabled.
		BlueprintLogic.instance.gears = 0;
		Run("press Engineering", "wait 1");
		Assert.Contains("  UIButton Steam Pistol Blueprint: Steam Pistol Blueprint - Amber: 0 Brass: 2 Gears: 1 (disabled)", Screen());
		BlueprintLogic.instance.gears = 1;
		// Switching to Quests and back makes the Engineering window draw again with the restored
		// gear before the tap.
		Run("tap Quests", "wait 1", "tap Engineering", "wait 1", "tap Steam Pistol Blueprint", "wait 1");
		// The build uses the brass and gears and leaves the 4 amber untouched.
		Assert.Equal(new[] { 0, 0, 4 }, BlueprintLogic.instance.GetResources());
		Assert.Contains("  text Engineering Resources: Amber: 4 Brass: 0 Gears: 0 (y 250)", Screen());
	}
}
