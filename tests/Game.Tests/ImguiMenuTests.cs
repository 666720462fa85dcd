/*
 * Drives the IMGUI main menu through the host's text steps and checks what the "screen" dump and
 * the log show, and what ends up in default.sav and PlayerPrefs. Each test first calls Start,
 * which clears the log, starts the host on this test's own data folder and loads the menu scene.
 * After that, each tap names a control that menu draws. The tests cover naming a slot, confirming
 * an overwrite, the options, a reset, the browser prompt, and Back and Exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The IMGUI menu (MainMenu with its MenuStates) in the scene "imgui-menu", reached with the step `level imgui-menu`.
public class ImguiMenuTests : GameTest
{
	void Start()
	{
		// Clearing the log before the host starts means checks such as "Level loaded: game-intro"
		// only see lines from this run.
		log.Clear();
		Host.Start(data, log.Add);
		Run("wait 2", "level imgui-menu", "wait 1");
	}

	[Fact]
	public void NewGameInAnEmptySlotNamesTheCharacterAndGoesToTheIntro()
	{
		Start();
		Run("tap New Game");
		// On a fresh data folder every slot is unnamed, so three 'Empty' buttons are drawn.
		Assert.Equal(3, Screen().Count(l => l == "  gui Button 'Empty'"));
		Run("tap Empty", "type Rose Aria");
		Assert.Contains("  gui TextField 'Aria'", Screen());
		Run("tap Play", "wait 2");
		Assert.Equal("game-intro", Application.loadedLevelName);
		Assert.Contains("Level loaded: game-intro", log);
		// The typed name is stored under slot 0's key, and tutorials are switched on (1) for that
		// slot.
		Hashtable saved = SaveGame.LoadFromFile("default.sav");
		Assert.Equal("Aria", saved["slotName_0"]);
		Assert.Equal(1, saved["useTutorials_0"]);
	}

	[Fact]
	public void AUsedSlotAsksBeforeItsCharacterOpens()
	{
		Start();
		Run("tap New Game", "tap Empty", "type Rose Aria", "tap Play", "wait 2", "level imgui-menu", "wait 1");
		// currentSlot is set to 2 here, so the check after Yes (0) proves that opening the used
		// slot sets currentSlot to that slot's own index.
		Meta.currentSlot = 2;
		Run("tap New Game", "tap Aria");
		Assert.Contains("  gui Label 'Overwrite this save?'", Screen());
		// No closes the question and leaves the slot list unchanged; the slot still shows Aria.
		Run("tap No");
		List<string> screen = Screen();
		Assert.DoesNotContain("  gui Label 'Overwrite this save?'", screen);
		Assert.Contains("  gui Button 'Aria'", screen);
		Run("tap Aria", "tap Yes");
		Assert.Equal(0, Meta.currentSlot);
		Assert.Contains("  gui TextField 'Rose'", Screen());
		Run("type Rose Brom", "tap Play", "wait 2");
		Assert.Equal("game-intro", Application.loadedLevelName);
		Assert.Equal("Brom", SaveGame.LoadFromFile("default.sav")["slotName_0"]);
		// A third overwrite shows the stored name is replaced every time, not only the first time.
		Run("level imgui-menu", "wait 1", "tap New Game", "tap Brom", "tap Yes", "type Rose", "tap Play", "wait 2");
		Assert.Equal("Rose", SaveGame.LoadFromFile("default.sav")["slotName_0"]);
	}

	[Fact]
	public void OptionsToggleAndAreSavedOnBack()
	{
		Start();
		Run("tap Options", "tap Sound", "tap Fast Dice Rolls", "tap High End Effects", "tap Weather Effects");
		List<string> screen = Screen();
		Assert.Contains("  gui Toggle 'Sound' off", screen);
		Assert.Contains("  gui Toggle 'Fast Dice Rolls' on", screen);
		Assert.Contains("  gui Toggle 'High End Effects' off", screen);
		Assert.Contains("  gui Toggle 'Weather Effects' off", screen);
		// Until Back is tapped, the toggles only change what is drawn, so fastDice still reads its
		// default of 0.
		Assert.Equal(0, PlayerPrefs.GetInt("fastDice", 0));
		Run("tap Back");
		Assert.Contains("Settings Saved", log);
		Assert.Equal(0, PlayerPrefs.GetInt("sound", 1));
		Assert.Equal(1, PlayerPrefs.GetInt("fastDice", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("highendEffects", 1));
		Assert.Equal(0, PlayerPrefs.GetInt("weatherEffects", 1));
		Assert.Contains("  gui Button 'Options'", Screen());
	}

	// The Yes button lies over the High End Effects toggle: the click is Yes's alone.
	[Fact]
	public void ResetAsksThenRemovesEverySave()
	{
		Start();
		Run("tap New Game", "tap Empty", "type Rose Aria", "tap Play", "wait 2", "level imgui-menu", "wait 1");
		// This value is kept so the check after Yes proves the tap did not also flip
		// Settings.highendEffects.
		bool highEnd = Settings.highendEffects;
		Run("tap Options", "tap Reset");
		Assert.Contains("  gui Label 'Remove ALL saved games?'", Screen());
		Run("tap Yes");
		Assert.Equal(highEnd, Settings.highendEffects);
		// After the reset the slot's name key is gone from default.sav, so the loaded table gives
		// null for it.
		Assert.Null(SaveGame.LoadFromFile("default.sav")["slotName_0"]);
		Run("tap Back", "tap New Game");
		Assert.Equal(3, Screen().Count(l => l == "  gui Button 'Empty'"));
	}

	[Fact]
	public void MoreGamesAsksThenLogsTheAddress()
	{
		Start();
		Run("tap More Games");
		Assert.Contains("  gui Label 'Open browser?'", Screen());
		Run("tap No");
		// No must not reach the browser, so no OpenURL line is logged.
		Assert.DoesNotContain(log, l => l.StartsWith("OpenURL"));
		Run("tap More Games", "tap Yes");
		Assert.Contains("OpenURL http://www.moregames.example/mg/moregames.php", log);
		Assert.Contains("  gui Button 'More Games'", Screen());
	}

	[Fact]
	public void BackReturnsFromEachStateAndExitQuits()
	{
		Start();
		// Each of these states must lead back to the top menu, which is recognised by its Exit
		// button.
		foreach (string state in new[] { "New Game", "Options", "More Games" })
		{
			Run("tap " + state, "tap Back");
			Assert.Contains("  gui Button 'Exit'", Screen());
		}
		// From the naming screen inside New Game, Back goes up one level to the slot list (with
		// its 'New Game' label), not to the top menu.
		Run("tap New Game", "tap Empty", "tap Back");
		Assert.Contains("  gui Label 'New Game'", Screen());
		Run("tap Back", "tap Exit");
		// The effect of Exit is seen through Engine.quit.
		Assert.True(Engine.quit);
	}
}
