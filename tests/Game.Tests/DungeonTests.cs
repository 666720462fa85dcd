using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Into the dungeon: the loading screen, the intro, the levels and exploring them, from the main menu as a player would.
public class DungeonTests : GameTest
{
	/// <summary>
	/// Levels.seed is static, so a seed set by one test would otherwise shape the generated levels
	/// of the next.
	/// </summary>
	public override void Dispose()
	{
		Levels.seed = 0;
		base.Dispose();
	}

	// From the main menu through New Game and the intro (skipped) into dungeon-1.
	void EnterDungeon()
	{
		Host.Start(data, log.Add);
		// The intro runs during "wait 2" and Escape skips it; "wait 4" lets dungeon-1 load before
		// the test goes on.
		Run("wait 1", "tap New Game", "wait 1", "tap Slot 1", "wait 1", "type Rose Aria", "tap Play", "wait 2", "key Escape", "wait 4");
	}

	/// <summary>
	/// Each printed line is one row, so the assertions index a row and then a column.
	/// </summary>
	List<string> Map()
	{
		return Shown("map");
	}

	[Fact]
	public void TheLoadingScreenStaysUpUntilTheLevelRuns()
	{
		Host.Start(data, log.Add);
		Run("wait 1", "tap New Game", "wait 1", "tap Slot 1", "wait 1", "type Rose Aria", "tap Play");
		// The test polls frame by frame because a fixed wait could already be past LoadLevel when
		// the assertion runs.
		while (Application.loadedLevelName != "LoadLevel")
			Host.Frames(1);
		// One frame into LoadLevel, the loading screen must already be up.
		Host.Frames(1);
		Assert.True(Meta.loadingScreenVisible);
		Run("wait 1");
		Assert.False(Meta.loadingScreenVisible);
		// LoadLevel loads the level it was sent to. For a new game, that is the intro.
		Assert.Equal(Meta.nextLevel, Application.loadedLevelName);
		Assert.Equal("game-intro", Application.loadedLevelName);
	}

	[Fact]
	public void TheIntroWaitsForATapAndEscapeSkipsToTheLevel()
	{
		Host.Start(data, log.Add);
		Run("wait 1", "tap New Game", "wait 1", "tap Slot 1", "wait 1", "type Rose Aria", "tap Play", "wait 2");
		Assert.Contains("  text MainText: The old city sleeps above a maze of cellars and vaults. (y 0)", Screen());
		Run("wait 3");
		Assert.Contains("  text MainText: Something stirs in the dark below. (y 0)", Screen());
		Run("wait 3");
		// Six seconds on with no input, the intro is still running, so it waits for a tap rather
		// than a timer.
		Assert.Equal("game-intro", Application.loadedLevelName);
		Run("press Accept", "wait 1", "key Escape", "wait 4");
		Assert.Equal("dungeon-1", Application.loadedLevelName);
		Assert.True(PlayerLogic.Instance.gameObject.active);
		Assert.StartsWith("#@.N#", Map()[1]);
	}

	// The tiles of the level whose event leads out of it.
	static List<Vector2> Exits(TilemapLogic map)
	{
		List<Vector2> exits = new List<Vector2>();
		// Tiles are scanned column by column, so exits come out ordered by x and then by y.
		for (int x = 0; x < map.Width; x++)
			for (int y = 0; y < map.Height; y++)
			{
				Tile tile = map.GetTileAt(new Vector2(x, y));
				// Tiles without an event are skipped. A tile counts if any of its event's actions
				// is ExitLevel.
				if (tile != null && tile.mapEvent != null && tile.mapEvent.actions.Any(a => a is ExitLevel))
					exits.Add(new Vector2(x, y));
			}
		return exits;
	}

