/*
 * Drives the main menu through scripted taps, waits, typing and slides, then checks the listed
 * screen, the captured log, the save file read back from default.sav and the level that Meta is
 * asked to load. Each test begins with Start, and a second Start in the same test shows what the
 * first run left behind. Slot buttons count from 1, but the save keys they write end in the
 * zero-based index, so Slot 1 writes slotName_0. The assembly attribute stops tests from running
 * in parallel, so no two tests share the host, Meta's fields or default.sav at the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The main menu's jobs, run from the start through the host's scene and an input script, as a player would.
public class MainMenuTests : GameTest
{
	/// <summary>
	/// Clears the captured lines before the host starts and is given log.Add as its sink. Without
	/// the clear, lines from an earlier run would satisfy later Contains checks.
	/// </summary>
	void Start()
	{
		log.Clear();
		Host.Start(data, log.Add);
		// Two seconds of play pass before the first script line is sent.
		Host.Run("wait 2");
	}

	/// <summary>
	/// Makes a game in the given 1-based slot and presses Play. The one-second wait lets the intro
	/// level be requested before the test reads Meta or the save file.
	/// </summary>
	void NewGame(int slot, string name)
	{
		Run("tap New Game", "wait 1", "tap Slot " + slot, "wait 1", "type Rose " + name, "tap Play", "wait 1");
	}

	[Fact]
	public void MenuOpensWithContinueDisabledWhileNoSlotHoldsAGame()
	{
		Start();
		List<string> screen = Screen();
		Assert.Contains("panel Main", screen);
		Assert.Contains("panel Social", screen);
		Assert.Contains("  UIButton Continue: Continue (disabled)", screen);
		// Continue is listed as disabled, so tapping it must not bring up the slot list.
		Run("tap Continue", "wait 1");
		Assert.DoesNotContain("panel Slots", Screen());
	}

	[Fact]
	public void NewGameWritesTheSlotAndAsksForTheIntro()
	{
		Start();
		NewGame(1, "Aria");
		// Slot 1 maps to the _0 keys in the save file.
		Assert.Equal("game-intro", Meta.nextLevel);
		Assert.Contains("Loading level: game-intro", log);
		Hashtable saved = SaveGame.LoadFromFile("default.sav");
		Assert.Equal("Aria", saved["slotName_0"]);
		Assert.Equal("game-intro", saved["currentLevel_0"]);
		Assert.Equal(1, saved["useTutorials_0"]);
	}

	[Fact]
	public void AnEmptyNameGivesTheDefaultAndTutorialsCanBeTurnedOff()
	{
		Start();
		// The typed name is blank, and the stored name falls back to Rose. The checkbox tap before
		// Play stores useTutorials as 0 instead of 1.
		Run("tap New Game", "wait 1", "tap Slot 2", "wait 1", "type Rose  ", "tap CreateChar.checkbox", "tap Play", "wait 1");
		Hashtable saved = SaveGame.LoadFromFile("default.sav");
		Assert.Equal("Rose", saved["slotName_1"]);
		Assert.Equal(0, saved["useTutorials_1"]);
	}

	[Fact]
	public void AUsedSlotAsksBeforeItIsOverwritten()
	{
		Start();
		NewGame(1, "Aria");
		// The restarted host reads the slot written by the first run, so Slot 1 now counts as used
		// and asks for confirmation.
		Start();
		Run("tap New Game", "wait 1", "tap Slot 1", "wait 1");
		Assert.Contains("panel Confirm", Screen());
		Run("tap Cancel", "wait 1");
		List<string> screen = Screen();
		Assert.DoesNotContain("panel Confirm", screen);
		Assert.Contains("  UIButton Slot 1: Aria", screen);
		// Accept on the confirm panel leads on to character creation, and Play then overwrites
		// slotName_0 with the new name.
		Run("tap Slot 1", "wait 1", "tap Accept", "wait 1");
		Assert.Contains("panel CreateChar", Screen());
		Run("type Rose Brom", "tap Play", "wait 1");
		Assert.Equal("Brom", SaveGame.LoadFromFile("default.sav")["slotName_0"]);
	}

	[Fact]
	public void ContinueLoadsTheSlotsLevel()
	{
		Start();
		NewGame(3, "Aria");
		// Cleared so the checks below can tell whether Continue itself set it.
		Meta.nextLevel = null;
		Start();
		Assert.Contains("  UIButton Continue: Continue", Screen());
		// Slot 2 holds no game, so tapping it under Continue leaves nextLevel null. Slot 3 does
		// hold one, and sets currentSlot to its zero-based index, 2.
		Run("tap Continue", "wait 1", "tap Slot 2", "wait 1");
		Assert.Null(Meta.nextLevel);
		Run("tap Slot 3", "wait 1");
		Assert.True(Meta.continueGame);
		Assert.Equal(2, Meta.currentSlot);
		Assert.Equal("game-intro", Meta.nextLevel);
		Assert.Contains("Loading level: game-intro", log);
	}

	[Fact]
	public void OptionsLandInPlayerPrefsAndShowOnTheNextRun()
	{
		Start();
		// FastRolls starts Off and Gore starts On, so one tap each leaves them On and Off, as the
		// second run reads back.
		Run("tap Options", "wait 1", "tap Game Options", "wait 1", "tap FastRolls", "tap Gore", "tap Back", "wait 1");
		Run("tap Audio Options", "wait 1", "slide Volume 0.25", "slide MusicVolume 0.5", "tap Back", "wait 1");
		// The camera's audio follows MusicVolume (0.5), not Volume (0.25).
		Assert.Equal(0.5f, Camera.main.audio.volume);
		// The arrowright tap steps the resolution choice, and Apply then sets the window to 1920
		// wide.
		Run("tap Graphics Options", "wait 1", "tap Vignetting", "tap Graphics Options.arrowright", "tap Apply", "wait 1");
		Assert.Equal(1920, UnityEngine.Screen.width);
		// Only log lines from the last Apply onwards are searched for the cursor reset, and the
		// whole log is the failure message.
		Assert.True(log.Skip(log.LastIndexOf("> tap Apply")).Contains("Init cursor"), string.Join("\n", log));
		Start();
		Run("tap Options", "wait 1", "tap Game Options", "wait 1");
		List<string> screen = Screen();
		Assert.Contains("  UIStateToggleBtn FastRolls: FastRolls [On]", screen);
		Assert.Contains("  UIStateToggleBtn Gore: Gore [Off]", screen);
		Run("tap Back", "wait 1", "tap Audio Options", "wait 1");
		Assert.Contains("  UISlider Volume: Volume [0.25]", Screen());
		Run("tap Back", "wait 1", "tap Graphics Options", "wait 1");
		Assert.Contains("  UIStateToggleBtn Vignetting: Vignetting [On]", Screen());
	}

	// A window size that no listed resolution matches: the graphics options show without fault and Apply saves them
	[Fact]
	public void GraphicsOptionsAtAnUnlistedWindowSizeApplyAndSave()
	{
		Start();
		// The window is set to 1600 by 900 before the options open, so the panel starts from a
		// size that none of its choices match.
		UnityEngine.Screen.SetResolution(1600, 900, false);
		Run("tap Options", "wait 1", "tap Graphics Options", "wait 1", "tap Vignetting", "tap Apply", "wait 1");
		Assert.DoesNotContain(log, l => l.Contains("Exception"));
		// No resolution was chosen, so Apply keeps the width that was set.
		Assert.Equal(1600, UnityEngine.Screen.width);
		Start();
		Run("tap Options", "wait 1", "tap Graphics Options", "wait 1");
		Assert.Contains("  UIStateToggleBtn Vignetting: Vignetting [On]", Screen());
	}

	[Fact]
	public void HelpCreditsAndExit()
	{
		Start();
		Run("tap Help", "wait 1", "tap Next");
		Assert.Contains("  sprite Help.sprite: help-2", Screen());
		Run("tap Previous", "tap Previous");
		Assert.Contains("  sprite Help.sprite: help-2", Screen());
		Run("tap Back", "wait 1", "tap Credits", "wait 1");
		// While credits show, the text's screen y must change from one second to the next. After
		// Back it must stay the same.
		SpriteText credits = UIParser.instance.GetText("CreditsText");
		float y = credits.screenPos.y;
		Run("wait 1");
		Assert.True(credits.screenPos.y < y);
		Run("tap Back", "wait 1");
		y = credits.screenPos.y;
		Run("wait 1");
		Assert.Equal(y, credits.screenPos.y);
		Assert.Contains("panel Main", Screen());
		// One frame lets the Exit tap reach the engine's quit flag.
		Run("tap Exit", "frames 1");
		Assert.True(Engine.quit);
	}
}
