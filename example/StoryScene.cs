// The story part of the levels: the NPCs of dungeon-1 with their events, and the quest prefabs.
using System.Collections.Generic;
using UnityEngine;

public static partial class Levels
{
	// dungeon-1: the hermit N gives a kill quest and an item quest; the ghost e, called up by the hermit, gives the ring back;
	// the spawn tile greets the player once, the first tile of the second room shakes the cellar once, the key turns in the locked door;
	// the hermit sees into the second room through a grating.
	static void PlaceStory(char c, GameObject map, GameObject events, Tile tile, int x, int z)
	{
		if (c == 'N')
			Hermit(events, x, z);
		else if (c == 'e')
			Ghost(events, x, z);
		else if (c == 'S')
		{
			// PlaceStory runs after Dungeon1's own case for 'S', so this event is the one the
			// spawn tile keeps. It is disposable, so the greeting runs once.
			tile.mapEvent = Event(events, "Cellar Start", Tutorial(events, "Movement Tutorial", "TUTORIAL_MOVEMENT"));
			tile.mapEvent.disposable = true;
		}
		else if (c == 'L')
			map.transform.FindChild("Locked Door").GetComponent<Door>().hasKeyEvent = Event(events, "Cellar Key Turns",
				Short(events, "Key Message", "You", "CELLAR_KEY"));
		else if (x == 5 && z == 8)
		{
			CameraShake stop = Action<CameraShake>(events, "Stop Shaking");
			stop.endShake = true;
			ShowMessage rumble = Action<ShowMessage>(events, "Rumble Message");
			rumble.speaker = "You";
			rumble.lines = new string[] { "CELLAR_RUMBLE_1", "CELLAR_RUMBLE_2" };
			rumble.preAction = Action<CameraShake>(events, "Start Shaking");
			FadeTo fade = Action<FadeTo>(events, "Dust");
			fade.fadeToColor = Color.gray;
			fade.fadeOut = true;
			fade.fadeOutDelay = 0.5f;
			CloseDoor slam = Action<CloseDoor>(events, "Door Slams");
			slam.doorName = "Door 1";
			TrapActivation trap = Action<TrapActivation>(events, "Trap Armed");
			trap.trapId = "Spikes";
			trap.on = true;
			// In order: dust fades in, half a second passes, the rumble lines play with the shake
			// started before them, the shake stops, Door 1 slams and the Spikes trap is armed.
			tile.mapEvent = Event(events, "Cellar Rumble", fade, Wait(events, 0.5f), rumble, stop, slam, trap);
			tile.mapEvent.disposable = true;
			tile.mapEvent.showBorder = true;
		}
		else if (x == 5 && z == 9)
			tile.seeThrough = true; // a grating in the hermit's wall: with his door open he sees the way back from the monsters' room
	}

	static void StoryPrefabs()
	{
		Item ring = new GameObject("Silver Ring").AddComponent<Item>();
		ring.itemType = ItemSlot.Other;
		Engine.RegisterResource("Items/Other/Silver Ring", ring.gameObject);
		// The quests and the ring are registered before GhostPrefab loads them, and Hermit loads
		// them again when the level is built.
		Quest("The Cellar Ghoul", "QUEST_CELLAR_GHOUL", QuestType.KillEnemy, "Ghoul", 25);
		Quest("The Lost Ring", "QUEST_LOST_RING", QuestType.FindObject, "Silver Ring", 25);
		GhostPrefab();

		GameObject borders = new GameObject("Borders");
		Child(borders, "Top").AddComponent<GUITexture>();
		Child(borders, "Bottom").AddComponent<GUITexture>();
		borders.AddComponent<Borders>();
		Engine.RegisterResource("Borders", borders);

		// GUI and NewPlayer were registered by Prefabs before this runs.
		GUILogic gui = ((GameObject)Resources.Load("GUI")).GetComponent<GUILogic>();
		gui.questMarker.AddComponent<MeshRenderer>();
		gui.questMarker.AddComponent<SimpleSprite>();
		gui.mainQuestTexture = new Texture2D(16, 16) { name = "main quest" };
		gui.sideQuestTexture = new Texture2D(16, 16) { name = "side quest" };

		// The player's event on reaching level 2, on the player prefab.
		GameObject player = (GameObject)Resources.Load("NewPlayer");
		GameObject levelUp = Child(player, "Level Up Events");
		player.GetComponent<PlayerLogic>().firstLevelEvent = Event(levelUp, "First Level", Short(levelUp, "Level Up Message", "You", "FIRST_LEVEL"));
		// Registered again under the same name, now with its level-up event.
		Engine.RegisterResource("NewPlayer", player);
	}

