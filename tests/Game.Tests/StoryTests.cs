/*
 * Plays dungeon-1's story from a fresh game through scripted paths, then builds events, conditions
 * and quests by hand in the running level to test the event engine. The path arrays chain: each
 * assumes the player stands where the previous one left him. takeQuests starts at the spawn,
 * toRumble runs after it, rumbleDone accepts the trembling-floor lines, and toGhost follows to the
 * ring. backToHermit and turnInAndThanks end the quests, while toFight goes from the ghost through
 * a seeded fight. The event tests share the root object that holds their events and the done
 * counter, which the finish callback passed to MapEvent.Check increments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The story of dungeon-1 (the hermit's quests, the ghost, the once-only tiles) played from the main menu, then the rules of the event engine and of quests.
public class StoryTests : GameTest
{
	static readonly string[] takeQuests = { "press Right", "wait 1", "press Right", "wait 2", "press Accept", "wait 1", "press Accept", "wait 1", "press Accept", "wait 2" };
	/// <summary>
	/// toRumble only works right after takeQuests, and toGhost only right after rumbleDone.
	/// </summary>
	static readonly string[] toRumble = { "press Down", "wait 1", "press Down", "wait 2", "press Right", "wait 1", "press Right", "wait 2", "press Right", "wait 1", "press Right", "wait 1", "press Up", "wait 3" };
	static readonly string[] rumbleDone = { "press Accept", "wait 1", "press Accept", "wait 2" };
	static readonly string[] toGhost = { "press Down", "wait 1", "press Down", "wait 1", "press Down", "wait 2", "press Accept", "wait 2", "press Down", "wait 1", "press Down", "wait 2", "press Accept", "wait 2" };
	static readonly string[] backToHermit = { "press Up", "wait 1", "press Up", "wait 1", "press Up", "wait 1", "press Left", "wait 2", "press Left", "wait 1", "press Left", "wait 1" };
	// From the ghost up to the monsters' door, opening the hermit's door on the way; the fight of story.txt.
	static readonly string[] toFight = { "press Up", "wait 1", "press Up", "wait 1", "press Up", "wait 1", "press Left", "wait 2", "press Right", "wait 1", "press Right", "wait 1", "press Down", "wait 1", "press Right", "wait 1",
		"seed 4", "press Right", "wait 2", "press Shoot", "wait 1.5", "press Reroll", "wait 1.5", "wait 3", "press Shoot", "wait 1.5", "press Accept", "wait 3", "press Accept", "wait 1.5", "press Shoot", "wait 1.5", "press Accept", "wait 2",
		"press Right", "wait 1.5", "press Accept", "wait 3", "tap Barbarian", "wait 2", "tap Battle Charge", "wait 1", "tap Accept", "wait 1", "tap Done", "wait 2",
		"press Right", "wait 1.5", "press Accept", "wait 3", "press Accept", "wait 2", "press Right", "wait 1.5", "press Accept", "wait 3", "press Accept", "wait 2", "press Right", "wait 1.5", "press Accept", "wait 3",
		"tap Assassin", "wait 2", "tap Aim", "wait 1", "tap Accept", "wait 1", "tap Done", "wait 2" };
	static readonly string[] turnInAndThanks = { "press Up", "wait 2", "press Accept", "wait 2", "press Up", "wait 2", "press Accept", "wait 1", "press Accept", "wait 3" };

	// New game in slot 1, the intro skipped: the player stands at the start of dungeon-1.
	void StartInDungeon()
	{
		log.Clear();
		Host.Start(data, log.Add);
		// The closing four-second wait lets dungeon-1 load before the test's first move.
		Run("wait 1", "tap New Game", "wait 1", "tap Slot 1", "wait 1", "type Rose Aria", "tap Play", "wait 2", "key Escape", "wait 4");
	}

	/// <summary>
	/// Runs several scripts one after another so paths can be chained in one call. base is named
	/// because a call to Run with one string[] would bind to this overload in the derived class and
	/// recurse.
	/// </summary>
	void Run(params string[][] scripts)
	{
		foreach (string[] script in scripts)
			base.Run(script);
	}

	/// <summary>
	/// Counts exact matches, so a test can tell an event that ended once from one that ended twice.
	/// </summary>
	int Count(string line)
	{
		return log.Count(l => l == line);
	}

	Vector2 PlayerAt()
	{
		return PlayerLogic.Instance.entity.Position;
	}

	[Fact]
	public void AnEventRunsItsActionsInTurnWhileTheControlsWait()
	{
		StartInDungeon();
		Run(takeQuests, toRumble);
		Assert.True(Meta.eventRunning);
		// Borders(Clone) exists while the event runs and is gone after it ends.
		Assert.True(GameObject.Find("Borders(Clone)").active);
		Assert.Contains("  text DialogueText: The floor trembles under your feet. (y -220)", Screen());
		Vector2 at = PlayerAt();
		// A move pressed during the event's dialogue must leave the player where he was.
		Run("press Left", "wait 1");
		Assert.Equal(at, PlayerAt());
		Run("press Accept", "wait 1");
		Assert.Contains("  text DialogueText: Dust trickles from the vaults. Something big moves below. (y -220)", Screen());
		// The event ends only when its last line is accepted, and it then makes Door 1 active.
		Assert.Equal(0, Count("End event: Cellar Rumble"));
		Run("press Accept", "wait 2");
		Assert.Equal(1, Count("End event: Cellar Rumble"));
		Assert.False(Meta.eventRunning);
		Assert.Null(GameObject.Find("Borders(Clone)"));
		Assert.True(GameObject.Find("Door 1").GetComponent<Door>().isActive);
		Run("press Down", "wait 1");
		Assert.NotEqual(at, PlayerAt());
	}

	[Fact]
	public void TalkingToTheHermitShowsHisLinesPageByPageAndTakesTheMarkerAway()
	{
		StartInDungeon();
		Assert.Contains("  sprite Quest Marker(Clone): main quest", Screen());
		Run("press Right", "wait 1", "press Right", "wait 2");
		List<string> screen = Screen();
		Assert.Contains("panel Dialogue", screen);
		Assert.Contains("  text DialogueTopic: Hermit (y -180)", screen);
		Assert.Contains("  text DialogueText: A visitor! A ghoul has taken the cellar, behind the door by the barrel. (y -220)", screen);
		Run("press Accept", "wait 1");
		Assert.Contains("  text DialogueTopic: Aria Cristo (y -180)", Screen());
		// A click pages the dialogue on, as Accept does.
		Run("click 400 300", "wait 1");
		Assert.Contains("  text DialogueText: And my silver ring... the ghost behind the iron door took it. Bring it back to me. (y -220)", Screen());
		Run("press Accept", "wait 2");
		screen = Screen();
		Assert.DoesNotContain("panel Dialogue", screen);
		// Ending the offer removes the main quest marker.
		Assert.DoesNotContain("  sprite Quest Marker(Clone): main quest", screen);
		Assert.Contains("End event: Hermit Offer", log);
	}

	// Talking to the hermit while the ghoul lives only reminds; the ring and the fight complete the quests. Back from the
	// fight through his open door he calls out once (his line turns him towards the player first); thanked from his left,
	// he steps down, off the player's tile.
	// An Accept held down from before the hermit speaks and let go in his window does not pass his first line.
	[Fact]
	public void AnAcceptHeldFromBeforeTheDialogueDoesNotPassItsFirstLine()
	{
		StartInDungeon();
		Run("press Right", "wait 1");
		Input.SetButton("Accept", true);
		Run("press Right", "wait 2");
		Input.SetButton("Accept", false);
		Run("frames 2");
		Assert.Contains("  text DialogueText: A visitor! A ghoul has taken the cellar, behind the door by the barrel. (y -220)", Screen());
	}

	// An NPC with a quest outside his story phases is gone at his start, and the marker that he showed on waking with him.
	[Fact]
	public void AnNPCOutsideTheStoryPhasesLeavesNoQuestMarker()
	{
		StartInDungeon();
		GameObject go = new GameObject("Pilgrim");
		go.SetActiveRecursively(false);
		go.transform.position = new Vector3(3, 0, 12);
		Levels.Animate(go, "idle", "idle-neutral", "run");
		go.AddComponent<AudioSource>();
		Levels.Child(go, "Model").AddComponent<MeshRenderer>();
		MapEntity entity = go.AddComponent<MapEntity>();
		entity.type = EntityType.Friendly;
		entity.sounds = new AudioClip[0];
		entity.entityClass = "";
		FriendlyNPC pilgrim = go.AddComponent<FriendlyNPC>();
		pilgrim.hasQuest = true;
		pilgrim.questConditions = new MapCondition[0];
		pilgrim.minStoryLevel = 1;
		pilgrim.maxStoryLevel = 2;
		// Every field is set while the object is inactive, so when it is switched on the NPC
		// starts with story phases 1 to 2 against the new game's phase.
		go.SetActiveRecursively(true);
		Run("frames 2");
		Assert.Null(GameObject.Find("Pilgrim"));
		// Exactly one marker remains, so the one shown for the pilgrim went with him.
		Assert.Single(Engine.AllObjects(), o => o.name == "Quest Marker(Clone)");
	}

	[Fact]
	public void TheHermitsQuestsAreCompletedByTheRingAndByFightingTheGhoul()
	{
		StartInDungeon();
		Run(takeQuests);
		Assert.Contains("Show notice: New Quest: The Cellar Ghoul", log);
		Assert.Contains("Show notice: New Quest: The Lost Ring", log);
		Assert.Equal(new[] { "The Cellar Ghoul", "The Lost Ring" }, QuestLogic.instance.quests.Select(q => q.name));
		// While the ghoul lives, talking again gives only the reminder line.
		Run("press Right", "wait 2");
		Assert.Contains("  text DialogueText: The ghoul, and my ring. Don't forget. (y -220)", Screen());
		// Accept closes the reminder before the chained paths continue.
		Run(new[] { "press Accept", "wait 1" }, toRumble, rumbleDone, toGhost);
		Assert.Contains("Show notice: Quest Completed: The Lost Ring", log);
		// 25 XP so far, from The Lost Ring alone, and the ghoul's quest is still open.
		Assert.Equal(25, PlayerLogic.Instance.experience);
		Assert.Contains("  text Cellar Key: Silver Ring (y -85.39281)", Screen());
		Assert.DoesNotContain("Show notice: Quest Completed: The Cellar Ghoul", log);
		Run(toFight);
		Assert.Contains("Show notice: Quest Completed: The Cellar Ghoul", log);
		// With both quests completed, the quest list is empty.
		Assert.Empty(QuestLogic.instance.quests);
		// Right then Left brings the player back past the hermit's open door, where he calls out.
		Run("press Right", "wait 1", "press Left", "wait 1");
		Assert.Contains("  text DialogueText: You're back! Come here, tell me what you found! (y -220)", Screen());
		Assert.Equal(0, Count("End event: Hermit Notice"));
		Run("press Accept", "wait 1");
		// Hermit Notice ends once and sets the hermit's hermit_noticed variable to yes.
		Assert.Equal(1, Count("End event: Hermit Notice"));
		Assert.Equal("yes", GameObject.Find("Hermit").GetComponent<FriendlyNPC>().GetLocalVariable("hermit_noticed"));
		Run("press Left", "wait 1", "press Up", "wait 1", "press Left", "wait 1", "press Left", "wait 1", "press Left", "wait 1", "press Left", "wait 1", "press Left", "wait 1", "press Up", "wait 1");
		Run("press Right", "wait 2", "press Accept", "wait 1", "press Accept", "wait 3");
		Assert.Equal(1, Count("End event: Hermit Thanks"));
		Assert.Equal(new Vector2(4, 10), GameObject.Find("Hermit").GetComponent<MapEntity>().Position);
		Assert.Equal(new Vector2(5, 11), PlayerAt());
	}

	[Fact]
	public void TheStoryStateIsReadBackAfterContinue()
	{
		StartInDungeon();
		MapEntity ghoul = EntitiesLogic.Instance.GetAll().First(e => e.name == "Ghoul");
		EntitiesLogic.Instance.RemoveEntity(ghoul); // slain in the monster room, as the combat tests fight it
		ghoul.gameObject.SetActiveRecursively(false);
		// The hermit's thanks raise storyPhase to 1.
		Run(takeQuests, toRumble, rumbleDone, toGhost, backToHermit, turnInAndThanks);
		Assert.Equal(1, Meta.storyPhase);
		Assert.Equal(1, Count("End event: Hermit Thanks"));
		Run("press Left", "wait 2", "press Accept", "wait 3", "tap Barbarian", "wait 2", "tap Battle Charge", "tap Accept", "tap Done", "wait 2");
		Assert.Contains("End event: First Level", log);
		Run("key Escape", "wait 2", "tap Main Menu", "wait 2");
		// storyPhase is zeroed before the restart, so the value read after Continue can only come
		// from the save.
		Meta.storyPhase = 0;
		// log is not cleared here, so Count below sees the lines of both runs.
		Host.Start(data, log.Add);
		Run("wait 1", "tap Continue", "wait 1", "tap Slot 1", "wait 5");
		Assert.Equal(1, Meta.storyPhase);
		// Continue restores the hermit's local variable and his position.
		Assert.Equal("thanked", GameObject.Find("Hermit").GetComponent<FriendlyNPC>().GetLocalVariable("hermit"));
		Assert.Equal(new Vector2(5, 11), GameObject.Find("Hermit").GetComponent<MapEntity>().Position);
		Assert.DoesNotContain("  sprite Quest Marker(Clone): main quest", Screen());
		Run("press Up", "wait 2");
		Assert.Contains("  text DialogueText: The cellar is quiet again. The way down is yours, friend. (y -220)", Screen());
		Run("press Accept", "wait 2", "press Left", "wait 1", "press Up", "wait 2");
		// The walk ends on (5,12), and Cellar Start has ended exactly once across both runs.
		Assert.Equal(new Vector2(5, 12), PlayerAt());
		Assert.Equal(1, Count("End event: Cellar Start"));
	}

	// What the level made in play, a ghoul that the bone shaman summoned and the ghost that the hermit called up, is made
	// again from the save after Main Menu and Continue.
	[Fact]
	public void ASummonedGhoulAndTheGhostAreMadeAgainAfterContinue()
	{
		string[] menuAndContinue = { "key Escape", "wait 2", "tap Main Menu", "wait 4", "tap Continue", "wait 1" };
		Play("talents-barbarian.txt", "Rend on the shaman");
		Run(menuAndContinue);
		Run("tap Slot 1", "wait 6");
		// After Continue, the summoned Risen Ghoul #S0 is made again from the save with summoned
		// set.
		Assert.True(EntitiesLogic.Instance.GetAll().Single(e => e.name == "Risen Ghoul #S0").summoned);
		Run("key Escape", "wait 2", "tap Main Menu", "wait 4", "tap New Game", "wait 1", "tap Slot 2", "wait 1", "type Rose Aria", "tap Play", "wait 2", "key Escape", "wait 4");
		// Slot 2 is left and continued between taking the quests and reaching the ghost. The Lost
		// Ring still completes, so the ghost the hermit called up was made again.
		Run(takeQuests, menuAndContinue, new[] { "tap Slot 2", "wait 6" }, toRumble, rumbleDone, toGhost);
		Assert.Contains("Show notice: Quest Completed: The Lost Ring", log);
	}

	[Fact]
	public void TheLevelsActionsWorkThroughToTheirEnd()
	{
		StartInDungeon();
		// the valve opens the locked door, the exit tile leaves the level
		Run("press Down", "wait 1", "press Right", "wait 1", "press Right", "wait 1", "press Right", "wait 2", "press Right", "wait 1", "press Right", "wait 1");
		// The three-second wait lets the rumble's dialogue open, and rumbleDone then accepts both
		// of its lines.
		Run("press Up", "wait 3");
		Run(rumbleDone);
		Assert.Contains("End event: Cellar Rumble", log);
		Run("press Right", "wait 1", "press Right", "wait 2");
		Assert.Contains("End event: Valve Event", log);
		// Valve Event turns the locked door inactive.
		Assert.False(GameObject.Find("Locked Door").GetComponent<Door>().isActive);
		Run("press Left", "wait 1", "press Down", "wait 1", "press Down", "wait 1", "press Down", "wait 1", "press Down", "wait 1", "press Right", "wait 1", "press Right", "wait 3");
		// Walking onto the exit tile logs the exitlevel run and requests dungeon-2.
		Assert.Contains("onrun exitlevel", log);
		Assert.Equal("dungeon-2", Meta.nextLevel);
	}

	// Rules of the event engine, on events set up in the running level as the editor would set them.
	GameObject root;
	/// <summary>
	/// Incremented by the finish callback that Check passes, so tests read it as a count of
	/// finished events.
	/// </summary>
	int done;

	MapEvent Event(string name, params MapAction[] actions)
	{
		// root is made on first use, so all test events hang under one object.
		if (root == null)
			root = new GameObject("Test Events");
		return Levels.Event(root, name, actions);
	}

	SetVariable Set(string variable, string value)
	{
		// Set often runs before Event, because it is an argument to it, so root is created here
		// too when still null.
		SetVariable set = Levels.Action<SetVariable>(root ?? (root = new GameObject("Test Events")), "Set " + variable);
		set.variable = variable;
		set.value = value;
		return set;
	}

	static T Condition<T>(MapEvent mapEvent, string name, bool not) where T : MapCondition
	{
		// Each condition gets its own child named after it and is appended to the event's
		// conditions array. Setting not inverts the result.
		T condition = Levels.Child(mapEvent.gameObject, name).AddComponent<T>();
		condition.not = not;
		mapEvent.conditions = mapEvent.conditions.Concat(new MapCondition[] { condition }).ToArray();
		return condition;
	}

	static TestVariable Test(MapEvent mapEvent, string variable, string value, bool not)
	{
		TestVariable test = Condition<TestVariable>(mapEvent, variable + " is " + value, not);
		test.variable = variable;
		test.value = value;
		return test;
	}

	bool Check(MapEvent mapEvent)
	{
		// Returns whether the event ran; the lambda bumps done when the run finishes.
		return mapEvent.Check(PlayerLogic.Instance.entity, () => done++);
	}

	[Fact]
	public void ConditionsWithNotChooseTheNextOrTheAlternativeEvent()
	{
		StartInDungeon();
		MapEvent gate = Event("Gate", Set("result", "gate"));
		// The gate holds while door is not open. With door unset, the gate runs its next event,
		// Through.
		Test(gate, "door", "open", true);
		gate.nextEvent = Event("Through", Set("result", "next"));
		gate.alternativeEvent = Event("Around", Set("result", "alternative"));
		Assert.True(Check(gate));
		Assert.Equal("next", Meta.GetVariable("result"));
		Assert.Equal(1, Count("End event: Through"));

		Meta.SetVariable("door", "open");
		// Once door is open, the condition fails and alternativeEvent Around runs. The log shows
		// the condition's value.
		Assert.True(Check(gate));
		Assert.Contains("door is open = false", log);
		Assert.Equal("alternative", Meta.GetVariable("result"));
		Assert.Equal(2, done);

		gate.alternativeEvent = null;
		// With no alternative, Check returns false, done stays 2, no event starts, and Gate's own
		// end is never logged.
		Assert.False(Check(gate));
		Assert.Equal(2, done);
		Assert.False(Meta.eventRunning);
		Assert.Equal(0, Count("End event: Gate"));
	}

	[Fact]
	public void HasQuestHoldsWhileThePlayerHoldsTheQuest()
	{
		StartInDungeon();
		MapEvent held = Event("Held", Set("held", "yes"));
		Condition<HasQuest>(held, "Holds The Ghoul Quest", false).quest = Quest.LoadQuest("The Cellar Ghoul");
		Assert.False(Check(held));
		QuestLogic.instance.AddQuest(Quest.LoadQuest("The Cellar Ghoul"));
		Assert.True(Check(held));
		Assert.Equal("yes", Meta.GetVariable("held"));
	}

	[Fact]
	public void ActionsRunInTurnAndTheEventEndsOnceEvenWithSubActionsBlockedMovesOrNoActions()
	{
		StartInDungeon();
		// root is set directly here because the Wait action is made before any Event call.
		Wait wait = Levels.Action<Wait>(root = new GameObject("Test Events"), "Wait");
		wait.delay = 1;
		MapEvent timed = Event("Timed", wait, Set("step", "after wait"));
		Assert.True(Check(timed));
		// Half a second into the one-second wait, the event still runs and step is empty. By 1.5
		// seconds the Set has run and the event has ended once.
		Host.Run("wait 0.5");
		Assert.True(Meta.eventRunning);
		Assert.Equal("", Meta.GetVariable("step"));
		Host.Run("wait 1");
		Assert.Equal("after wait", Meta.GetVariable("step"));
		Assert.False(Meta.eventRunning);
		Assert.Equal(1, done);
		// No cloned action objects outlive the event.
		Assert.DoesNotContain(Engine.AllObjects(), o => o.name.EndsWith("(Clone)") && o.GetComponent<MapAction>() != null);

		// An event with no actions still runs and finishes at once.
		Assert.True(Check(Event("Nothing To Do")));
		Assert.Equal(2, done);
		Assert.False(Meta.eventRunning);

		MoveEntity intoWall = Levels.Action<MoveEntity>(root, "Into The Wall");
		intoWall.x = 1;
		// A move blocked by the wall must not stop the Set after it, and the event still finishes.
		Check(Event("Blocked", intoWall, Set("moved", "tried")));
		Host.Run("wait 1");
		Assert.Equal("tried", Meta.GetVariable("moved"));
		Assert.Equal(3, done);
	}

	[Fact]
	public void AOnceOnlyTileEventIsUsedUpOnlyWhenItRuns()
	{
		StartInDungeon();
		MapEvent once = Event("Once", Set("count", "1"));
		// A disposable event with the condition ready=yes. Stepping onto (4,12) before ready is
		// set runs nothing and does not use the event up. After ready is set it runs once, and the
		// third step runs it no more.
		once.disposable = true;
		Test(once, "ready", "yes", false);
		TilemapLogic.Instance.GetTileAt(new Vector2(4, 12)).mapEvent = once;
		Run("press Down", "wait 1", "press Up", "wait 1");
		Assert.Equal("", Meta.GetVariable("count"));
		Meta.SetVariable("ready", "yes");
		Run("press Down", "wait 1", "press Up", "wait 1");
		Assert.Equal(1, Count("End event: Once"));
		Run("press Down", "wait 1", "press Up", "wait 1");
		Assert.Equal(1, Count("End event: Once"));
		Assert.Equal(new Vector2(5, 12), PlayerAt());
	}

	[Fact]
	public void AKillCountsForEveryKillQuestOfItsClassUpToTheQuantity()
	{
		StartInDungeon();
		Quest twoRats = new GameObject("Two Rats").AddComponent<Quest>();
		twoRats.type = QuestType.KillEnemy;
		twoRats.targetType = "Ghoul";
		twoRats.quantity = 2;
		twoRats.xpReward = 10;
		QuestLogic.instance.AddQuest(Quest.LoadQuest("The Cellar Ghoul"));
		QuestLogic.instance.AddQuest(twoRats);
		// Adding the same quest twice leaves two quests in the list, not three.
		QuestLogic.instance.AddQuest(twoRats);
		Assert.Equal(2, QuestLogic.instance.quests.Length);
		GameObject body = new GameObject("Rat");
		body.SetActiveRecursively(false);
		MapEntity rat = body.AddComponent<MapEntity>();
		rat.entityClass = "Ghoul";
		// Two MapEntity components on one inactive object give a Ghoul kill and a Bat kill.
		MapEntity bat = body.AddComponent<MapEntity>();
		bat.entityClass = "Bat";

		// A Bat kill matches neither quest.
		QuestLogic.instance.EnemyKilled(bat);
		Assert.Equal(2, QuestLogic.instance.quests.Length);
		// One Ghoul kill completes The Cellar Ghoul and brings twoRats to 1 of 2, and the second
		// kill completes it.
		QuestLogic.instance.EnemyKilled(rat);
		Assert.Contains("Show notice: Quest Completed: The Cellar Ghoul", log);
		Assert.Equal(new[] { twoRats }, QuestLogic.instance.quests);
		Assert.Equal(1, twoRats.progress);
		QuestLogic.instance.EnemyKilled(rat);
		Assert.Contains("Show notice: Quest Completed: Two Rats", log);
		Assert.Empty(QuestLogic.instance.quests);
		// 35 XP: twoRats' 10 plus 25 from The Cellar Ghoul.
		Assert.Equal(35, PlayerLogic.Instance.experience);
	}
}