	// A few seeds of each generator, among them those that once broke its level (grid: an exception, no start exit;
	// BSP: corridors that stopped short, an exit left at (0,0)). A generated level is saved on entry, so each seed's
	// save is dropped first and the level is built anew.
	[Theory]
	[InlineData("dungeon-2", new[] { 1, 9, 41, 66, 78, 113, 170 })]
	[InlineData("dungeon-3", new[] { 1, 9, 13, 25, 56, 80, 83, 116, 143, 344, 347, 391, 392 })]
	[InlineData("dungeon-4", new[] { 1, 2, 3 })]
	[InlineData("dungeon-5", new[] { 1, 2, 3 })]
	public void EachGeneratorBuildsALevelWhoseStartReachesItsExit(string level, int[] seeds)
	{
		EnterDungeon();
		HashSet<string> built = new HashSet<string>();
		foreach (int seed in seeds)
		{
			Meta.RemoveFromSaved(level);
			Levels.seed = seed;
			// Only log lines after this mark are searched, so an earlier seed's exception is not
			// blamed on this one.
			int from = log.Count;
			Run("level " + level);
			// The load gets at most 300 frames. A level that never loads fails at the next
			// assertion.
			for (int frame = 0; frame < 300 && Application.loadedLevelName != level; frame++)
				Host.Frames(1);
			Assert.Equal(level, Application.loadedLevelName);
			string thrown = log.Skip(from).FirstOrDefault(l => l.Contains("Exception"));
			Assert.True(thrown == null, level + " seed " + seed + ": " + thrown); // before the turns go on in a broken level
			Run("wait 3");
			// This catches what the turns in the level throw during "wait 3".
			thrown = log.Skip(from).FirstOrDefault(l => l.Contains("Exception"));
			Assert.True(thrown == null, level + " seed " + seed + ": " + thrown);
			TilemapLogic map = TilemapLogic.Instance;
			built.Add(map.randomLevelString);
			List<Vector2> exits = Exits(map);
			// Exactly two exit tiles are expected: the one at the start and the one out of the
			// level.
			Assert.True(exits.Count == 2, level + " seed " + seed + ": " + exits.Count + " exits");
			Assert.True(map.GetComponent<RandomDungeon>().isLevelOk, level + " seed " + seed + ": not ok");
			// Inactive children are included, so no interactive entity on the way decides whether
			// a path is found.
			foreach (InteractiveEntity opened in map.GetComponentsInChildren(typeof(InteractiveEntity), true))
				opened.Deactivate();
			// FindPath gives null when the start cannot reach the exit.
			Assert.True(map.FindPath(exits[0], exits[1]) != null, level + " seed " + seed + ": no path from start to exit");
		}
		Assert.Equal(seeds.Length, built.Count); // each seed its own level, none the save of another
	}

	// Through dungeon-5's end into dungeon-6, where the player is saved (back to the main menu, then Continue), and back
	// into dungeon-5: he stands by the exit that he took (at the end set's spawn point), not at the start. Without the save
	// in dungeon-6, the one made at the exit would put him back on the exit tile itself.
	[Fact]
	public void ComingBackFromDungeon6PutsThePlayerByDungeon5sExit()
	{
		EnterDungeon();
		// A fixed seed fixes dungeon-5's layout, so the exit tile is the same after coming back.
		Levels.seed = 1;
		Run("level dungeon-5", "wait 3");
		Tile end = TilemapLogic.Instance.GetComponentsInChildren<Tile>().First(t => t.mapEvent != null && t.mapEvent.param == "dungeon-6");
		Vector2 exit = new Vector2(end.x, end.y);
		// The start lies more than 3 away from the exit. Otherwise the last check could pass with
		// the player back at the start.
		Assert.True(Vector2.Distance(PlayerLogic.Instance.entity.Position, exit) > 3);
		// The player is put on the exit tile and its event is run as stepping on it would run it.
		PlayerLogic.Instance.entity.MoveToPosition(exit);
		end.RunEvent(PlayerLogic.Instance.entity);
		// Going through the main menu and Continue reloads the player from the save made in
		// dungeon-6.
		Run("wait 6", "key Escape", "wait 2", "tap Main Menu", "wait 3", "tap Continue", "wait 1", "tap Slot 1", "wait 6");
		Assert.Equal("dungeon-6", Application.loadedLevelName);
		Run("level dungeon-5", "wait 3");
		Assert.Equal("dungeon-5", Application.loadedLevelName);
		float distance = Vector2.Distance(PlayerLogic.Instance.entity.Position, exit);
		// Above 0 means not on the exit tile itself. Below 3 means beside it, which rules out the
		// start.
		Assert.True(distance > 0 && distance < 3, "player at " + PlayerLogic.Instance.entity.Position + ", exit at " + exit);
	}

