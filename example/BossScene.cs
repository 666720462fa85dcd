// The boss level "dungeon-6": Hermann, the storm warden, in his hall, and the demo's end "demo-over".
using System.Linq;
using UnityEngine;

public static partial class Levels
{
	// # wall, . floor, S spawn point, X the hall's entry (Hermann speaks, the boss music starts), H Hermann,
	// T the storm engine's lever (the storms stop: phase 1), A the star altar (the player becomes a piercer once Hermann weakens).
	static readonly string[] dungeon6 =
	{
		"###########",
		"#...H.....#",
		"#.........#",
		"#T........#",
		"#...A.....#",
		"#.........#",
		"#####X#####",
		"#####.#####",
		"#####S#####",
		"###########",
	};

	/// <summary>
	/// Registers the two scene builders by name and passes BossPrefabs to Engine.Build; the items
	/// and prefabs BossPrefabs registers are the ones Dungeon6 and Hermann later load by path.
	/// </summary>
	static void RegisterBoss()
	{
		Engine.RegisterScene("dungeon-6", Dungeon6);
		Engine.RegisterScene("demo-over", DemoOver);
		Engine.Build(BossPrefabs);
	}

	static void Dungeon6()
	{
		GameObject map = Level("The Storm Hall");
		GameObject events = new GameObject("Events");
		AudioClip thunder = new AudioClip { name = "thunder", length = 1f };
		// GameObject.Find returns null when no object named Logic exists, so an object with a
		// BattleHandler has to be in the scene before this line runs.
		GameObject.Find("Logic").GetComponent<BattleHandler>().bossBattleMusic = new AudioClip { name = "boss-battle", length = 60f };
		for (int row = 0; row < dungeon6.Length; row++)
		{
			for (int col = 0; col < dungeon6[row].Length; col++)
			{
				char c = dungeon6[row][col];
				// Rows run along x and columns along z, both reversed. In the 10-row, 11-column
				// grid, the S at row 8, column 5 lands at x 1, z 5, and the H at row 1, column 4
				// lands at x 8, z 6.
				int x = dungeon6.Length - 1 - row, z = dungeon6[row].Length - 1 - col;
				Tile tile = Tile(map, c == '#' ? "rl_inside_wallstraight" : "rl_inside_floortile", x, z, c != '#');
				if (c == 'S')
				{
					SpawnPoint spawn = Child(map, "Spawn", x, z).AddComponent<SpawnPoint>();
					spawn.gameObject.tag = "Respawn";
					spawn.defaultSpawn = true;
					spawn.fromLevel = "";
				}
				else if (c == 'X')
				{
					ChangeMusic music = Action<ChangeMusic>(events, "Boss Music");
					// Entering the hall clears HermannWeak to an empty string, so the altar's Yes
					// check fails until Hermann's lastPhaseEvent sets it. The music change is
					// listed after the greeting and both variables.
					tile.mapEvent = Event(events, "Hall Entry", Say(events, "Hermann Greets", "Hermann : So the cellar rat found my hall.",
						"Hermann : The storm answers to me. Come closer and burn."), SetVariable(events, "Boss Battle On", "BossBattle", "Yes"),
						SetVariable(events, "Star Still Held", "HermannWeak", ""), music);
					tile.mapEvent.disposable = true;
					tile.mapEvent.showBorder = true;
				}
				else if (c == 'H')
					Hermann(events, x, z, thunder);
				else if (c == 'T')
				{
					// The lever's trigger shows the STORM_ENGINE message and then sets the object
					// named Hermann to boss phase 1.
					SetBossPhase calm = Action<SetBossPhase>(events, "Storm Stops");
					calm.targetName = "Hermann";
					calm.value = 1;
					Child(map, "Storm Engine", x, z).AddComponent<Trigger>().myEvent = Event(events, "Storm Engine Event",
						Short(events, "Engine Message", "You", "STORM_ENGINE"), calm);
				}
				else if (c == 'A')
				{
					SetPowerFieldPiercer piercer = Action<SetPowerFieldPiercer>(events, "Star Light");
					piercer.piercerValue = true;
					// One inverted IsPowerFieldPiercer condition object is shared by the altar
					// event and its alternative, so both fail their conditions once the player is
					// a piercer.
					IsPowerFieldPiercer notYet = Condition<IsPowerFieldPiercer>(events, "Not A Piercer Yet", false);
					notYet.invert = true;
					tile.mapEvent = Event(events, "Star Altar", Short(events, "Star Message", "You", "STAR_ALTAR"), piercer);
					// The altar grants piercing only while the player is not a piercer and
					// HermannWeak equals Yes. The alternative is guarded by the non-piercer check
					// alone; it strikes with lightning and the thunder clip, then shows
					// STAR_SEALED.
					tile.mapEvent.conditions = new MapCondition[] { notYet, Variable(events, "Hermann Weakened", "HermannWeak", "Yes", false) };
					DefenseStrike strike = Action<DefenseStrike>(events, "Altar Strikes");
					strike.bossName = "Hermann";
					strike.thunderSound = thunder;
					strike.lightningPrefab = (GameObject)Resources.Load("Prefabs/Lightning");
					tile.mapEvent.alternativeEvent = Event(events, "Sealed Altar", strike, Short(events, "Sealed Message", "You", "STAR_SEALED"));
					tile.mapEvent.alternativeEvent.conditions = new MapCondition[] { notYet };
				}
			}
		}
	}

