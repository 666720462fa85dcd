// The items part of the levels: the item prefabs, the character windows and the shop keeper of dungeon-1.
using System.Collections.Generic;
using UnityEngine;

public static partial class Levels
{
	// K: the shop keeper, a friendly entity with a Shop (stock by Meta.GetShopLevel) whose talk event opens the shop.
	static void PlaceShop(char c, GameObject map, GameObject events, Tile tile, int x, int z)
	{
		// Every map character except K leaves the tile as it is.
		if (c != 'K')
			return;
		GameObject keeper = new GameObject("Shop Keeper");
		keeper.transform.position = new Vector3(x, 0, z);
		Animate(keeper, "idle", "idle-neutral", "run");
		Child(keeper, "Model").AddComponent<SkinnedMeshRenderer>();
		MapEntity entity = keeper.AddComponent<MapEntity>();
		entity.type = EntityType.Friendly;
		entity.sounds = new AudioClip[0];
		entity.entityClass = "";
		FriendlyNPC npc = keeper.AddComponent<FriendlyNPC>();
		// Talking to the keeper runs an event whose only action is OpenShop.
		npc.myEvent = Event(events, "Shop Event", Action<OpenShop>(events, "Open Shop"));
		npc.questConditions = new MapCondition[0];
		// Both stock lists include the Cellar Brew. ShopItem resolves each entry by its Items
		// path, so ShopPrefabs must have registered the item first; otherwise Resources.Load
		// returns null and the entry is null.
		keeper.AddComponent<Shop>().stock = new ShopList[]
		{
			new ShopList { items = new Item[] { ShopItem("Melee/Brass Cutlass"), ShopItem("Potion/Cellar Brew"), ShopItem("Armor/Riveted Vest") } },
			new ShopList { items = new Item[] { ShopItem("Ranged/Tin Musket"), ShopItem("Accessory/Amber Charm"), ShopItem("Potion/Cellar Brew") } },
		};
	}

	static Item ShopItem(string path)
	{
		return (Item)Resources.Load("Items/" + path, typeof(Item));
	}

	// Item prefabs at "Items/<ItemSlot>/<name>" (the path that the save and Item.LoadItem use), and blueprints at "Blueprints/<name>":
	// the player knows the Steam Pistol's from the start.
	static void ShopPrefabs()
	{
		// This three-argument NewItem<T> also sets the cost, unlike the two-argument NewItem used
		// for the combat and boss items.
		Item cutlass = NewItem<Item>("Brass Cutlass", ItemSlot.Melee, 2);
		cutlass.minimumDamage = 2;
		cutlass.maximumDamage = 6;
		cutlass.meleeAttack = 1;
		cutlass.meleePower = 5;
		cutlass.canBeDismantled = true;
		cutlass.brass = 2;
		cutlass.gears = 1;
		cutlass.model = Prefab("Brass Cutlass Model");
		NewItem<Potion>("Cellar Brew", ItemSlot.Potion, 2).disposable = true;
		Item vest = NewItem<Item>("Riveted Vest", ItemSlot.Armor, 30);
		vest.armor = 10;
		vest.toughness = 1;
		vest.armorTexture = new Texture2D(16, 16);
		Item musket = NewItem<Item>("Tin Musket", ItemSlot.Ranged, 20);
		musket.minimumDamage = 3;
		musket.maximumDamage = 8;
		musket.rangedAttack = 1;
		musket.model = Prefab("Tin Musket Model");
		Item charm = NewItem<Item>("Amber Charm", ItemSlot.Accessory, 25);
		charm.magicResistance = 5;
		charm.deflection = 1;
		// The charm's effect component sits on the charm's own object and grants stun immunity.
		charm.myEffect = charm.gameObject.AddComponent<ItemEffect>();
		charm.myEffect.stunImmunity = true;
		charm.myEffect.descriptionId = "";
		Item pistol = NewItem<Item>("Steam Pistol", ItemSlot.Ranged, 40);
		pistol.minimumDamage = 4;
		pistol.maximumDamage = 10;
		pistol.rangedAttack = 2;
		pistol.rangedPower = 5;
		pistol.model = Prefab("Steam Pistol Model");

		((GameObject)Resources.Load("NewPlayer")).GetComponent<BlueprintLogic>().blueprints = new Blueprint[] { NewBlueprint(pistol, 0, 2, 1) };
		// The musket's blueprint is only registered. Because item.name is the object's name, its
		// path is Blueprints/Tin Musket Blueprint.
		NewBlueprint(musket, 1, 1, 2);
	}

	static Blueprint NewBlueprint(Item item, int amber, int brass, int gears)
	{
		Blueprint blueprint = new GameObject(item.name + " Blueprint").AddComponent<Blueprint>();
		blueprint.item = item;
		blueprint.amber = amber;
		blueprint.brass = brass;
		blueprint.gears = gears;
		blueprint.serialNumber = "";
		Engine.RegisterResource("Blueprints/" + blueprint.name, blueprint.gameObject);
		return blueprint;
	}

	/// <summary>
	/// T chooses the component type, such as Potion for the Cellar Brew, while plain items use
	/// Item.
	/// </summary>
	static T NewItem<T>(string name, ItemSlot slot, int cost) where T : Item
	{
		T item = new GameObject(name).AddComponent<T>();
		item.itemType = slot;
		item.cost = cost;
		// The item is registered at Items/<slot>/<name>, for example Items/Melee/Brass Cutlass,
		// which is the path ShopItem loads.
		Engine.RegisterResource("Items/" + slot + "/" + name, item.gameObject);
		return item;
	}

	// The character windows, each on an object of its name among IngameUI's alternate receivers.
	static void AddWindows(GameObject ui, List<MonoBehaviour> windows)
	{
		// The windows are added in a fixed order: Character, Inventory, Quests, Engineering,
		// Dismantle.
		windows.Add(Child(ui, "Character").AddComponent<CharacterUI>());
		windows.Add(Child(ui, "Inventory").AddComponent<InventoryUI>());
		windows.Add(Child(ui, "Quests").AddComponent<QuestsUI>());
		windows.Add(Child(ui, "Engineering").AddComponent<EngineeringUI>());
		windows.Add(Child(ui, "Dismantle").AddComponent<DismantleUI>());
	}
}