	static void Quest(string name, string description, QuestType type, string target, int xp)
	{
		Quest quest = new GameObject(name).AddComponent<Quest>();
		quest.description = description;
		quest.plotline = "";
		quest.type = type;
		quest.targetType = target;
		// One target, killed or found, completes the quest.
		quest.quantity = 1;
		quest.xpReward = xp;
		Engine.RegisterResource("Quests/" + name, quest.gameObject);
	}

	// A friendly or event NPC standing on the map: model, animations, entity and its controller.
	static T NPC<T>(string name, EntityType type, int x, int z) where T : EntityController
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, 0, z);
		Animate(go, "idle", "idle-neutral", "run");
		go.AddComponent<AudioSource>();
		Child(go, "Model").AddComponent<MeshRenderer>();
		MapEntity entity = go.AddComponent<MapEntity>();
		entity.type = type;
		entity.sounds = new AudioClip[0];
		entity.entityClass = "";
		return go.AddComponent<T>();
	}

	static void Hermit(GameObject events, int x, int z)
	{
		FriendlyNPC hermit = NPC<FriendlyNPC>("Hermit", EntityType.Friendly, x, z);
		Quest ghoulQuest = (Quest)Resources.Load("Quests/The Cellar Ghoul", typeof(Quest));
		Quest ring = (Quest)Resources.Load("Quests/The Lost Ring", typeof(Quest));
		hermit.hasQuest = true;
		// The quest mark shows while the player does not hold the ghoul quest and the hermit's
		// variable is still empty.
		hermit.questConditions = new MapCondition[] { Has(events, "Rats Not Taken", ghoulQuest, true), Local(events, "Nothing Asked", "hermit", "", false) };

		// Notice: once, when the hermit comes back into view after the quests were given.
		ShortMessage calls = Short(events, "Hermit Calls", "Hermit", "HERMIT_NOTICE");
		TurnTo look = Action<TurnTo>(events, "Hermit Looks Up");
		look.useLookAt = true;
		look.target = "Hermit";
		look.whom = "Player";
		calls.preAction = look;
		hermit.noticeEvent = Event(events, "Hermit Notice", calls, SetLocal(events, "Hermit Noticed", "hermit_noticed", "yes"));
		// The notice runs after the offer has set "asked", and only while hermit_noticed is empty.
		// The event sets it to "yes", so it runs once.
		hermit.noticeEvent.conditions = new MapCondition[] { Local(events, "Quests Out", "hermit", "asked", false),
			Local(events, "Not Noticed Yet", "hermit_noticed", "", false) };

		// Talk: a gate on the story phase, then the offer, the turn-in of the kill quest, the thanks, and the waiting line.
		MapEvent farewell = Event(events, "Hermit Farewell", Say(events, "Farewell Dialogue", "Hermit : The cellar is quiet again. The way down is yours, friend."));
		farewell.conditions = new MapCondition[] { Local(events, "Hermit Thanked", "hermit", "thanked", false) };

		GiveQuest giveGhoulQuest = Action<GiveQuest>(events, "Give Rats Quest");
		giveGhoulQuest.quest = ghoulQuest;
		GiveQuest giveRing = Action<GiveQuest>(events, "Give Ring Quest");
		giveRing.quest = ring;
		CreateEntity ghost = Action<CreateEntity>(events, "Call The Ghost");
		ghost.entity = (GameObject)Resources.Load("Prefabs/Ghost");
		ghost.rotationTarget = "";
		MapEvent offer = Event(events, "Hermit Offer",
			Say(events, "Offer Dialogue", "Hermit : A visitor! A ghoul has taken the cellar, behind the door by the barrel.",
				"Player : I could deal with it.", "Hermit : And my silver ring... the ghost behind the iron door took it. Bring it back to me."),
			giveGhoulQuest, giveRing, SetLocal(events, "Quests Given", "hermit", "asked"), ghost, Tutorial(events, "Quest Tutorial", "TUTORIAL_QUESTS"));
		// Offered only before anything was asked. The offer itself then sets "asked".
		offer.conditions = new MapCondition[] { Local(events, "Not Asked Yet", "hermit", "", false) };

		CompleteQuest completeGhoulQuest = Action<CompleteQuest>(events, "Complete Rats Quest");
		completeGhoulQuest.quest = ghoulQuest;
		AreDead ghoulDead = Condition<AreDead>(events, "Rat Is Dead", false);
		ghoulDead.target = "Ghoul";
		MapEvent turnIn = Event(events, "Hermit Turn In", Say(events, "Turn In Dialogue", "Hermit : No more groaning down there. Well done!"), completeGhoulQuest);
		// Turn-in needs the ghoul quest held and the ghoul dead.
		turnIn.conditions = new MapCondition[] { Has(events, "Holds Rats Quest", ghoulQuest, false), ghoulDead };

		AreDead ghoulDeadForThanks = Condition<AreDead>(events, "Rats Are Dead", false);
		ghoulDeadForThanks.target = "Ghoul";
		HasItem hasRing = Condition<HasItem>(events, "Has The Ring", false);
		hasRing.item = (Item)Resources.Load("Items/Other/Silver Ring", typeof(Item));
		SetStoryPhase phase = Action<SetStoryPhase>(events, "Cellar Cleared");
		phase.phase = 1;
		TurnTo turn = Action<TurnTo>(events, "Hermit Faces The Stairs");
		turn.target = "Hermit";
		turn.lookAt = TurnTo.Direction.Down;
		MoveNPC step = Action<MoveNPC>(events, "Hermit Steps Aside");
		step.entityName = "Hermit";
		step.flag = "";
		step.x = x;
		// He steps to z+1, one column left on the map, and the turn then faces him down.
		step.y = z + 1;
		step.postMove = turn;
		Dialogue thanksWords = Say(events, "Thanks Dialogue", "Hermit : My ring! And the ghoul is gone. Take this as my thanks.", "Player : Glad to help.");
		SetLocalVariable thanked = SetLocal(events, "Hermit Thanks You", "hermit", "thanked");
		MapEvent thanks = Event(events, "Hermit Thanks", thanksWords, phase, thanked, step);
		// Thanks need neither quest held, the ghoul dead and the ring in hand.
		thanks.conditions = new MapCondition[] { Has(events, "Rats Done", ghoulQuest, true), Has(events, "Ring Done", ring, true), ghoulDeadForThanks, hasRing };
		// Thanked from his left, where he would step, he steps down instead.
		MoveNPC stepDown = Action<MoveNPC>(events, "Hermit Steps Down");
		stepDown.entityName = "Hermit";
		stepDown.flag = "";
		stepDown.x = x - 1;
		stepDown.y = z;
		stepDown.postMove = turn;
		TestEntityLocation onHisLeft = Condition<TestEntityLocation>(events, "Player On His Left", false);
		onHisLeft.entityName = "Player";
		onHisLeft.flag = "";
		onHisLeft.x = x;
		onHisLeft.y = z + 1;
		MapEvent thanksFromLeft = Event(events, "Hermit Thanks", thanksWords, phase, thanked, stepDown);
		// The same conditions plus the player standing at (x, z+1), where the hermit would step.
		// It is tried before thanks, since thanks alone would also match there.
		thanksFromLeft.conditions = new List<MapCondition>(thanks.conditions) { onHisLeft }.ToArray();
		thanksFromLeft.alternativeEvent = thanks;

		MapEvent waiting = Event(events, "Hermit Waiting", Say(events, "Waiting Dialogue", "Hermit : The ghoul, and my ring. Don't forget."));

		// Hermit Talk has no actions. It tests the story phase and passes on to farewell, or down
		// the chain: offer, turn-in, thanks from the left, thanks, waiting.
		MapEvent talk = Event(events, "Hermit Talk");
		TestStoryPhase cleared = Condition<TestStoryPhase>(events, "Cellar Is Cleared", false);
		cleared.phase = 1;
		talk.conditions = new MapCondition[] { cleared };
		talk.nextEvent = farewell;
		talk.alternativeEvent = offer;
		offer.alternativeEvent = turnIn;
		turnIn.alternativeEvent = thanksFromLeft;
		thanks.alternativeEvent = waiting;
		hermit.myEvent = talk;
	}

	// The ghost is called up by the hermit where the level marks it; the level lists its prefab, so that a save makes it again.
	static void Ghost(GameObject events, int x, int z)
	{
		// 'N' lies in an earlier row than 'e', so the hermit's "Call The Ghost" already exists
		// here. The ghost appears where 'e' stands.
		events.transform.FindChild("Call The Ghost").GetComponent<CreateEntity>().position = new Vector3(x, 0, z);
		EntitiesLogic logic = GameObject.Find("Logic").GetComponent<EntitiesLogic>();
		// The array is rebuilt with the ghost's prefab added.
		logic.inactiveEntities = new List<GameObject>(logic.inactiveEntities) { (GameObject)Resources.Load("Prefabs/Ghost") }.ToArray();
	}

	// The ghost's prefab, with its event: it takes a turn each round, gives the ring back once, and drifts towards the exit.
	// Called up in play, it is not in the save of the level's start that a Restart loads, so it is a cutscene figure.
	static void GhostPrefab()
	{
		EventNPC ghost = NPC<EventNPC>("Ghost", EntityType.Interactive, 0, 0);
		GameObject events = ghost.gameObject;
		ghost.GetComponent<MapEntity>().cutsceneNPC = true;
		ghost.targetName = "";
		GiveItem give = Action<GiveItem>(events, "Ghost Gives The Ring");
		give.item = (Item)Resources.Load("Items/Other/Silver Ring", typeof(Item));
		MoveEntity drift = Action<MoveEntity>(events, "Ghost Drifts");
		drift.y = -1;
		ghost.myEvent = Event(events, "Ghost Turn",
			Say(events, "Ghost Dialogue", "Ghost : The old man wants his ring? Then take it. I have no use for silver any more."),
			give, drift);
		CanSee sees = Condition<CanSee>(events, "Ghost Sees The Player", false);
		sees.lookAt = CanSee.Direction.Left;
		// The ghost acts only while the ring quest is held and it sees the player to its left.
		ghost.myEvent.conditions = new MapCondition[] { Has(events, "Ring Still Sought", (Quest)Resources.Load("Quests/The Lost Ring", typeof(Quest)), false), sees };
		Engine.RegisterResource("Prefabs/Ghost", ghost.gameObject);
	}

	static T Condition<T>(GameObject parent, string name, bool not) where T : MapCondition
	{
		T condition = Child(parent, name).AddComponent<T>();
		condition.not = not;
		return condition;
	}

	static HasQuest Has(GameObject parent, string name, Quest quest, bool not)
	{
		HasQuest has = Condition<HasQuest>(parent, name, not);
		has.quest = quest;
		return has;
	}

	static TestVariable Variable(GameObject parent, string name, string variable, string value, bool not)
	{
		TestVariable test = Condition<TestVariable>(parent, name, not);
		test.variable = variable;
		test.value = value;
		return test;
	}

	static SetVariable SetVariable(GameObject parent, string name, string variable, string value)
	{
		SetVariable set = Action<SetVariable>(parent, name);
		set.variable = variable;
		set.value = value;
		return set;
	}

	// What an NPC remembers is its local variable, saved with it in the level.
	static TestLocalVariable Local(GameObject parent, string name, string variable, string value, bool not)
	{
		TestLocalVariable test = Condition<TestLocalVariable>(parent, name, not);
		test.variable = variable;
		test.value = value;
		test.targetName = "";
		return test;
	}

	static SetLocalVariable SetLocal(GameObject parent, string name, string variable, string value)
	{
		SetLocalVariable set = Action<SetLocalVariable>(parent, name);
		set.variable = variable;
		set.value = value;
		return set;
	}

	// A Dialogue with "speaker : text" lines, as its Create reads them.
	static Dialogue Say(GameObject parent, string name, params string[] lines)
	{
		Dialogue dialogue = Action<Dialogue>(parent, name);
		dialogue.Create(lines);
		return dialogue;
	}

	// A one-line message from the Screenplay.
	static ShortMessage Short(GameObject parent, string name, string speaker, string id)
	{
		ShortMessage message = Action<ShortMessage>(parent, name);
		message.speaker = speaker;
		message.messageId = id;
		return message;
	}

	static ShowTutorial Tutorial(GameObject parent, string name, string id)
	{
		ShowTutorial tutorial = Action<ShowTutorial>(parent, name);
		tutorial.tutorialName = id;
		tutorial.hilightButton = "";
		return tutorial;
	}

	static Wait Wait(GameObject parent, float delay)
	{
		Wait wait = Action<Wait>(parent, "Wait");
		wait.delay = delay;
		return wait;
	}
}
