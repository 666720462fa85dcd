/*
 * Plays whole games through the host and compares the map, player, quests and save keys before and
 * after. The games cover new games in numbered slots, the in-game menu, Save, Main Menu and
 * Continue, game over with Restart or Load, and changing level. The scripted paths are
 * press-and-wait sequences that only hold from where NewGame or the previous path leaves the
 * player. Where no script step would do it, tests call the game's singletons directly to hurt,
 * reward or kill the player or to add quests and items. Save keys end in the zero-based slot
 * index, and a level's keys also carry the level name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Saving and loading in the game, the in-game menu and the HUD, played from the main menu through the host's scenes.
public class SavingTests : GameTest
{
	// From the spawn: the lever, the chest with the key, the first door; the player stops before the open door.
	static readonly string[] lootAndOpen =
	{
		"press Down", "wait 1", "press Down", "wait 2", "press Accept", "wait 2", "press Right", "wait 1", "press Down", "wait 3",
		"press Right", "wait 1", "press Right", "wait 2"
	};

	// From there: through the first door, the locked door (the key turns in it) and along the corridor onto the exit.
	static readonly string[] toExit =
	{
		"press Right", "wait 1", "press Right", "wait 1", "press Down", "wait 1", "press Down", "wait 2", "press Accept", "wait 2",
		"press Down", "wait 1", "press Down", "wait 1", "press Right", "wait 1"
	};

	/// <summary>
	/// Clearing log matters here because several tests count or search log lines after a second
	/// Start.
	/// </summary>
	void Start()
	{
		log.Clear();
		Host.Start(data, log.Add);
		Host.Run("wait 1");
	}

	/// <summary>
	/// After Play, Escape passes the intro, and the four-second wait lets dungeon-1 load before the
	/// next path starts. The checkbox is tapped only when tutorials is false, which stores
	/// tutorials off for the slot.
	/// </summary>
	void NewGame(int slot, string name, bool tutorials = true)
	{
		Run("tap New Game", "wait 1", "tap Slot " + slot, "wait 1", "type Rose " + name);
		if (!tutorials)
			Run("tap CreateChar.checkbox");
		Run("tap Play", "wait 2", "key Escape", "wait 4");
	}

	void ToMainMenu()
	{
		// Escape opens the in-game menu, whose Main Menu button loads the menu scene in three
		// seconds.
		Run("key Escape", "wait 2", "tap Main Menu", "wait 3");
	}

	void Continue(int slot)
	{
		// Six seconds cover the load of the slot's level before the test inspects it.
		Run("tap Continue", "wait 1", "tap Slot " + slot, "wait 6");
	}

	// To the hermit, and through his offer: his two quests.
	static readonly string[] takeQuests = { "press Right", "wait 1", "press Right", "wait 2", "press Accept", "wait 1", "press Accept", "wait 1", "press Accept", "wait 2" };

	void Die()
	{
		PlayerLogic.Instance.entity.Die(); // as the KillPlayer map action does
		// The wait gives the game-over panel time to show before Restart or Load is tapped.
		Run("wait 6");
	}

	static List<string> LogLines()
	{
		// Reads the HUD log as the text of each visible UIListItem, in the order AllObjects
		// returns them. A test that adds several lines sorts them before comparing.
		return Engine.AllObjects().Where(o => o.GetComponent<UIListItem>() != null && o.GetComponent<UIListItem>().IsVisible())
			.Select(o => o.GetComponent<UIListItem>().Text).ToList();
	}

	[Fact]
	public void TheInGameMenuOpensClosesSavesAndKeepsItsOptions()
	{
		Start();
		NewGame(1, "Aria");
		// A click at this screen point opens the in-game menu, as the Main panel check shows.
		Run("click 1248 690", "wait 2");
		Assert.Contains("panel Main", Shown("screen"));
		Run("key Escape", "wait 2");
		List<string> screen = Shown("screen");
		Assert.DoesNotContain("panel Main", screen);
		Assert.Contains(screen, l => l.StartsWith("  hud ") && l.Contains("healthbar"));
		Run("key Escape", "wait 2", "tap Options", "wait 1", "tap Game Options", "wait 1", "tap FastRolls", "tap Gore");
		// Options are written to PlayerPrefs at once. The defaults passed (0 and 1) are the
		// opposite of the expected values, so an unwritten key fails.
		Assert.Equal(1, PlayerPrefs.GetInt("fastDice", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("gore", 1));
		Run("tap Back", "wait 1", "tap Audio Options", "wait 1", "slide Volume 0.5", "slide MusicVolume 0.25");
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("volume", 1));
		// MusicVolume, not Volume, sets the camera's audio volume.
		Assert.Equal(0.25f, Camera.main.audio.volume);
		Run("tap Back", "wait 1", "tap Back", "wait 1", "tap Resume", "wait 2");
		Assert.DoesNotContain("panel Options", Shown("screen"));
		Run("key Escape", "wait 2", "tap Save", "wait 2");
		Assert.Contains("Progress saved", log);
		Assert.DoesNotContain("panel Main", Shown("screen"));
		ToMainMenu();
		// The settings are read back after the menu scene has loaded, so they outlast the level.
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.True(Settings.fastDice);
		Assert.False(Settings.gore);
	}

	[Fact]
	public void ContinueRestoresTheLevelAndThePlayerOfTheSlotChosen()
	{
		Start();
		NewGame(1, "Aria");
		List<string> fresh = Shown("map");
		Run(lootAndOpen);
		// 10 melee damage against 30 HP leaves 20, which Continue must restore.
		PlayerLogic.Instance.sheet.OnAttack(null, AttackType.Melee, 0, 10, 0, null);
		PlayerLogic.Instance.AwardXP(25);
		QuestLogic.instance.AddQuest(Quest.LoadQuest("The Lost Ring"));
		List<string> left = Shown("map");
		Vector2 place = PlayerLogic.Instance.entity.Position;
		ToMainMenu();
		// Slot 2 is played between leaving slot 1 and continuing it. The checks after Continue(1)
		// show that each slot keeps its own level and player.
		NewGame(2, "Brom");
		ToMainMenu();
		Start();
		Continue(1);
		Assert.Equal(left, Shown("map"));
		Assert.Equal(place, PlayerLogic.Instance.entity.Position);
		Assert.Equal(20, PlayerLogic.Instance.sheet.GetHP());
		Assert.Equal(25, PlayerLogic.Instance.experience);
		Assert.Equal(5, PlayerLogic.Instance.gold);
		Assert.Equal(new[] { "Sword", "Crossbow", "Healing Potion", "Mana Potion", "Cellar Key" }, PlayerLogic.Instance.sheet.inventory.Select(i => i.name));
		Assert.Equal(new[] { "The Lost Ring" }, QuestLogic.instance.quests.Select(q => q.name));
		ToMainMenu();
		Continue(2);
		// Slot 2 never ran lootAndOpen, so its map matches a fresh game, with no gold and no key.
		Assert.Equal(fresh, Shown("map"));
		Assert.Equal(0, PlayerLogic.Instance.gold);
		Assert.DoesNotContain(PlayerLogic.Instance.sheet.inventory, i => i != null && i.name == "Cellar Key");
	}

	[Fact]
	public void GameOverRestartsTheLevelFromItsStartAndLoadGoesBackToTheSave()
	{
		Start();
		NewGame(1, "Aria");
		List<string> start = Shown("map");
		Run(lootAndOpen);
		Die();
		Assert.Contains("panel GameOver", Shown("screen"));
		// dead is 1 while the GameOver panel shows and 0 after Restart. Each default differs from
		// the expected value, so a missing key fails.
		Assert.Equal(1, Meta.GetSavedInt("dead", 0));
		Run("tap Restart", "wait 6");
		Assert.True(Meta.restarted);
		Assert.Equal(0, Meta.GetSavedInt("dead", 1));
		// Restart goes back to the level's start, not to a save: the map and gold match a fresh
		// game.
		Assert.Equal(start, Shown("map"));
		Assert.Equal(0, PlayerLogic.Instance.gold);
		Run(lootAndOpen);
		// Save snapshots the looted state, so after a second death, Load returns to it with 5
		// gold.
		Run("key Escape", "wait 2", "tap Save", "wait 2");
		List<string> saved = Shown("map");
		Die();
		Run("tap Load", "wait 6");
		Assert.Equal(saved, Shown("map"));
		Assert.Equal(5, PlayerLogic.Instance.gold);
	}

	// The story's state belongs to the game: after Restart and in a new game over the slot the hermit offers his quests
	// again and calls up the ghost, and the quests window shows each one's objective and no progress of the game before.
	[Fact]
	public void RestartAndANewGameOverTheSlotStartTheHermitsQuestsAfresh()
	{
		Start();
		NewGame(1, "Aria");
		Run(takeQuests);
		// Giving the ring directly completes The Lost Ring at once.
		PlayerLogic.Instance.sheet.AddToInventory(Item.LoadItem(ItemSlot.Other, "Silver Ring"));
		Assert.Contains("Show notice: Quest Completed: The Lost Ring", log);
		Die();
		Run("tap Restart", "wait 6");
		Run(takeQuests);
		// The ghost appears again after Restart, so the hermit's offer ran afresh.
		Assert.Contains(EntitiesLogic.Instance.GetAll(), e => e.name == "Ghost");
		ToMainMenu();
		Run("tap New Game", "wait 1", "tap Slot 1", "wait 1", "tap Accept", "wait 1", "type Rose Cara", "tap Play", "wait 2", "key Escape", "wait 4");
		Run(takeQuests);
		// Three Hermit Offer endings: the first game, the one after Restart, and the new game over
		// slot 1.
		Assert.Equal(3, log.Count(l => l == "End event: Hermit Offer"));
		Run("press Quests", "wait 1");
		List<string> screen = Shown("screen");
		// 0/1 in both objectives shows that no progress carried over from the earlier game.
		Assert.Contains("  text The Cellar Ghoul: The Cellar Ghoul: Kill the ghoul behind the door by the barrel. 0/1 (y 200)", screen);
		Assert.Contains("  text The Lost Ring: The Lost Ring: Bring back the silver ring from the ghost. 0/1 (y 160)", screen);
	}

	// The hooded figure (a bone shaman that shows no health bar until it turns on the player) has none after Continue either.
	[Fact]
	public void TheHoodedFigureHasNoHealthBarAfterContinue()
	{
		Start();
		NewGame(1, "Aria");
		// Walks into the ghoul's room, where the ghoul's bar shows full and the bone shaman has
		// none.
		Run("press Down", "wait 1", "press Right", "wait 1", "press Down", "wait 2", "press Right", "wait 1", "press Right", "wait 2");
		Run("press Right", "wait 1", "press Right", "wait 1", "press Right", "wait 1", "press Right", "wait 1", "press Down", "wait 1");
		Run("press Right", "wait 1", "press Right", "wait 2");
		Assert.Contains("  bar Ghoul: 12/12", Shown("screen"));
		ToMainMenu();
		Continue(1);
		List<string> screen = Shown("screen");
		Assert.Contains("  bar Ghoul: 12/12", screen);
		Assert.DoesNotContain(screen, l => l.StartsWith("  bar Bone Shaman"));
	}

	[Fact]
	public void LeavingByTheExitAndComingBackFindsTheLevelAsLeft()
	{
		Start();
		NewGame(1, "Aria");
		Run(lootAndOpen);
		Run(toExit);
		List<string> left = Shown("map");
		// Stepping onto the exit loads dungeon-2 within the eight-second wait.
		Run("press Right", "wait 8");
		Assert.Equal("dungeon-2", Application.loadedLevelName);
		RandomDungeon dungeon = TilemapLogic.Instance.GetComponent<RandomDungeon>();
		PlayerLogic.Instance.entity.MoveTo(Toolbox.ParseCoords(dungeon.GetLevelStart())); // onto the start tile, back to dungeon-1
		Run("wait 8");
		Assert.Equal("dungeon-1", Application.loadedLevelName);
		// Each @ is turned into a dot on both sides before comparing, so an @ in either listing is
		// not counted.
		Assert.Equal(left.Select(l => l.Replace('@', '.')), Shown("map").Select(l => l.Replace('@', '.')));
		Assert.Equal(5, PlayerLogic.Instance.gold);
	}

	[Fact]
	public void TheHudQueuesNoticesAndLogsEachTutorialOnce()
	{
		Start();
		NewGame(1, "Aria");
		// The loop samples the notice once a second for 16 seconds and records each new text once.
		// The result is the order of display: the level's own notice, then the two queued here.
		Floaters.instance.CreateStatic("First", Color.white);
		Floaters.instance.CreateStatic("Second", Color.white);
		SpriteText notice = UIParser.instance.GetText("NoticeText");
		List<string> shown = new List<string>();
		for (int i = 0; i < 16; i++)
		{
			if (notice.IsVisible() && !shown.Contains(notice.Text))
				shown.Add(notice.Text);
			Run("wait 1");
		}
		Assert.Equal(new[] { "The Cellar", "First", "Second" }, shown);
		// The movement tutorial is logged once, and moving right and left afterwards must not log
		// it again.
		string tutorial = "Move with the arrow keys, or click a tile to walk there.";
		Assert.Equal(new[] { tutorial }, LogLines());
		Run("press Right", "wait 1", "press Left", "wait 2");
		Assert.Equal(new[] { tutorial }, LogLines());
		for (int i = 1; i <= 3; i++)
		{
			// The HUD log's order is not the order the lines were added in, so the check sorts
			// them.
			IngameUI.instance.Log("Line " + i);
			Run("frames 2");
		}
		Assert.Equal(new[] { "Line 1", "Line 2", "Line 3" }, LogLines().OrderBy(l => l));
	}

	[Fact]
	public void FloatersRiseAndFadeAndTheBarsFollowThePlayer()
	{
		Start();
		NewGame(1, "Aria");
		Run("wait 6");
		GUISprite health = GUISpriteUI.instance.sprites.First(s => s.name == "healthbar");
		GUISprite xp = GUISpriteUI.instance.sprites.First(s => s.name == "experiencebar");
		float fullHealth = health.height;
		Assert.Equal(0f, xp.width);
		PlayerLogic.Instance.sheet.OnAttack(null, AttackType.Melee, 0, 25, 0, null);
		PlayerLogic.Instance.AwardXP(25);
		// 25 damage against 30 HP leaves 5, so the bar's height drops to 5/30 of full, checked to
		// three decimal places.
		Assert.Equal(fullHealth * 5 / 30, health.height, 3);
		Assert.Equal(100f, xp.width); // half the 200-pixel bar: 25 of the 50 XP to level 2
		// Low health shows the Fullscreen Panel, and recovering 25 HP hides it.
		Assert.Contains("panel Fullscreen Panel", Shown("screen"));
		Run("frames 15");
		// The damage floater's text is 25. Over 20 frames its screen y falls and its tint alpha
		// drops, and two seconds later it is inactive.
		SpriteText floater = Engine.AllObjects().Select(o => o.GetComponent<SpriteText>()).First(t => t != null && t.Text == "25");
		float y = floater.screenPos.y, alpha = floater.renderer.material.GetColor("_TintColor").a;
		Run("frames 20");
		Assert.True(floater.screenPos.y < y);
		Assert.True(floater.renderer.material.GetColor("_TintColor").a < alpha);
		Run("wait 2");
		Assert.False(floater.gameObject.active);
		PlayerLogic.Instance.sheet.RecoverHP(25);
		Assert.DoesNotContain("panel Fullscreen Panel", Shown("screen"));
	}

	[Fact]
	public void AFloaterFadesOutOnceItsTimeIsUp()
	{
		Start();
		GameObject go = new GameObject("Floater");
		go.AddComponent<GUIText>();
		go.AddComponent<GUITexture>();
		FloaterLogic floater = go.AddComponent<FloaterLogic>();
		// floatTime sets how long the floater stays before its fade begins.
		floater.floatTime = 0.5f;
		floater.Create("Hit", Color.white);
		Run("frames 50"); // its half second, then half of its one-second fade
		// Alpha near 0.5 is halfway through the fade. 30 more frames, 80 in all, pass the 1.5
		// seconds, and the object is destroyed, which Unity's == reports as null.
		Assert.InRange(go.GetComponent<GUIText>().material.color.a, 0.45f, 0.55f);
		Run("frames 30");
		Assert.True(go == null);
	}

	[Fact]
	public void AManaBarOfFewerDotsThanTheStartingManaShowsItsMaximum()
	{
		Start();
		ManaBar bar = null;
		Engine.Build(() =>
		{
			bar = new GameObject("Mana Bar").AddComponent<ManaBar>();
			bar.gameObject.AddComponent<GUITexture>();
			bar.manaDot = new Texture2D(4, 4);
			// maxMana 3 is below the starting mana, so the bar's mana comes out as 3.
			bar.maxMana = 3;
		});
		Assert.Equal(3, bar.mana);
	}

	// The save rules: every key carries the slot, a level's keys its name; Save snapshots the level and the variables
	// that game over goes back to; the shown tutorials belong to the slot's game.
	[Fact]
	public void EachSlotKeepsItsGameAndALevelItsStateUnderItsName()
	{
		Start();
		NewGame(1, "Aria");
		ToMainMenu();
		NewGame(2, "Brom");
		Run(lootAndOpen);
		GameObject events = new GameObject("Test Events");
		// A permanent RemoveEntity runs through an event in slot 2's game, so the barrel's removal
		// is stored under levelSave_removables_dungeon-1_1.
		RemoveEntity remove = Levels.Action<RemoveEntity>(events, "Remove Barrel");
		remove.target = "Barrel";
		remove.removePermanently = true;
		Levels.Event(events, "Remove Event", remove).Check(PlayerLogic.Instance.entity, null);
		// quit ends the run, after which default.sav holds what both slots wrote.
		Run("frames 2", "quit");
		Hashtable saved = SaveGame.LoadFromFile("default.sav");
		Assert.Equal("Barrel", saved["levelSave_removables_dungeon-1_1"]);
		Assert.Contains("dungeon-1", Toolbox.ParseList((string)saved["savedLevels_1"]));
		// Slot 1 never opened the doors and slot 2 did, so their door keys for dungeon-1 differ.
		Assert.NotEqual(saved["levelSave_levelDoors_dungeon-1_0"], saved["levelSave_levelDoors_dungeon-1_1"]);
		Assert.Contains("gold=0", (string)saved["playerData_0"]);
		Assert.Contains("gold=5", (string)saved["playerData_1"]);
		Start();
		Continue(2);
		Assert.Null(GameObject.Find("Barrel"));
		Assert.DoesNotContain(Shown("map"), l => l.Contains("P"));
	}

	[Fact]
	public void SaveTakesTheSnapshotThatGameOverGoesBackTo()
	{
		Start();
		NewGame(1, "Aria");
		// The snapshot taken at the new game holds storyPhase 0. Save replaces it with 2, and
		// Restart after dying at phase 3 brings back 2.
		Assert.Contains("storyPhase=0??", SaveGame.GetString("savedVariables_0"));
		Meta.storyPhase = 2;
		Run(lootAndOpen);
		Run("key Escape", "wait 2", "tap Save", "wait 2");
		Assert.Contains("storyPhase=2??", SaveGame.GetString("savedVariables_0"));
		Assert.Contains("Position=" + PlayerLogic.Instance.entity.Position.x, SaveGame.GetString("playerLevelSave_0"));
		// Save fills the slot's temporary door key but leaves the level's own levelSave key empty.
		Assert.NotEqual("", SaveGame.GetString("levelTemp_doors_0"));
		Assert.Equal("", SaveGame.GetString("levelSave_levelDoors_dungeon-1_0"));
		Meta.storyPhase = 3;
		Die();
		Run("tap Restart", "wait 6");
		Assert.Equal(2, Meta.storyPhase);
	}

	[Fact]
	public void ShownTutorialsAreSavedWithTheSlotsGame()
	{
		Start();
		NewGame(1, "Aria");
		// Slot 1 records the movement tutorial. Slot 2, made with tutorials off, logs none and
		// records an empty list.
		Assert.Equal("TUTORIAL_MOVEMENT", Meta.GetSavedString("tutorials", ""));
		ToMainMenu();
		NewGame(2, "Brom", false);
		Assert.Empty(LogLines());
		Assert.Equal("", Meta.GetSavedString("tutorials", ""));
		ToMainMenu();
		Start();
		Continue(1);
		// Back in slot 1 the movement tutorial is not shown again, since the slot's list came back
		// with Continue.
		Run("press Right", "wait 1", "press Left", "wait 2");
		Assert.Empty(LogLines());
		ToMainMenu();
		NewGame(3, "Cole");
		// Slot 3 sees the quest tutorial first, yet slot 1 still sees it on its own first quests,
		// so shown tutorials are not shared between slots.
		Run(takeQuests);
		ToMainMenu();
		Continue(1);
		Run(takeQuests);
		Assert.Contains("Quests are given by the people you meet. Finish them for experience.", LogLines());
		ToMainMenu();
		// A new game over slot 1 starts with the list empty again, and only the movement tutorial
		// shows.
		Run("tap New Game", "wait 1", "tap Slot 1", "wait 1", "tap Accept", "wait 1", "type Rose Cara", "tap Play", "wait 2", "key Escape", "wait 4");
		Assert.Single(LogLines());
	}
}