	// Hermann: a boss (plaque, immunities for each of his three phases) in a power field that calls his own lightning
	// down on him; the storms of phase 0 fall around the player; in phase 2 he takes up his hammer.
	static void Hermann(GameObject events, int x, int z, AudioClip thunder)
	{
		GameObject go = new GameObject("Hermann");
		go.transform.position = new Vector3(x, 0, z);
		Animate(go, "idle", "idle-neutral", "run", "death", "hit", "melee1", "melee2", "ranged1", "ranged2");
		go.AddComponent<AudioSource>();
		go.AddComponent<Collider>();
		CharacterSheet sheet = Fighter(go, EntityType.Hostile, "", "Hermann", "hit", "miss", "block", "death", "melee", "enemy");
		sheet.hitpoints = 16;
		sheet.melee = 2;
		sheet.ranged = 1;
		sheet.meleePower = 3;
		sheet.baseToughness = 1;
		// Item.LoadItem finds the Warden Blade only after BossPrefabs has registered it under
		// Items/Melee.
		sheet.equipped[0] = Item.LoadItem(ItemSlot.Melee, "Warden Blade");
		sheet.powerField = true;
		BoltStrike bolt = Action<BoltStrike>(events, "Bolt Strike");
		bolt.bossName = "Hermann";
		sheet.specialEvent = Event(events, "Power Field", bolt);

		BossAI boss = go.AddComponent<BossAI>();
		boss.startingMode = EnemyAI.AIMode.Wait;
		boss.lookAt = EnemyAI.Direction.Down;
		boss.waypoints = new Transform[0];
		boss.healthBarBase = new Texture2D(16, 16);
		boss.agroString = "";
		boss.xpReward = 0;
		boss.enemyRange = 3;
		boss.boss = true;
		// Picks the boss plaque from the HUD atlas: 256 by 64 pixels, starting at x 0, y 400.
		boss.bossPlaqueUV = new Rect(0, 400, 256, 64);
		// The immunities shrink from entry to entry: stun, cripple and silence in the first, stun
		// and cripple in the second, and stun alone in the last.
		boss.immunities = new ImmunityList[]
		{
			new ImmunityList { stun = true, cripple = true, silence = true, immunities = new Talent[0] },
			new ImmunityList { stun = true, cripple = true, immunities = new Talent[0] },
			new ImmunityList { stun = true, immunities = new Talent[0] },
		};
		boss.thunderstormPlacePrefab = (GameObject)Resources.Load("Prefabs/Storm");
		boss.thunderstormEffect = (GameObject)Resources.Load("Prefabs/Lightning");
		boss.thunderSound = thunder;
		// Thunderstorm derives from Talent, so GetComponent<Talent> finds the Thunderstorm
		// component that BossPrefabs added to the Thunder prefab.
		boss.thunderTalent = ((GameObject)Resources.Load("Prefabs/Thunder")).GetComponent<Talent>();
		boss.alternativeWeapon = Item.LoadItem(ItemSlot.Melee, "Storm Hammer");
		// Setting HermannWeak to Yes here is what lets the star altar's main event pass its
		// conditions in Dungeon6.
		boss.lastPhaseEvent = Event(events, "Hermann Weakens", Say(events, "Hermann Falters", "Hermann : My field... the star slips from my grasp!"),
			SetVariable(events, "Star Freed", "HermannWeak", "Yes"));

		ExitLevel exit = Action<ExitLevel>(events, "To The World Map");
		exit.nextLevel = "WorldMap";
		exit.dontCheckType = true;
		// Besides the last words, the death event sets BossBattle to No, undoing the hall entry's
		// Yes, before the exit to WorldMap.
		boss.deathEvent = Event(events, "Hermann Dies", Say(events, "Hermann's Last Words", "Hermann : The storm... is yours..."),
			SetVariable(events, "Boss Battle Off", "BossBattle", "No"), exit);
		boss.executeDeathEventImmediately = true;
	}

	static void BossPrefabs()
	{
		NewItem("Warden Blade", ItemSlot.Melee).maximumDamage = 3;
		Item hammer = NewItem("Storm Hammer", ItemSlot.Melee);
		hammer.minimumDamage = 4;
		hammer.maximumDamage = 6;
		Prefab("Storm").AddComponent<MeshRenderer>();
		Prefab("Lightning").AddComponent<Light>();
		Prefab("Thunder").AddComponent<Thunderstorm>();
	}

	// The end of the demo: a cutscene whose buttons go back to the main menu or open the game's page.
	static void DemoOver()
	{
		Intro();
		// GameObject.Find needs Intro to have created an object named Cutscene that carries a
		// StoryLogic. Its script and next scene are set here.
		StoryLogic story = GameObject.Find("Cutscene").GetComponent<StoryLogic>();
		story.script = (TextAsset)Resources.Load("Cutscenes/demo-over");
		story.nextScene = "mainmenu";
	}

	// What the map shows of the storms: * a storm gathering over a tile, ! lightning striking.
	public static char Storm(Vector2 pos)
	{
		if (Application.loadedLevelName != "dungeon-6")
			return ' ';
		// Copies made by Instantiate carry Unity's (Clone) suffix. The first active storm or
		// lightning whose world position maps to pos is taken, so when both share a tile, the
		// order of Engine.AllObjects decides the symbol.
		GameObject storm = Engine.AllObjects().FirstOrDefault(o => o.active && (o.name == "Storm(Clone)" || o.name == "Lightning(Clone)")
			&& TilemapLogic.Instance.GetWorldToMapPosition(o.transform.position) == pos);
		return storm == null ? ' ' : storm.name == "Storm(Clone)" ? '*' : '!';
	}
}
