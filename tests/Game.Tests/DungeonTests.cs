using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Into the dungeon: the loading screen, the intro, the levels and exploring them, from the main menu as a player would.
public class DungeonTests : GameTest
{
	public override void Dispose()
	{
		Levels.seed = 0;
		base.Dispose();
	}

	// From the main menu through New Game and the intro (skipped) into dungeon-1.
	void EnterDungeon()
	{
		Host.Start(data, log.Add);
		Run("wait 1", "tap New Game", "wait 1", "tap Slot 1", "wait 1", "type Rose Aria", "tap Play", "wait 2", "key Escape", "wait 4");
	}

	List<string> Map()
	{
		return Shown("map");
	}

	[Fact]
	public void TheLoadingScreenStaysUpUntilTheLevelRuns()
	{
		Host.Start(data, log.Add);
		Run("wait 1", "tap New Game", "wait 1", "tap Slot 1", "wait 1", "type Rose Aria", "tap Play");
		while (Application.loadedLevelName != "LoadLevel")
			Host.Frames(1);
		Host.Frames(1);
		Assert.True(Meta.loadingScreenVisible);
		Run("wait 1");
		Assert.False(Meta.loadingScreenVisible);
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
		Assert.Equal("game-intro", Application.loadedLevelName);
		Run("press Accept", "wait 1", "key Escape", "wait 4");
		Assert.Equal("dungeon-1", Application.loadedLevelName);
		Assert.True(PlayerLogic.Instance.gameObject.active);
		Assert.StartsWith("#@.N#", Map()[1]);
	}

	[Fact]
	public void EachGeneratorBuildsALevelWhoseStartReachesItsExit()
	{
		EnterDungeon();
		foreach (string level in new[] { "dungeon-2", "dungeon-3", "dungeon-4", "dungeon-5" })
		{
			for (int seed = 1; seed <= 12; seed++)
			{
				Levels.seed = seed;
				Run("level " + level, "wait 3");
				TilemapLogic map = TilemapLogic.Instance;
				Assert.Equal(level, Application.loadedLevelName);
				List<Vector2> exits = new List<Vector2>();
				for (int x = 0; x < map.Width; x++)
					for (int y = 0; y < map.Height; y++)
					{
						Tile tile = map.GetTileAt(new Vector2(x, y));
						if (tile != null && tile.mapEvent != null && tile.mapEvent.actions.Any(a => a is ExitLevel))
							exits.Add(new Vector2(x, y));
					}
				Assert.True(exits.Count == 2, level + " seed " + seed + ": " + exits.Count + " exits");
				foreach (InteractiveEntity opened in map.GetComponentsInChildren(typeof(InteractiveEntity), true))
					opened.Deactivate();
				Assert.True(map.FindPath(exits[0], exits[1]) != null, level + " seed " + seed + ": no path from start to exit");
			}
		}
	}

	[Fact]
	public void ExploringOpensDoorsTheLockedDoorWantsTheKeyFromTheChest()
	{
		EnterDungeon();
		Run("press Down", "wait 1", "press Right", "wait 1", "press Right", "wait 1", "press Right", "wait 2");
		Assert.StartsWith("#..@/...B#", Map()[2]);
		Run("press Right", "wait 1", "press Right", "wait 1", "press Down", "wait 1", "press Down", "wait 2");
		Assert.StartsWith("#####D####", Map()[4]);
		Assert.DoesNotContain(log, l => l.StartsWith("Loot:"));
		Run("press Up", "wait 1", "press Left", "wait 1", "press Left", "wait 1", "press Left", "wait 1", "press Down", "wait 3");
		Assert.Contains("Loot: Cellar Key", log);
		Assert.Equal(5, PlayerLogic.Instance.gold);
		Assert.StartsWith("#T..#", Map()[3]);
		Run("press Right", "wait 1", "press Right", "wait 1", "press Right", "wait 1", "press Down", "wait 1", "press Down", "wait 2");
		Assert.Contains("  text DialogueText: The cellar key turns with a screech. (y -220)", Screen());
		Run("press Accept", "wait 2");
		List<string> map = Map();
		Assert.StartsWith("#####/####", map[4]);
		Assert.Equal('E', map[5][7]);
	}
}