	[Fact]
	public void ExploringOpensDoorsTheLockedDoorWantsTheKeyFromTheChest()
	{
		EnterDungeon();
		Run("press Down", "wait 1", "press Right", "wait 1", "press Right", "wait 1", "press Right", "wait 2");
		Assert.StartsWith("#..@/...B#", Map()[2]);
		Run("press Right", "wait 1", "press Right", "wait 1", "press Down", "wait 1", "press Down", "wait 2");
		Assert.StartsWith("#####D####", Map()[4]);
		// Nothing is looted before the chest is reached.
		Assert.DoesNotContain(log, l => l.StartsWith("Loot:"));
		Run("press Up", "wait 1", "press Left", "wait 1", "press Left", "wait 1", "press Left", "wait 1", "press Down", "wait 3");
		Assert.Contains("Loot: Cellar Key", log);
		Assert.Equal(5, PlayerLogic.Instance.gold);
		Assert.StartsWith("#T..#", Map()[3]);
		Run("press Right", "wait 1", "press Right", "wait 1", "press Right", "wait 1", "press Down", "wait 1", "press Down", "wait 2");
		// The key is used when the player walks into the locked door. Accept closes the dialogue.
		Assert.Contains("  text DialogueText: The cellar key turns with a screech. (y -220)", Screen());
		Run("press Accept", "wait 2");
		List<string> map = Map();
		Assert.StartsWith("#####/####", map[4]);
		Assert.Equal('E', map[5][7]);
	}

	// The door that slams behind the player in the cellar rumble opens forwards again.
	[Fact]
	public void TheDoorThatSlamsInTheRumbleOpensForwardsAgain()
	{
		EnterDungeon();
		Run("press Right", "wait 1", "press Right", "wait 2", "press Accept", "wait 1", "press Accept", "wait 1", "press Accept", "wait 2",
			"press Down", "wait 1", "press Down", "wait 2", "press Right", "wait 1", "press Right", "wait 2", "press Right", "wait 1", "press Right", "wait 1", "press Up", "wait 3",
			"press Accept", "wait 1", "press Accept", "wait 2", "press Down", "wait 1", "press Left", "wait 0.1");
		// After 0.1 s the door's animation is still playing. A speed of 1 is forward playback.
		Door door = GameObject.Find("Door 1").GetComponent<Door>();
		Assert.False(door.isActive);
		Assert.Equal(1f, door.animation["Take 001"].speed);
	}

	// An entity that was cloned in play is saved under the engine's clone name, and Continue makes it again from the level's list.
	[Fact]
	public void ASavedCloneIsMadeAgainFromTheLevelsList()
	{
		EnterDungeon();
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Ghost"), new Vector3(4, 0, 1), Quaternion.identity);
		Run("wait 1", "key Escape", "wait 2", "tap Main Menu", "wait 3", "tap Continue", "wait 1", "tap Slot 1", "wait 6");
		Assert.Equal("dungeon-1", Application.loadedLevelName);
		Assert.Contains(Engine.AllObjects(), o => o.name == "Ghost #0");
	}

	// A spot with no free floor around it has no random tile to give.
	[Fact]
	public void NoRandomWalkableTileFarFromTheMap()
	{
		EnterDungeon();
		// A point far outside the map gives null rather than a tile or an exception.
		Assert.Null(TilemapLogic.Instance.GetRandomWalkableTile(new Vector3(100, 0, 100)));
	}
}
