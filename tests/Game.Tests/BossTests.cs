using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The boss level and the demo's end, played through the host's scenes with the example scripts (the fight's dice and
// storms follow the seed it sets), then the rules of Hermann's phases, his power field, his storms and the altar.
public class BossTests : GameTest
{
	public override void Dispose()
	{
		// Levels.seed is static, so a seed set by one test would carry into the next.
		Levels.seed = 0;
		base.Dispose();
	}

	static BossAI Hermann
	{
		// Looked up by name on each use, so after a restart it finds the Hermann of the new scene.
		get { return Engine.AllObjects().First(o => o.name == "Hermann").GetComponent<BossAI>(); }
	}

	static CharacterSheet Player
	{
		get { return PlayerLogic.Instance.sheet; }
	}

	static GameObject[] Active(string name)
	{
		// Only active objects count, so a storm or bolt that has gone drops out of the result.
		return Engine.AllObjects().Where(o => o.active && o.name == name).ToArray();
	}

	// Into the hall: Hermann speaks, the boss battle begins.
	void EnterHall()
	{
		Play("boss.txt", "Phase 0");
	}

	[Fact]
	public void TheEndOfDungeon5LeadsToTheStormHall()
	{
		log.Clear();
		Host.Start(data, log.Add);
		// The seed is set before the level loads, so its dice and storms repeat.
		Levels.seed = 1;
		Run("level dungeon-5", "wait 3");
		TilemapLogic map = TilemapLogic.Instance;
		Tile end = map.GetComponentsInChildren<Tile>().First(t => t.mapEvent != null && t.mapEvent.param == "dungeon-6");
		end.RunEvent(PlayerLogic.Instance.entity);
		Run("wait 6");
		Assert.Equal("dungeon-6", Application.loadedLevelName);
		Assert.Contains("  bar Hermann: 16/16", Screen());
	}

	// Storms strike in phase 0, the lever brings phase 1, three bolts of his own field phase 2 and his hammer; a piercer kills him
	[Fact]
	public void HermannFightsInThreePhasesUntilHeDies()
	{
		Play("boss.txt", "Hermann dies");
		Assert.Contains("Music: boss-battle", log);
		Assert.Contains(log, l => l.StartsWith("#") && l.Contains("!") && !l.Contains("?"));
		// IndexOf gives -1 when a line is missing, so calm > 0 also proves the storm event ran,
		// and it ran before the weakening.
		int calm = log.IndexOf("End event: Storm Engine Event"), weak = log.IndexOf("End event: Hermann Weakens");
		Assert.True(calm > 0 && weak > calm);
		// Three Power Field events, one for each of the three bolts.
		Assert.Equal(3, log.Count(l => l == "End event: Power Field"));
		Assert.Contains("Melee: 3 power + Storm Hammer 6", log);
		Run("press Up", "wait 1.5", "press Accept", "wait 3");
		Assert.Contains("running event Hermann Dies (MapEvent)", log);
		Assert.Contains("  text DialogueText: The storm... is yours... (y -220)", Screen());
		Run("press Accept", "wait 0.5");
		Assert.Equal("No", Meta.GetVariable("BossBattle"));
		Assert.Contains("onrun exitlevel", log);
	}

	// With the host's few scenes the game is a demo: the world map becomes its end, whose buttons lead to the menu or the page
	[Fact]
	public void HermannsDeathEndsTheDemoWhoseButtonsLeadToTheMenuOrThePage()
	{
		Play("boss.txt", "The demo's end");
		Assert.True(Settings.isDemo);
		Assert.Equal("demo-over", Application.loadedLevelName);
		List<string> screen = Screen();
		Assert.Contains("  gui Button 'Back to the menu'", screen);
		Assert.Contains("  gui Button 'Get the full game'", screen);
		Run("tap Back to the menu", "wait 3");
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Play("demo-over.txt");
		Assert.Contains("OpenURL http://www.game.example", log);
		Assert.True(Engine.quit);
	}

	// Each of Hermann's turns by phase: 0 heals in full and gathers a storm; 1 heals in full, gains a mana and rests;
	// 2 only rests, with the hammer in hand. His immunities change with the phase.
	[Theory]
	[InlineData(0, 16, 3, 2, true, true, "Warden Blade")]
	[InlineData(1, 16, 5, 0, false, true, "Warden Blade")]
	[InlineData(2, 10, 4, 0, false, false, "Storm Hammer")]
	public void EachPhaseTurn(int phase, int hp, int mana, int storms, bool silence, bool cripple, string weapon)
	{
		EnterHall();
		BossAI boss = Hermann;
		CharacterSheet sheet = boss.GetComponent<CharacterSheet>();
		// Phases are stepped through in order up to the one tested, not set directly.
		for (int p = 1; p <= phase; p++)
			boss.UpdatePhase(p);
		// 0 hits at 6 damage takes 16 to 10. Phases 0 and 1 heal back to 16, while phase 2 stays
		// at 10.
		sheet.OnAttack(null, AttackType.Melee, 0, 6, 0, null);
		// Mana is set to a known 3 before the turn, so each phase's change shows against it.
		sheet.mana = 3;
		boss.RunTurn();
		Run("wait 2");
		Assert.Equal(hp, sheet.GetHP());
		Assert.Equal(mana, sheet.mana);
		// One storm is already out after entering the hall, so a phase 0 turn that gathers another
		// makes 2.
		Assert.Equal(storms, Active("Storm(Clone)").Length);
		Assert.Equal(silence, sheet.silenceImmunity);
		Assert.Equal(cripple, sheet.crippleImmunity);
		Assert.True(sheet.stunImmunity);
		Assert.Equal(weapon, sheet.equipped[0].name);
	}

	// Only in phase 1 does a bolt weaken Hermann; the third brings phase 2 and its event, which frees the star
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void ThreeBoltsInPhase1BringPhase2(int phase)
	{
		EnterHall();
		BossAI boss = Hermann;
		boss.UpdatePhase(phase);
		bool done = false;
		// Three bolts in a row. Only the third, and only in phase 1, returns true and runs the
		// callback.
		bool[] undone = Enumerable.Range(0, 3).Select(i => boss.Thunderstruck(() => done = true)).ToArray();
		Run("press Accept", "wait 1");
		Assert.Equal(new[] { false, false, phase == 1 }, undone);
		Assert.Equal(phase == 1, done);
		Assert.Equal(phase == 1 ? "Yes" : "", Meta.GetVariable("HermannWeak"));
		// In phase 1 the third bolt reaches phase 2, so phases 1 and 2 both end with the hammer.
		Assert.Equal(phase == 0 ? "Warden Blade" : "Storm Hammer", boss.GetComponent<CharacterSheet>().equipped[0].name);
	}

	// A blow on the power field does nothing unless the attacker is a piercer; the field's bolt strikes Hermann, and the
	// player too when next to him (50)
	[Theory]
	[InlineData(false, 2, -1, 16, 30)]
	[InlineData(false, 1, -1, 16, 0)]
	[InlineData(true, 2, 6, 10, 30)]
	public void ThePowerFieldHoldsUntilThePlayerIsAPiercer(bool piercer, int distance, int dealt, int hermannHp, int playerHp)
	{
		EnterHall();
		CharacterSheet sheet = Hermann.GetComponent<CharacterSheet>();
		MapEntity player = PlayerLogic.Instance.entity;
		// Moves the player that many tiles to the west of Hermann; distance 1 is next to him.
		player.SetPosition(Hermann.GetComponent<MapEntity>().Position + new Vector2(-distance, 0));
		Player.powerFieldPiercer = piercer;
		// -1 means the blow did nothing. A piercer deals 6, taking Hermann from 16 to 10.
		Assert.Equal(dealt, sheet.OnAttack(player, AttackType.Ranged, 1, 6, 0, null));
		Run("wait 5");
		Assert.Equal(hermannHp, sheet.GetHP());
		// The player starts at 30. Next to Hermann the bolt's 50 brings that to 0, not below.
		Assert.Equal(playerHp, Player.GetHP());
	}

	// The third bolt, by a blow next to Hermann, strikes the player and its light goes though his words are closed at once
	[Fact]
	public void TheThirdBoltStrikesThoughHermannsWordsCloseAtOnce()
	{
		EnterHall();
		BossAI boss = Hermann;
		boss.UpdatePhase(1);
		// Two bolts first, so the blow below brings the third.
		boss.Thunderstruck(null);
		boss.Thunderstruck(null);
		MapEntity player = PlayerLogic.Instance.entity;
		player.SetPosition(boss.GetComponent<MapEntity>().Position + new Vector2(-1, 0));
		boss.GetComponent<CharacterSheet>().OnAttack(player, AttackType.Melee, 1, 6, 0, null);
		Run("wait 2.5", "press Accept", "wait 4");
		Assert.Equal("Yes", Meta.GetVariable("HermannWeak"));
		// 30 less the bolt's 50 ends at 0.
		Assert.Equal(0, Player.GetHP());
		Assert.Empty(Active("Lightning(Clone)"));
	}

	// A storm strikes four of Hermann's turns after it gathers: the player on or next to its tile takes 100, not beside it
	[Theory]
	[InlineData(0, 0, 0)]
	[InlineData(1, 0, 0)]
	[InlineData(1, 1, 30)]
	[InlineData(2, 0, 30)]
	public void AStormStrikesItsTileAndTheTilesNextToIt(int dx, int dz, int hp)
	{
		EnterHall();
		GameObject storm = Active("Storm(Clone)").Single();
		storm.transform.position = PlayerLogic.Instance.transform.position + new Vector3(dx, 0, dz);
		// Four of Hermann's turns, each given 3 seconds to play out before the next.
		for (int turn = 0; turn < 4; turn++)
		{
			Hermann.RunTurn();
			Run("wait 3");
		}
		// On the tile or one tile across, the player drops from 30 to 0; one diagonal step or two
		// tiles away leaves 30.
		Assert.Equal(hp, Player.GetHP());
		Assert.Empty(Active("Lightning(Clone)"));
	}

	// The altar is sealed until Hermann weakens: its defence strike's lightning goes out after a second and the message
	// follows; then the altar makes the player a piercer, once
	[Theory]
	[InlineData("", false, "STAR_SEALED")]
	[InlineData("Yes", true, "STAR_ALTAR")]
	public void TheAltarIsSealedUntilHermannWeakens(string weak, bool piercer, string message)
	{
		EnterHall();
		Meta.SetVariable("HermannWeak", weak);
		Tile altar = TilemapLogic.Instance.GetComponentsInChildren<Tile>().First(t => t.mapEvent != null && t.mapEvent.name == "Star Altar");
		// The first run is taken whether the altar is sealed or not.
		Assert.True(altar.RunEvent(PlayerLogic.Instance.entity));
		Run("wait 2");
		Assert.Empty(Active("Lightning(Clone)"));
		Assert.Contains(Screen(), l => l.StartsWith("  text DialogueText: " + Screenplay.instance.GetString(message)));
		Run("press Accept", "wait 1");
		Assert.Equal(piercer, Player.powerFieldPiercer);
		// Once it has made the player a piercer the altar refuses another run, while a sealed
		// altar can be run again.
		Assert.Equal(!piercer, altar.RunEvent(PlayerLogic.Instance.entity));
	}

	// Hermann weakened, then the player dies: Restart brings a fresh fight, whose altar is sealed again
	[Fact]
	public void AfterRestartTheAltarIsSealedAgain()
	{
		EnterHall();
		Hermann.UpdatePhase(1);
		for (int i = 0; i < 3; i++)
			Hermann.Thunderstruck(() => { });
		Run("press Accept", "wait 1");
		// Weakened before the death, so the later check shows that Restart undid it.
		Assert.Equal("Yes", Meta.GetVariable("HermannWeak"));
		PlayerLogic.Instance.entity.Die();
		Run("wait 6", "tap Restart", "wait 4", "press Up", "wait 1", "press Up", "wait 2", "press Accept", "wait 1", "press Accept", "wait 3");
		Tile altar = TilemapLogic.Instance.GetComponentsInChildren<Tile>().First(t => t.mapEvent != null && t.mapEvent.name == "Star Altar");
		Assert.True(altar.RunEvent(PlayerLogic.Instance.entity));
		Run("wait 2");
		Assert.Contains(Screen(), l => l.StartsWith("  text DialogueText: " + Screenplay.instance.GetString("STAR_SEALED")));
		Run("press Accept", "wait 1");
		Assert.False(Player.powerFieldPiercer);
	}

	// The level plays the boss music while the boss battle is on, as when it starts again
	[Theory]
	[InlineData("Yes", true)]
	[InlineData("No", false)]
	public void TheBossMusicPlaysWhileTheBossBattleIsOn(string battle, bool music)
	{
		// The log is cleared before the host starts, so the music line can only come from this
		// level.
		log.Clear();
		Host.Start(data, log.Add);
		Meta.SetVariable("BossBattle", battle);
		Run("level dungeon-6", "wait 3");
		Assert.Equal(music, log.Contains("Music: boss-battle"));
	}

	// Music changed again while it fades over to a track comes back at the music's volume
	[Fact]
	public void MusicChangedDuringAFadeComesBackAtTheMusicVolume()
	{
		log.Clear();
		Host.Start(data, log.Add);
		Run("level dungeon-6", "wait 3");
		AudioController.instance.FadeTo(new AudioClip { name = "calm", length = 60f });
		// A quarter second in, the fade is still running when the music is changed.
		Run("wait 0.25");
		Engine.AllObjects().First(o => o.name == "Boss Music").GetComponent<ChangeMusic>().OnRun();
		Run("wait 2");
		Assert.Contains("Music: boss-battle", log);
		// The volume ends at the music setting, not at the level the fade had reached.
		Assert.Equal(Settings.musicVolume, AudioController.instance.audio.volume);
	}
}
