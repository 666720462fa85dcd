// The level scenes: the loading screen, the intro cutscene and the dungeons, built in code as their scene files would
// hold them, with the prefabs that they load (art is a blank placeholder).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// Each scene is registered as a builder method rather than built here. Prefabs is handed to
	/// Engine.Build, and the scene builders load by name the resources it registers.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("LoadLevel", () => new GameObject("Level Loader").AddComponent<LevelLoader>());
		Engine.RegisterScene("game-intro", Intro);
		Engine.RegisterScene("dungeon-1", Dungeon1);
		RegisterDungeons();
		RegisterImgui();
		RegisterBoss();
		Engine.Build(Prefabs);
	}

	// An animation with clips of a short length, so that code waiting on isPlaying goes on.
	public static Animation Animate(GameObject go, params string[] clips)
	{
		Animation animation = go.AddComponent<Animation>();
		foreach (string clip in clips)
			animation.AddClip(new AnimationClip { length = 0.5f }, clip);
		return animation;
	}

	public static GameObject Child(GameObject parent, string name, float x = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the local position, so x and z are relative to the parent; each
		// object sits at local height 0.
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, 0, z);
		return go;
	}

	// A map event on its own object, with each action on a child object as the editor holds them.
	public static MapEvent Event(GameObject parent, string name, params MapAction[] actions)
	{
		// Conditions and param are set empty instead of being left null. Each action stays on the
		// child object where Action made it.
		MapEvent mapEvent = Child(parent, name).AddComponent<MapEvent>();
		mapEvent.actions = actions;
		mapEvent.conditions = new MapCondition[0];
		mapEvent.param = "";
		return mapEvent;
	}

	public static T Action<T>(GameObject parent, string name) where T : MapAction
	{
		return Child(parent, name).AddComponent<T>();
	}

	static void Intro()
	{
		// The intro holds a camera, an orthographic GUI camera and a StoryLogic that plays
		// Cutscenes/game-intro and then moves on to dungeon-1; its media arrays are empty.
		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		Camera guiCamera = new GameObject("GUICamera").AddComponent<Camera>();
		guiCamera.orthographic = true;
		GameObject ui = new GameObject("Cutscene");
		ui.AddComponent<UIParser>().layout = (TextAsset)Resources.Load("UI/cutscene");
		ui.AddComponent<AudioSource>().clip = new AudioClip();
		StoryLogic story = ui.AddComponent<StoryLogic>();
		story.GUICamera = guiCamera;
		story.panelManager = ui.AddComponent<UIPanelManager>();
		story.script = (TextAsset)Resources.Load("Cutscenes/game-intro");
		story.nextScene = "dungeon-1";
		story.backgrounds = new Texture2D[0];
		story.voiceOvers = new AudioClip[0];
		story.otherTracks = new AudioClip[0];
		story.characters = new StoryCharacter[0];
		story.backgroundFadeParams = new AnimParams { duration = 1f, color = Color.clear, color2 = Color.white };
	}

	// ControlLogic's arrows, in the order of their directions.
	static readonly string[] arrows = { "Up Arrow", "Left Arrow", "Right Arrow", "Down Arrow" };

	// What every level holds beside its map: the cameras, the logic, the HUD and the in-game UI.
	public static GameObject Level(string levelName)
	{
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.rotation = Quaternion.Euler(45, 47, 0);
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioSource>().clip = new AudioClip();
		cameraObject.AddComponent<Follow>();
		Camera guiCamera = new GameObject("GUICamera").AddComponent<Camera>();
		guiCamera.orthographic = true;
		// orthographicSize is half the visible height in world units, so half the screen height
		// gives one unit per pixel. The division is on integers, so a height of 601 gives 300.
		guiCamera.orthographicSize = UnityEngine.Screen.height / 2;

		GameObject logic = new GameObject("Logic");
		// The EntitiesLogic fields are set to empty arrays and strings instead of being left null.
		logic.AddComponent<EntitiesLogic>().inactiveEntities = new GameObject[0];
		logic.GetComponent<EntitiesLogic>().cutsceneCameras = new GameObject[0];
		logic.GetComponent<EntitiesLogic>().playerId = "";
		logic.AddComponent<GUISpriteUI>();
		logic.AddComponent<Floaters>().floaterPrefab = (GameObject)Resources.Load("Prefabs/Floater");
		// Loads the two hit-effect prefabs that CombatPrefabs registers.
		logic.AddComponent<BattleHandler>().attackEffects = AttackEffects();
		SkillPanel skillPanel = logic.AddComponent<SkillPanel>();
		ControlLogic control = logic.AddComponent<ControlLogic>();
		control.panelLayout = (TextAsset)Resources.Load("UI/hud");
		control.skillPanel = skillPanel;
		// The arrow prefabs load in the order of the arrows array. Prefabs gives each arrow its
		// direction index in that same order, so Up is 0, Left 1, Right 2 and Down 3.
		control.arrowObjects = arrows.Select(arrow => (GameObject)Resources.Load("Prefabs/" + arrow)).ToArray();
		control.hilightPrefab = (GUIHilight)Resources.Load("Hilight", typeof(GUIHilight));
		// One Marker prefab serves as both the movement marker and the target circle.
		control.movementMarkerPrefab = (GameObject)Resources.Load("Marker");
		control.targetCirclePrefab = (GameObject)Resources.Load("Marker");
		control.targetCircle2Texture = new Texture2D(16, 16);

		GameObject ui = new GameObject("UI");
		ui.AddComponent<UIParser>().layout = (TextAsset)Resources.Load("UI/ingame");
		IngameUI ingame = ui.AddComponent<IngameUI>();
		ingame.GUICamera = guiCamera;
		ingame.panelManager = ui.AddComponent<UIPanelManager>();
		ingame.onOverSource = ui.AddComponent<AudioSource>();
		ingame.gameLogPrefab = (GameLog)Resources.Load("GameLog", typeof(GameLog));
		ingame.fadeTexture = new Texture2D(16, 16);
		ingame.lowHPTexture = new Texture2D(16, 16);
		ingame.fadeParams = new AnimParams { duration = 1f, color = Color.clear, color2 = Color.black };
		ingame.lowHPParams = new AnimParams { duration = 1f, color = Color.clear, color2 = Color.red };
		TalentsUI talents = Child(ui, "Talents").AddComponent<TalentsUI>();
		List<MonoBehaviour> windows = new List<MonoBehaviour> { talents, Child(ui, "ShopItems").AddComponent<ShopUI>() };
		AddWindows(ui, windows);
		// The talents and shop windows go both to AddWindows and to the in-game UI as its
		// alternate receivers.
		ingame.alternateReceivers = windows.ToArray();
		talents.talentTrees = (TextAsset)Resources.Load("UI/talents");
		talents.treeBackgrounds = new Texture2D[] { new Texture2D(16, 16), new Texture2D(16, 16), new Texture2D(16, 16) };
		TalentsWindow(talents);

		GameObject map = new GameObject("Map");
		TilemapLogic tilemap = map.AddComponent<TilemapLogic>();
		tilemap.playerId = "";
		tilemap.vaultName = "";
		tilemap.resetVaults = new string[0];
		tilemap.levelName = levelName;
		tilemap.tileObjects = new GameObject[0];
		// Only the map object is returned. Callers lay tiles and entities as its children, while
		// the cameras, logic and UI stay top-level objects of the scene.
		return map;
	}

	// A tile of the map, laid by its character as the camera sees the grid (up is +x, left is +z): # wall, . floor, D door, L locked door, C chest (the key),
	// B bookstand, T trigger, V valve, P prop, S spawn point, E exit (to the next level).
	public static Tile Tile(GameObject map, string name, int x, int z, bool walkable)
	{
		GameObject go = Child(map, name, x, z);
		// Tiles get the same rotation as the tile prefabs of TilePrefabs. Sight and shots pass
		// exactly where the tile is walkable, so door tiles turn them off afterwards.
		go.transform.rotation = Quaternion.Euler(270, 0, 0);
		go.AddComponent<MeshRenderer>();
		Tile tile = go.AddComponent<Tile>();
		tile.walkable = walkable;
		tile.seeThrough = walkable;
		tile.shootThrough = walkable;
		tile.flag = "";
		return tile;
	}

	// The other characters are placed by the Place* methods in the files beside this one (their prefabs by the *Prefabs ones):
	// m melee monster, r ranged monster, ^ trap (combat); N friendly NPC, e event NPC (story); K shop keeper (shop).
	static readonly string[] dungeon1 =
	{
		"##############",
		"#S.N#..V.#...#",
		"#...D...B#.r.#",
		"#TC.#.P..D...#",
		"#####L####^m.#",
		"#K..e..E.#####",
		"##############",
	};

	static void Dungeon1()
	{
		GameObject map = Level("The Cellar");
		GameObject events = new GameObject("Events");
		Door locked = null;
		int doors = 0;
		Treasure chest = null;
		for (int row = 0; row < dungeon1.Length; row++)
		{
			for (int col = 0; col < dungeon1[row].Length; col++)
			{
				char c = dungeon1[row][col];
				// Row 0 is the highest x and column 0 the highest z, so the grid reads as the
				// camera sees it: S at row 1, column 1 lands at x 5, z 12.
				int x = dungeon1.Length - 1 - row, z = dungeon1[row].Length - 1 - col;
				// Every character but # is a walkable floor tile, doors and monsters included.
				Tile tile = Tile(map, c == '#' ? "rl_inside_wallstraight" : "rl_inside_floortile", x, z, c != '#');
				if (c == 'D' || c == 'L')
				{
					tile.hasDoor = true;
					tile.seeThrough = tile.shootThrough = false;
					// Plain doors are named Door 1, Door 2 in reading order. The L door is named
					// Locked Door, the name that the valve's OpenDoor action targets.
					Door door = Door(map, c == 'D' ? "Door " + (++doors) : "Locked Door", x, z);
					if (c == 'L')
					{
						door.locked = true;
						locked = door;
					}
				}
				else if (c == 'C')
				{
					// The chest is kept so its loot can be filled in after the loop.
					chest = Chest(Child(map, "Chest", x, z));
				}
				else if (c == 'B')
				{
					Bookstand book = Child(map, "Bookstand", x, z).AddComponent<Bookstand>();
					book.texts = new string[] { "BOOK_CELLAR_1", "BOOK_CELLAR_2" };
					book.bookName = "Cellar Journal";
					book.clip = new AudioClip();
				}
				else if (c == 'T')
				{
					Trigger trigger = Child(map, "Lever", x, z).AddComponent<Trigger>();
					// The message action is made under events first; its text and speaker are then
					// set through the event's action array.
					trigger.myEvent = Event(events, "Lever Event", Action<ShortMessage>(events, "Lever Message"));
					((ShortMessage)trigger.myEvent.actions[0]).messageId = "LEVER_CLICK";
					((ShortMessage)trigger.myEvent.actions[0]).speaker = "You";
				}
				else if (c == 'V')
				{
					Valve valve = Child(map, "Valve", x, z).AddComponent<Valve>();
					Child(valve.gameObject, "Wheel");
					OpenDoor open = Action<OpenDoor>(events, "Open Locked Door");
					open.doorName = "Locked Door";
					valve.activationEvent = Event(events, "Valve Event", open);
				}
				else if (c == 'P')
				{
					Child(Child(map, "Barrel", x, z), "Barrel Model");
					// The Prop goes on the first child of map named Barrel, with the model as that
					// object's child.
					map.transform.FindChild("Barrel").gameObject.AddComponent<Prop>();
				}
				else if (c == 'S')
				{
					// The S tile is the default spawn, and its map event holds the movement
					// tutorial.
					SpawnPoint spawn = Child(map, "Spawn", x, z).AddComponent<SpawnPoint>();
					spawn.gameObject.tag = "Respawn";
					spawn.defaultSpawn = true;
					spawn.fromLevel = "";
					ShowTutorial tutorial = Action<ShowTutorial>(events, "Movement Tutorial");
					tutorial.tutorialName = "TUTORIAL_MOVEMENT";
					tutorial.hilightButton = "";
					tile.mapEvent = Event(events, "Tutorial Event", tutorial);
				}
				else if (c == 'E')
				{
					tile.hasExit = true;
					ExitLevel exit = Action<ExitLevel>(events, "Exit Action");
					exit.nextLevel = "dungeon-2";
					tile.mapEvent = Event(events, "Exit Event", exit);
					// The spawn for arrivals from dungeon-2 is one tile along +z from the exit. E
					// at row 5, column 7 is x 1, z 6, so the spawn is at z 7, the floor left of E
					// in the grid.
					SpawnPoint back = Child(map, "Spawn From dungeon-2", x, z + 1).AddComponent<SpawnPoint>();
					back.gameObject.tag = "Respawn";
					back.fromLevel = "dungeon-2";
				}
				// Each character is also passed to every Place* method, and each acts only on the
				// characters it knows; the floor tile under them is already laid.
				PlaceCombat(c, map, events, tile, x, z);
				PlaceStory(c, map, events, tile, x, z);
				PlaceShop(c, map, events, tile, x, z);
				PlaceTalents(c, map, events, tile, x, z);
			}
		}
		// The grid must hold a C and an L, or chest or locked is still null here. The key placed
		// in the chest's loot, beside 5 gold, is the same item that becomes the locked door's key.
		chest.treasure = Loot(events, "Cellar Key Loot", 5, (Item)Resources.Load("Items/Other/Cellar Key", typeof(Item)));
		locked.key = chest.treasure.items[0];
	}

	public static Door Door(GameObject map, string name, int x, int z)
	{
		return Door(Child(map, name, x, z));
	}

	// A door: its opening animation "Take 001" and its sounds.
	public static Door Door(GameObject go)
	{
		Animate(go, "Take 001");
		go.AddComponent<MeshRenderer>();
		go.AddComponent<AudioSource>();
		Door door = go.AddComponent<Door>();
		door.openClip = new AudioClip();
		door.closeClip = new AudioClip();
		return door;
	}

	// A chest: its lid "Top" opens with an animation, and a sound plays.
	public static Treasure Chest(GameObject go)
	{
		go.AddComponent<AudioSource>().clip = new AudioClip();
		Treasure chest = go.AddComponent<Treasure>();
		chest.top = Child(go, "Top");
		// The Open animation plays on the Top child, not on the chest object.
		Animate(chest.top, "Open");
		return chest;
	}

	public static Loot Loot(GameObject parent, string name, int gold, params Item[] items)
	{
		Loot loot = Child(parent, name).AddComponent<Loot>();
		loot.gold = gold;
		loot.items = items;
		return loot;
	}

	// An object that is only instantiated: a prefab, registered under "Prefabs/<name>".
	public static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		Engine.RegisterResource("Prefabs/" + name, go);
		return go;
	}

	// The prefabs that the levels load by name.
	static void Prefabs()
	{
		GameObject gui = new GameObject("GUI");
		// The GUI object is registered as "GUI", outside the Prefabs/ path, and each marker and
		// bubble it points to is itself a registered prefab.
		GUILogic guiLogic = gui.AddComponent<GUILogic>();
		guiLogic.exitMarker = Prefab("Exit Marker");
		guiLogic.diceLight = Prefab("Dice Light");
		guiLogic.diceLight.AddComponent<Light>();
		guiLogic.questMarker = Prefab("Quest Marker");
		guiLogic.speechBubble = Prefab("Speech Bubble");
		guiLogic.noticePrefab = Prefab("Notice");
		guiLogic.gameLogListItem = Prefab("Log Item");
		guiLogic.gameLogListItem.AddComponent<UIListItem>();
		guiLogic.colours = gui.AddComponent<Colours>();
		guiLogic.colours.itemColours = new Color[] { Color.white, Color.green, Color.gray, Color.yellow };
		guiLogic.colours.attackTypeColours = new Color[] { Color.red, Color.green, Color.gray, Color.white };
		guiLogic.colours.terms = new Color[0];
		Engine.RegisterResource("GUI", gui);
		Prefab("Floater").AddComponent<SpriteText>();
		for (int i = 0; i < arrows.Length; i++)
			Prefab(arrows[i]).AddComponent<DirectionalControl>().direction = i;

		GameObject log = new GameObject("Game Log");
		log.AddComponent<GameLog>();
		Engine.RegisterResource("GameLog", log);

		GameObject marker = new GameObject("Marker");
		marker.AddComponent<MeshRenderer>();
		Engine.RegisterResource("Marker", marker);

		GameObject hilight = new GameObject("Hilight");
		hilight.AddComponent<SimpleSprite>();
		hilight.AddComponent<GUIHilight>();
		Engine.RegisterResource("Hilight", hilight);

		GameObject messageWindow = new GameObject("MessageWindow");
		messageWindow.AddComponent<MessageWindow>();
		Engine.RegisterResource("MessageWindow", messageWindow);

		GameObject screenplay = new GameObject("Screenplay");
		Screenplay lines = screenplay.AddComponent<Screenplay>();
		lines.dialogues = (TextAsset)Resources.Load("Screenplay/dialogues");
		lines.descriptions = (TextAsset)Resources.Load("Screenplay/descriptions");
		lines.blueprints = (TextAsset)Resources.Load("Screenplay/blueprints");
		Engine.RegisterResource("Screenplay", screenplay);

		Item key = new GameObject("Cellar Key").AddComponent<Item>();
		key.itemType = ItemSlot.Other;
		// Registered under Items/Other/Cellar Key, the path that Dungeon1 loads it from for the
		// chest.
		Engine.RegisterResource("Items/Other/Cellar Key", key.gameObject);

		// Order matters here: Player registers NewPlayer and the Die prefabs, and CombatPrefabs
		// then loads them to give the player its gear and each monster its dice.
		Engine.RegisterResource("NewPlayer", Player());
		TilePrefabs();
		CombatPrefabs();
		StoryPrefabs();
		ShopPrefabs();
		TalentPrefabs();
	}

	// What a fighter is made of, the player or a monster: the model with its bones, the entity with its sounds, its sheet
	// (nothing carried or held yet) and its dice.
	public static CharacterSheet Fighter(GameObject go, EntityType type, string entityClass, string displayName, params string[] sounds)
	{
		GameObject model = Child(go, "Model");
		model.AddComponent<SkinnedMeshRenderer>();
		Child(model, "Spine");
		Child(model, "R Hand");
		Child(model, "L Hand");
		MapEntity entity = go.AddComponent<MapEntity>();
		entity.type = type;
		entity.entityClass = entityClass;
		// Each sound name becomes an empty AudioClip carrying that name.
		entity.sounds = sounds.Select(s => new AudioClip { name = s }).ToArray();
		CharacterSheet sheet = go.AddComponent<CharacterSheet>();
		sheet.displayName = displayName;
		sheet.inventory = new Item[0];
		// Four empty equipment slots. Slot 1 holds the ranged weapon, as the archer's bow and the
		// player's crossbow show.
		sheet.equipped = new Item[4];
		sheet.immunities = new Talent[0];
		sheet.gunEmitter = new ParticleEmitter[0];
		DiceHolder dice = go.AddComponent<DiceHolder>();
		dice.diceObjects = new GameObject[3];
		for (int i = 0; i < 3; i++)
			dice.diceObjects[i] = (GameObject)Resources.Load("Prefabs/Die " + i);
		dice.rollClip = new AudioClip();
		return sheet;
	}

	// The player prefab "NewPlayer": the entity with its sheet, dice, talents, sounds, model bones and torch.
	static GameObject Player()
	{
		GameObject player = new GameObject("NewPlayer");
		// CombatScreen checks the Player tag to add mana to the player's health bar.
		player.tag = "Player";
		Animate(player, "idle", "idle-neutral", "run", "death", "hit", "melee1", "melee2", "ranged1", "ranged2", "magic1", "magic2");
		player.AddComponent<AudioSource>();
		for (int i = 0; i < 3; i++)
			Prefab("Die " + i).AddComponent<MeshRenderer>();
		// The player passes no sounds, so its sound array is empty.
		Fighter(player, EntityType.Player, "", "You");
		Child(player, "Torch").AddComponent<Light>();
		player.AddComponent<TalentLogic>().talentPrefabs = new Talent[0];
		player.AddComponent<BlueprintLogic>();
		player.AddComponent<QuestLogic>().quests = new Quest[0];
		PlayerLogic logic = player.AddComponent<PlayerLogic>();
		logic.isLoaded = true;
		logic.gameOverClip = new AudioClip();
		logic.levelUpClip = new AudioClip();
		logic.levelUpEffect = Prefab("Level Up Effect");
		return player;
	}
}
