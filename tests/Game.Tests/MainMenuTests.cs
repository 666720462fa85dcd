using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The main menu's jobs, run from the start through the host's scene and an input script, as a player would.
public class MainMenuTests : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "menu-test-" + Guid.NewGuid().ToString("N"));
	readonly List<string> log = new List<string>();

	public void Dispose()
	{
		Directory.Delete(data, true);
	}

	void Start()
	{
		log.Clear();
		Host.Start(data, log.Add);
		Host.Run("wait 2");
	}

	List<string> Screen()
	{
		int from = log.Count;
		Host.Run("screen");
		return log.Skip(from + 1).ToList();
	}

	void Play(params string[] script)
	{
		foreach (string line in script)
			Host.Run(line);
	}

	void NewGame(int slot, string name)
	{
		Play("tap New Game", "wait 1", "tap Slot " + slot, "wait 1", "type Rose " + name, "tap Play", "wait 1");
	}

	[Fact]
	public void MenuOpensWithContinueDisabledWhileNoSlotHoldsAGame()
	{
		Start();
		List<string> screen = Screen();
		Assert.Contains("panel Main", screen);
		Assert.Contains("panel Social", screen);
		Assert.Contains("  UIButton Continue: Continue (disabled)", screen);
		Play("tap Continue", "wait 1");
		Assert.DoesNotContain("panel Slots", Screen());
	}

	[Fact]
	public void NewGameWritesTheSlotAndAsksForTheIntro()
	{
		Start();
		NewGame(1, "Aria");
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
		Play("tap New Game", "wait 1", "tap Slot 2", "wait 1", "type Rose  ", "tap CreateChar.checkbox", "tap Play", "wait 1");
		Hashtable saved = SaveGame.LoadFromFile("default.sav");
		Assert.Equal("Rose", saved["slotName_1"]);
		Assert.Equal(0, saved["useTutorials_1"]);
	}

	[Fact]
	public void AUsedSlotAsksBeforeItIsOverwritten()
	{
		Start();
		NewGame(1, "Aria");
		Start();
		Play("tap New Game", "wait 1", "tap Slot 1", "wait 1");
		Assert.Contains("panel Confirm", Screen());
		Play("tap Cancel", "wait 1");
		List<string> screen = Screen();
		Assert.DoesNotContain("panel Confirm", screen);
		Assert.Contains("  UIButton Slot 1: Aria", screen);
		Play("tap Slot 1", "wait 1", "tap Accept", "wait 1");
		Assert.Contains("panel CreateChar", Screen());
		Play("type Rose Brom", "tap Play", "wait 1");
		Assert.Equal("Brom", SaveGame.LoadFromFile("default.sav")["slotName_0"]);
	}

	[Fact]
	public void ContinueLoadsTheSlotsLevel()
	{
		Start();
		NewGame(3, "Aria");
		Meta.nextLevel = null;
		Start();
		Assert.Contains("  UIButton Continue: Continue", Screen());
		Play("tap Continue", "wait 1", "tap Slot 2", "wait 1");
		Assert.Null(Meta.nextLevel);
		Play("tap Slot 3", "wait 1");
		Assert.True(Meta.continueGame);
		Assert.Equal(2, Meta.currentSlot);
		Assert.Equal("game-intro", Meta.nextLevel);
		Assert.Contains("Loading level: game-intro", log);
	}

	[Fact]
	public void OptionsLandInPlayerPrefsAndShowOnTheNextRun()
	{
		Start();
		Play("tap Options", "wait 1", "tap Game Options", "wait 1", "tap FastRolls", "tap Gore", "tap Back", "wait 1");
		Play("tap Audio Options", "wait 1", "slide Volume 0.25", "slide MusicVolume 0.5", "tap Back", "wait 1");
		Assert.Equal(0.5f, Camera.main.audio.volume);
		Play("tap Graphics Options", "wait 1", "tap Vignetting", "tap Graphics Options.arrowright", "tap Apply", "wait 1");
		Assert.Equal(1920, UnityEngine.Screen.width);
		Assert.True(log.Skip(log.LastIndexOf("> tap Apply")).Contains("Init cursor"), string.Join("\n", log));
		Start();
		Play("tap Options", "wait 1", "tap Game Options", "wait 1");
		List<string> screen = Screen();
		Assert.Contains("  UIStateToggleBtn FastRolls: FastRolls [On]", screen);
		Assert.Contains("  UIStateToggleBtn Gore: Gore [Off]", screen);
		Play("tap Back", "wait 1", "tap Audio Options", "wait 1");
		Assert.Contains("  UISlider Volume: Volume [0.25]", Screen());
		Play("tap Back", "wait 1", "tap Graphics Options", "wait 1");
		Assert.Contains("  UIStateToggleBtn Vignetting: Vignetting [On]", Screen());
	}

	[Fact]
	public void HelpCreditsAndExit()
	{
		Start();
		Play("tap Help", "wait 1", "tap Next");
		Assert.Contains("  sprite Help.sprite: help-2", Screen());
		Play("tap Previous", "tap Previous");
		Assert.Contains("  sprite Help.sprite: help-2", Screen());
		Play("tap Back", "wait 1", "tap Credits", "wait 1");
		SpriteText credits = UIParser.instance.GetText("CreditsText");
		float y = credits.screenPos.y;
		Play("wait 1");
		Assert.True(credits.screenPos.y < y);
		Play("tap Back", "wait 1");
		y = credits.screenPos.y;
		Play("wait 1");
		Assert.Equal(y, credits.screenPos.y);
		Assert.Contains("panel Main", Screen());
		Play("tap Exit", "frames 1");
		Assert.True(Engine.quit);
	}
}
