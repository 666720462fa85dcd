// The generated levels dungeon-2 to dungeon-5, one for each generator, with the tile prefabs of their Tileonary,
// doors, chests and their loot, lights and spawn points, and the sets of the SetDungeon.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Levels
{
	static readonly string[] tileNames =
	{
		"floortile", "wallstraight", "wallcorner", "walltcross", "wallxcross", "outsidewallstraight", "outsidewallcorner",
		"outsidewallcornerB", "outsidewalltcross", "outsidewallxcross", "outsidewalltransitionleft",
		"outsidewalltransitionright", "gaspipe", "gassealed", "door", "exit", "floorup", "floordown", "wallstraightA",
		"outsidewallstraightA"
	};

	static Tileonary tileonary;
	// The generators' seed, as a level designer sets it; 0 takes the clock.
	public static int seed;

	static void RegisterDungeons()
	{
		Engine.RegisterScene("dungeon-2", () => Generated<BSPDungeon>("dungeon-2", "The Old Vaults", "dungeon-1", "dungeon-3"));
		Engine.RegisterScene("dungeon-3", () =>
		{
			GridDungeon grid = Generated<GridDungeon>("dungeon-3", "The Cisterns", "dungeon-2", "dungeon-4");
			grid.maxRoomWidth = grid.maxRoomHeight = grid.cellSize - 1; // a room and its walls keep inside its cell, void between
		});
		Engine.RegisterScene("dungeon-4", () => Generated<PathDungeon>("dungeon-4", "The Pipeworks", "dungeon-3", "dungeon-5"));
		Engine.RegisterScene("dungeon-5", () => Generated<SetDungeon>("dungeon-5", "The Deep Halls", "dungeon-4", "dungeon-6")
			.mySet = (DungeonSet)Resources.Load("Sets", typeof(DungeonSet)));

	}

	// The tile prefabs "rl_inside_<name>": floors, doors and exits are walkable, walls and pipes block and hide.
	static void TilePrefabs()
	{
		GameObject holder = Prefab("Tileonary");
		tileonary = holder.AddComponent<Tileonary>();
		List<GameObject> tiles = new List<GameObject>();
		foreach (string name in tileNames)
		{
			GameObject tile = Prefab("rl_inside_" + name);
			tile.transform.rotation = Quaternion.Euler(270, 0, 0);
			tile.AddComponent<MeshRenderer>();
			bool open = name.StartsWith("floor") || name == "door" || name == "exit";
			Tile script = tile.AddComponent<Tile>();
			script.walkable = open;
			script.seeThrough = script.shootThrough = open;
			script.flag = "";
			tiles.Add(tile);
		}
		tileonary.tiles = tiles.ToArray();
		Door(Prefab("Dungeon Door"));
		GameObject chest = new GameObject("Dungeon Chest");
		Chest(chest);
		Engine.RegisterResource("Prefabs/Dungeon Chest", chest);
		GameObject spawn = Prefab("Spawn Point");
		spawn.tag = "Respawn";
		spawn.AddComponent<SpawnPoint>().fromLevel = "";
		Prefab("Dungeon Light").AddComponent<Light>();
		DungeonSets();
	}

	static T Generated<T>(string scene, string levelName, string previous, string next) where T : RandomDungeon
	{
		GameObject map = Level(levelName);
		GameObject events = new GameObject("Events");
		T dungeon = map.AddComponent<T>();
		dungeon.tileonary = tileonary;
		dungeon.randomSeed = seed;
		dungeon.bestiary = new GameObject("Bestiary").AddComponent<Bestiary>();
		dungeon.bestiary.monsters = BestiaryMonsters();
		dungeon.minEnemies = 2;
		dungeon.maxEnemies = 4;
		dungeon.maxEnemiesPerRoom = 1;
		dungeon.monsterProbability = 0.5f;
		dungeon.treasureProbability = 0.5f;
		dungeon.doorProbability = 0.5f;
		dungeon.wallVariationProbabilities = new float[] { 0.1f };
		dungeon.variationQuotas = new int[0];
		dungeon.door = (GameObject)Resources.Load("Prefabs/Dungeon Door");
		dungeon.treasureChest = (GameObject)Resources.Load("Prefabs/Dungeon Chest");
		dungeon.spawnPoint = (GameObject)Resources.Load("Prefabs/Spawn Point");
		dungeon.lights = new GameObject[] { (GameObject)Resources.Load("Prefabs/Dungeon Light") };
		dungeon.lootList = events.AddComponent<LootList>();
		dungeon.lootList.lootList = new Loot[] { Loot(events, "Gold Loot", 10), Loot(events, "Small Gold Loot", 3) };
		dungeon.previousLevel = previous;
		dungeon.nextLevel = next;
		ExitLevel back = Action<ExitLevel>(events, "Exit Back");
		back.nextLevel = "$param";
		dungeon.randomLevelStart = Event(events, "Level Start", back);
		ExitLevel onward = Action<ExitLevel>(events, "Exit Onward");
		onward.nextLevel = "$param";
		dungeon.randomLevelEnd = Event(events, "Level End", onward);
		return dungeon;
	}

	// The sets of the SetDungeon, 6 by 6 tiles each: a room walled round with an opening in the middle of each side
	// that has an exit (right +x, left -x, up +z, down -z). Every combination of exits is a set; the start and end
	// sets have one exit, a spawn point and an exit tile; the others hold a place for an enemy, and one a chest.
	static void DungeonSets()
	{
		List<GameObject> sets = new List<GameObject>();
		for (int exits = 1; exits < 16; exits++)
			sets.Add(DungeonSet("Set " + exits, exits, false, false));
		for (int exit = 1; exit < 16; exit *= 2)
		{
			sets.Add(DungeonSet("Start " + exit, exit, true, false));
			sets.Add(DungeonSet("End " + exit, exit, false, true));
		}
		GameObject holder = new GameObject("Sets");
		holder.AddComponent<DungeonSet>().setPrefabs = sets.ToArray();
		Engine.RegisterResource("Sets", holder);
	}

	// exits: 1 right, 2 left, 4 up, 8 down.
	static GameObject DungeonSet(string name, int exits, bool start, bool end)
	{
		GameObject set = new GameObject(name);
		SetDescriptor descriptor = set.AddComponent<SetDescriptor>();
		descriptor.start = start;
		descriptor.end = end;
		descriptor.right = (exits & 1) != 0 ? 0 : -1;
		descriptor.left = (exits & 2) != 0 ? 0 : -1;
		descriptor.up = (exits & 4) != 0 ? 0 : -1;
		descriptor.down = (exits & 8) != 0 ? 0 : -1;
		for (int x = 0; x < 6; x++)
		{
			for (int z = 0; z < 6; z++)
			{
				bool inside = x > 0 && x < 5 && z > 0 && z < 5;
				bool opening = (x == 5 && z == 2 && descriptor.right == 0) || (x == 0 && z == 2 && descriptor.left == 0)
					|| (z == 5 && x == 2 && descriptor.up == 0) || (z == 0 && x == 2 && descriptor.down == 0);
				Tile(set, inside || opening ? "rl_inside_floortile" : "rl_inside_wallstraight", x, z, inside || opening);
			}
		}
		if (start || end)
		{
			Tile exitTile = Array.Find(set.GetComponentsInChildren<Tile>(), t => t.transform.localPosition == new Vector3(3, 0, 3));
			ExitLevel exit = Action<ExitLevel>(Child(set, "Exit Event", 3, 3), "Exit");
			exit.nextLevel = "$param";
			exitTile.mapEvent = exit.transform.parent.gameObject.AddComponent<MapEvent>();
			exitTile.mapEvent.actions = new MapAction[] { exit };
			exitTile.mapEvent.conditions = new MapCondition[0];
			exitTile.mapEvent.param = "";
		}
		if (start || end)
		{
			SpawnPoint spawn = Child(set, "Spawn", 1, 1).AddComponent<SpawnPoint>();
			spawn.gameObject.tag = "Respawn";
			spawn.defaultSpawn = start;
			spawn.fromLevel = "";
		}
		else
			Child(set, "Enemy", 2, 3);
		if (exits == 15)
			Chest(Child(set, "Chest A", 3, 1));
		Engine.RegisterResource("Sets/" + name, set);
		return set;
	}
}
