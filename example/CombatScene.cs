// The combat part of the levels: the monster prefabs, the bestiary of the generated levels and the monsters and trap of dungeon-1.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Levels
{
	static void PlaceCombat(char c, GameObject map, GameObject events, Tile tile, int x, int z)
	{
		if (c == 'm' || c == 'r')
		{
			GameObject monster = Monster(c == 'm' ? "Ghoul" : "Archer");
			monster.transform.position = new Vector3(x, 0, z);
			if (c == 'm')
			{
				// The ghoul's death is remembered in the story's variables.
				SetVariable slain = Action<SetVariable>(events, "Ghoul Slain");
				slain.variable = "GhoulSlain";
				slain.value = "Yes";
				EnemyAI ai = monster.GetComponent<EnemyAI>();
				ai.deathEvent = Event(events, "Ghoul Death Event", slain);
				ai.executeDeathEventImmediately = true;
				// Hit, the ghoul calls out: its notice event.
				SetVariable roused = Action<SetVariable>(events, "Ghoul Roused");
				roused.variable = "GhoulRoused";
				roused.value = "Yes";
				ai.noticeEvent = Event(events, "Ghoul Notice Event", roused);
			}
		}
		else if (c == '^')
		{
			Trap trap = Child(tile.gameObject, "Spikes").AddComponent<Trap>();
			trap.trapId = "Spikes";
			trap.disabled = true;
		}
	}

	// The monsters: a ghoul that fights in melee, an archer that shoots; each drops its loot.
	static GameObject Monster(string name)
	{
		bool archer = name == "Archer";
		GameObject go = new GameObject(name);
		Animate(go, "idle", "idle-neutral", "run", "death", "hit", "melee1", "melee2", "ranged1", "ranged2");
		go.AddComponent<AudioSource>();
		go.AddComponent<Collider>();
		CharacterSheet sheet = Fighter(go, EntityType.Hostile, name, archer ? "Skeleton Archer" : "Ghoul", "hit", "miss", "block", "death", "shoot", "melee", "magic", "enemy");
		sheet.hitpoints = archer ? 8 : 12;
		sheet.melee = archer ? 1 : 2;
		sheet.ranged = archer ? 2 : 0;
		sheet.meleePower = archer ? 2 : 4;
		sheet.rangedPower = 2;
		sheet.baseToughness = 1;
		if (archer)
			sheet.equipped[1] = Item.LoadItem(ItemSlot.Ranged, "Short Bow");
		EnemyAI ai = go.AddComponent<EnemyAI>();
		ai.startingMode = EnemyAI.AIMode.Wait;
		ai.lookAt = EnemyAI.Direction.Left;
		ai.waypoints = new Transform[0];
		ai.healthBarBase = new Texture2D(16, 16);
		ai.agroString = "";
		ai.xpReward = 25;
		ai.myLoot = Loot(go, name + " Loot", archer ? 3 : 5, Item.LoadItem(ItemSlot.Potion, "Healing Potion"));
		return go;
	}

	static Item NewItem(string name, ItemSlot slot)
	{
		Item item = (slot == ItemSlot.Potion ? new GameObject(name).AddComponent<Potion>() : new GameObject(name).AddComponent<Item>());
		item.itemType = slot;
		Engine.RegisterResource("Items/" + slot + "/" + name, item.gameObject);
		return item;
	}

	// The hit effects that BattleHandler spawns on the one hit (Settings.gore).
	static GameObject[] AttackEffects()
	{
		return new GameObject[] { (GameObject)Resources.Load("Prefabs/EffectHitNormal"), (GameObject)Resources.Load("Prefabs/EffectHitPiercing") };
	}

	static void CombatPrefabs()
	{
		Prefab("EffectHitNormal");
		Prefab("EffectHitPiercing");
		Item sword = NewItem("Sword", ItemSlot.Melee);
		sword.minimumDamage = 2;
		sword.maximumDamage = 4;
		sword.cost = 4;
		Item crossbow = NewItem("Crossbow", ItemSlot.Ranged);
		crossbow.minimumDamage = 1;
		crossbow.maximumDamage = 3;
		crossbow.cost = 6;
		Item bow = NewItem("Short Bow", ItemSlot.Ranged);
		bow.minimumDamage = 1;
		bow.maximumDamage = 2;
		Potion healing = (Potion)NewItem("Healing Potion", ItemSlot.Potion);
		healing.type = PotionType.Healing;
		healing.cost = 2;
		Potion mana = (Potion)NewItem("Mana Potion", ItemSlot.Potion);
		mana.type = PotionType.Mana;
		mana.amount = 3;
		mana.cost = 2;

		// The player starts with the sword and the crossbow in hand and a potion of each kind.
		CharacterSheet player = ((GameObject)Resources.Load("NewPlayer")).GetComponent<CharacterSheet>();
		player.inventory = new Item[] { sword, crossbow, healing, mana };
		player.equipped = new Item[] { sword, crossbow, null, null };
		player.melee = 3;
		player.ranged = 2;
		player.meleePower = 4;
		player.rangedPower = 3;

		foreach (string name in new[] { "Ghoul", "Archer" })
			Engine.RegisterResource("Monsters/" + name, Monster(name));
	}

	// The monster prefabs that the generated levels' bestiary draws from.
	public static MapEntity[] BestiaryMonsters()
	{
		return new MapEntity[] { Resources.Load("Monsters/Ghoul", typeof(MapEntity)) as MapEntity, Resources.Load("Monsters/Archer", typeof(MapEntity)) as MapEntity };
	}

	static readonly string[] faces = { "Shield", "Hit", "Miss", "Paradox", "Critical" };

	// What the combat HUD draws beside the named sprites: the health bars (the player's, one above each monster),
	// the potion counts and the dice on the table.
	public static void CombatScreen(Action<string> print)
	{
		if (GUISpriteUI.instance == null)
			return;
		var bars = GUISpriteUI.instance.sprites.Where(s => !s.hidden && (s.name == "healthbar" || s.myGameObject != null && s.myGameObject.GetComponent<BarLogic>() != null))
			.Select(s => s.myGameObject == null ? PlayerLogic.Instance.sheet : s.myGameObject.GetComponent<CharacterSheet>()).Where(s => s != null).Distinct();
		foreach (CharacterSheet sheet in bars)
			print("  bar " + sheet.displayName + ": " + sheet.GetHP() + "/" + sheet.hitpoints + (sheet.tag == "Player" ? ", mana " + sheet.mana : ""));
		foreach (GUISprite count in GUISpriteUI.instance.sprites.Where(s => !s.hidden && s.name.EndsWith("count")))
			print("  " + count.name + ": " + Enumerable.Range(0, 10).FirstOrDefault(n => GUILogic.instance.GetLevelNumber(n).Equals(count.uvFrame)));
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
		foreach (DiceHolder holder in Engine.AllObjects().Select(o => o.GetComponent<DiceHolder>()).Where(d => d != null))
		{
			GameObject[] dice = (GameObject[])typeof(DiceHolder).GetField("dice", flags).GetValue(holder);
			int[] results = (int[])typeof(DiceHolder).GetField("results", flags).GetValue(holder);
			if (dice != null && dice.Any(d => d != null && d.active))
				print("  dice " + holder.name + ": " + string.Join(", ", results.Select(r => faces[r])));
		}
	}
}
