using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Level-up, the talent tree, the skill bar and the talents in dungeon-1's fight, played from the main menu with the
// example scripts (their dice follow the seeds they set); then the rules that the talents rest on.
public class TalentsTests : GameTest
{
	// New game in slot 1, the intro skipped: the player stands at the start of dungeon-1.
	void StartInDungeon()
	{
		// The log is cleared first, so Screen and Since read only the lines of this game.
		log.Clear();
		Host.Start(data, log.Add);
		Run("wait 1", "tap New Game", "wait 1", "tap Slot 1", "wait 1", "type Rose Aria", "tap Play", "wait 2", "key Escape", "wait 4");
	}

	static PlayerLogic Player
	{
		get { return PlayerLogic.Instance; }
	}

	static TalentLogic Talents
	{
		get { return Player.GetComponent<TalentLogic>(); }
	}

	static MapEntity Entity(string name)
	{
		return EntitiesLogic.Instance.GetAll().First(e => e.name == name);
	}

	// A talent acquired as the talent window does it: added, then put in the next free slot of the skill bar.
	static Talent Acquire(string name)
	{
		Talents.AddTalent(Talent.Load(name));
		Talent talent = Talents.GetTalent(name);
		// Each talent takes the bar's next free slot, so the order of the Acquire calls is the
		// order of the skill keys: the first one acquired is Talent 1.
		Talents.Activate(talent, Talents.GetNextFreeSkillSlot());
		return talent;
	}

	[Fact]
	public void LevelUpShowsEachPathsAdvantageAndAPathsTalentPointOpensItsTree()
	{
		Play("talents.txt", "The shaman's talent point");
		Assert.Equal(2, Player.level);
		List<string> menu = Screen();
		Assert.Contains("panel LevelUp", menu);
		Assert.Contains("  text Barbarian Advantage: A Barbarian New Talent (y 40)", menu);
		Assert.Contains("  text Shaman Advantage: A Shaman New Talent (y 40)", menu);
		Run("tap Shaman", "wait 2");
		// The levels are warrior, ranger and mage. Tapping Shaman raises only the mage level, from
		// 1 to 2, along with the path's hit points.
		Assert.Equal(new[] { 1, 1, 2 }, new[] { Player.warriorLevel, Player.rangerLevel, Player.mageLevel });
		Assert.Equal(40, Player.sheet.hitpoints);
		Assert.Equal("Apprentice", Player.GetTitle());
		// Index 2 of talentPoints is the Shaman's point; index 0 is the Barbarian's, as Battle
		// Charge and Whirlwind use below.
		Assert.Equal(1, Player.talentPoints[2]);
		List<string> window = Screen();
		Assert.Contains("  text Path Title: Path of the Shaman (y 280)", window);
		Assert.Contains("  text Talent Points Text: Shaman points: 1 (y -60)", window);
		Assert.Contains("  sprite Wind Strike: Wind Strike unlocked", window);
	}

	[Fact]
	public void ASecondTapAsksAcceptAcquiresAndDoneWithThePointUnspentBringsTheMenuBack()
	{
		Play("talents.txt", "Level 3");
		Assert.Contains("  text ConfirmText: Acquire this talent? (y 20)", Since("tap Wind Strike"));
		List<string> acquired = Since("tap Accept");
		Assert.Contains("Acquired: Wind Strike (2, 1)", acquired);
		Assert.Contains("  text Talent Points Text: Shaman points: 0 (y -60)", acquired);
		foreach (string neighbour in new[] { "Thunderstorm", "Healing Wave", "Freeze", "Circle of Runes" })
		{
			Assert.Contains("  sprite " + neighbour + ": " + neighbour + " unlocked", acquired);
		}
		Assert.Contains("  sprite Doom: locked", acquired);
		Assert.Contains("  skill 1: Wind Strike (greyed), mana 1", Since("tap Done"));
		Assert.DoesNotContain("panel Talents", Since("tap Done"));

		Dispose();
		Play("talents.txt", "The talent window opened by its key");
		// Between the Done after "xp 300" and the tap on Sprint, the LevelUp panel comes back
		// because a point was left unspent.
		Assert.Contains("panel LevelUp", log.SkipWhile(l => l != "> xp 300").SkipWhile(l => l != "> tap Done").TakeWhile(l => l != "> tap Sprint"));
		Assert.Contains("  text Talent Desc: Take an extra turn to move. (y 60)", Since("tap Sprint"));
		Assert.Contains("Acquired: Sprint (2, 0)", Since("tap Acquire"));
		// Take(3) reads the first three slots of the bar, in the order the talents were acquired.
		Assert.Equal(new[] { "Wind Strike", "Aim", "Sprint" }, Talents.GetActiveTalents().Take(3).Select(t => t.name));
		Assert.Equal(4, Player.rangerLevel);
		Assert.Equal(70, Player.sheet.hitpoints);
	}

	// The talent choice cancelled gives back the path's level and hit points and keeps the player's level
	[Fact]
	public void ATalentChoiceCancelledKeepsTheLevelAndTakesBackThePathsHitPoints()
	{
		Play("talents.txt", "The shaman's talent point");
		Run("tap Shaman", "wait 2");
		// Called directly, this is the cancel of the talent choice.
		Player.TalentSelected();
		Run("wait 2");
		// The level stays 2, while the mage level and the 10 hit points the path gave (40 back to
		// 30) are taken back.
		Assert.Equal(new[] { 2, 1, 30 }, new[] { Player.level, Player.mageLevel, Player.sheet.hitpoints });
		Run("tap Shaman", "wait 2");
		// Choosing the path again gives the same 2 and 40, so a cancel neither loses nor doubles
		// the path's gains.
		Assert.Equal(new[] { 2, 2, 40 }, new[] { Player.level, Player.mageLevel, Player.sheet.hitpoints });
	}

	// A talent acquired in the window opened with the sidebar: after the confirm the sidebar is back with its Close
	[Fact]
	public void TheSidebarComesBackAfterTheConfirm()
	{
		StartInDungeon();
		// A Barbarian point set by hand lets Battle Charge be acquired without a level-up.
		Player.talentPoints[0] = 1;
		Run("press Talents", "wait 2", "tap Battle Charge", "wait 1", "tap Battle Charge", "wait 1", "tap Accept", "wait 1");
		List<string> screen = Screen();
		Assert.Contains("panel Sidebar", screen);
		Assert.Contains("  UIButton Close: Close", screen);
	}

	// A circle drawn since the last save is kept through the in-game menu's Main Menu and Continue
	[Fact]
	public void ACircleOfRunesIsKeptThroughMainMenuAndContinue()
	{
		StartInDungeon();
		Acquire("Circle of Runes");
		Run("press Talents", "wait 2", "tap Close", "wait 2", "press Talent 1", "wait 2");
		// The cell is kept so that the same place is checked after the reload.
		Vector2 at = Player.entity.Position;
		Assert.NotNull(MagicCircleLogic.instance.GetCircleAt(at));
		Run("key Escape", "wait 2", "tap Main Menu", "wait 3", "tap Continue", "wait 1.5", "tap Slot 1", "wait 6");
		Assert.NotNull(MagicCircleLogic.instance.GetCircleAt(at));
	}

	[Fact]
	public void ASkillDraggedOntoASlotOfAFullBarTakesIt()
	{
		StartInDungeon();
		foreach (string name in new[] { "Wind Strike", "Thunderstorm", "Healing Wave", "Doom", "Freeze", "Circle of Runes" })
		{
			Acquire(name);
		}
		Run("press Talents", "wait 2", "tap #Shaman Button", "wait 1");
		// Six talents are acquired into a full bar, so slot 4 holds the fifth, Freeze.
		Assert.Contains("  sprite Skill Slot 4: Freeze acquired", Screen());
		Run("drag Circle of Runes 760 110");
		Assert.Contains("Hit box 4", Since("drag"));
		// The drop onto slot 4 replaces Freeze there with Circle of Runes.
		Assert.Equal("Circle of Runes", Talents.GetActiveTalents()[4].name);
		Assert.Contains("  sprite Skill Slot 4: Circle of Runes acquired", Screen());
	}

	// A skill without a skill icon gets no button on the bar, and the next skill takes its key
	[Fact]
	public void ASkillWithoutAnIconLeavesItsKeyToTheNext()
	{
		StartInDungeon();
		// The icon is taken away after Whirlwind has its slot, so Whirlwind gets no button and
		// Circle of Runes answers to Talent 1.
		Acquire("Whirlwind").skillIcon = null;
		Acquire("Circle of Runes");
		Run("press Talents", "wait 2", "tap Close", "wait 2", "press Talent 1", "wait 2");
		Assert.NotNull(MagicCircleLogic.instance.GetCircleAt(Player.entity.Position));
	}

	[Fact]
	public void ASkillKeyUsesTheSkillOnTheTargetSpendsItsManaAndEndsTheTurn()
	{
		Play("talents.txt", "Wind Strike on the ghoul");
		Assert.Contains("  skill 1: Wind Strike (greyed), mana 1", Screen());
		// The skill is greyed until Cycle picks a target for it.
		Run("press Cycle", "wait 1");
		Assert.Contains("  skill 1: Wind Strike, mana 1", Screen());
		int mana = Player.sheet.mana;
		Run("press Talent 1");
		Assert.Contains("activating Wind Strike on Ghoul", log);
		Assert.Contains("Battle: Player attacks Ghoul (Magic, Wind Strike)", log);
		Assert.Equal(mana - 1, Player.sheet.mana);
		Run("wait 2");
		Assert.Contains("Magic: 4 power + Wind Strike 4", Since("press Talent 1"));
		// The archer's attack shows that the skill ended the player's turn.
		Assert.Contains("Battle: Archer attacks Player (Ranged)", Since("press Talent 1"));
		Assert.Contains(Since("press Talent 3"), l => l.Contains(": Extra turn ("));
	}

	[Fact]
	public void TheBarbariansTalentsChargeBleedRageAndWhirlThenALevelsHitPoints()
	{
		Play("talents-barbarian.txt", "Into the room's corner");
		Assert.Contains("Battle: Player attacks Archer (Melee, Battle Charge)", log);
		Assert.Contains("removing Stun", log);
		Assert.Contains(log, l => l.Contains(": Stun ("));
		Assert.Contains("Melee: 4 power + Sword 2 + Rend 0", Since("seed 1"));
		Assert.Contains(Since("seed 1"), l => l.Contains(": Rend: 2 ("));
		Assert.Contains("Add As State: Berserker Rage -> Player", Since("press Talent 3"));
		List<string> whirl = Since("press Talent 2");
		Assert.Contains("Melee: 4 power + Sword 2 + Whirlwind 0", whirl);
		Assert.Contains("Melee: 4 power + Sword 4 + Whirlwind 0", whirl);
		Assert.Contains("End event: Ghoul Death Event", whirl);
		Assert.Contains("Trap Spikes off", whirl);
		// the next Barbarian level's hit points, as its advantage reads
		Assert.Contains("  text Barbarian Advantage: + 10 Hit Points (y 40)", Since("xp 600"));
		Assert.Equal(145, Player.sheet.hitpoints);
	}

	// Whirlwind on two monsters, the first behind a power field whose event ends the player's turn: the whirl does not
	// end it again, so the player keeps his extra turn
	[Fact]
	public void AWhirlwindThatAPowerFieldEndsDoesNotEndTheTurnAgain()
	{
		Play("talents-barbarian.txt", "A mana potion, then Whirlwind");
		Run("press Mana Potion", "wait 2", "press Talent 2", "wait 5");
		MapEntity[] around = Player.entity.GetSurroundingEntities().Where(e => e.type == EntityType.Enemy).ToArray();
		// The first monster's power field event ends the player's turn during the whirl.
		around[0].characterSheet.powerField = true;
		around[0].characterSheet.specialEvent = Levels.Event(new GameObject("Events"), "Power Field");
		// The second monster gets 100 hit points so it survives the whirl and could strike back.
		around[1].characterSheet.hitpoints = 100;
		around[1].characterSheet.RecoverHP(100);
		// This is the extra turn that must survive the whirl.
		Player.entity.AddTurns(1);
		Run("press Accept", "wait 5");
		Assert.Contains("End event: Power Field", Since("press Accept"));
		// No melee attack on the player means the turn was not ended a second time.
		Assert.DoesNotContain(Since("press Accept"), l => l.EndsWith(" attacks Player (Melee)"));
	}

	[Fact]
	public void TheShamansTalentsDoomStormAndHeal()
	{
		Play("talents-shaman.txt");
		Assert.Contains(Since("press Talent 4"), l => l.Contains(": Doom: 4 ("));
		List<string> storm = Since("seed 3");
		Assert.Contains("  dice Player: Shield, Critical", storm);
		Assert.Contains("  bar Ghoul: 8/12", storm);
		Assert.Contains("Loot: 3 gold", storm);
		List<string> heal = Since("press Mana Potion");
		Assert.Contains("Add As State: Healing Wave -> Player", heal);
		Assert.Contains(heal, l => l.Contains(": +1 ("));
		Assert.Contains("removing Healing Wave", Since("press Talent 1"));
	}

	[Fact]
	public void TheCircleOfRunesAddsMagicPowerAndIsSavedWithTheLevel()
	{
		Play("talents-circle.txt");
		Assert.Contains("  circle Circle of Runes at 3, 5", Since("press Talent 2"));
		Assert.Contains(Since("press Talent 3"), l => l.Contains(": Frozen ("));
		Assert.Contains(Since("press Talent 3"), l => l.Contains(": +1 mana ("));
		Assert.DoesNotContain("Battle: Archer attacks Player (Ranged)", Since("press Talent 3"));
		Assert.Contains("Magic: 6 power + Wind Strike 6", Since("press Cycle"));
		Assert.Contains("Circle of Runes:3, 5:1", log);

		Play("talents-continue.txt");
		Assert.Contains("Circle of Runes:3, 5:1", log);
		List<string> screen = Since("screen");
		Assert.Contains("  circle Circle of Runes at 3, 5", screen);
		Assert.Contains("  skill 2: Circle of Runes (greyed), mana 2", screen);
		Assert.Equal("Circle of Runes", MagicCircleLogic.instance.GetCircleAt(new Vector2(3, 5)).name);
	}

	[Fact]
	public void TheBoneShamanDrawsACircleSummonsAGhoulAndHealsItselfWithoutShowingThePlayersControls()
	{
		Play("talents-barbarian.txt");
		List<string> shaman = Since("press Left");
		Assert.Contains("End event: Shaman Rises", shaman);
		Assert.Contains("  circle Circle of Runes at 5, 1", shaman);
		Assert.Contains("  bar Ghoul: 12/12", shaman);
		Assert.True(Entity("Risen Ghoul #S0").summoned);
		// Only the lines from the shaman's first attack on are read.
		List<string> attack = log.Skip(log.IndexOf("Battle: Bone Shaman attacks Player (Melee)")).ToList();
		Assert.Contains("  circle Circle of Runes at 5, 2", attack);
		// The first HUD drawn after the shaman's attack must not show the player's shoot control.
		Assert.DoesNotContain(" shoot,", attack.First(l => l.StartsWith("  hud")));
		List<string> healed = Since("press Talent 4");
		Assert.Contains("Add As State: Healer -> Bone Shaman", healed);
		Assert.Contains("  bar Bone Shaman: 15/20", healed);
	}

	// Mana, the talent's own rule, the target, a passive and silence decide whether a talent can be used; a talent
	// that cannot be used ends the turn without spending mana.
	[Fact]
	public void ATalentCanBeUsedWithItsManaOnItsTargetUnlessSilenced()
	{
		StartInDungeon();
		Talent strike = Acquire("Wind Strike"), doom = Acquire("Doom"), healing = Acquire("Healing Wave"), elements = Acquire("Call of the Elements");
		MapEntity me = Player.entity, ghoul = Entity("Ghoul");
		// The positions set below are only meaningful relative to this start cell.
		Assert.Equal(new Vector2(5, 12), me.Position);
		Player.sheet.mana = 2;
		Assert.True(healing.CanBeUsed(me));
		Assert.False(healing.CanBeUsed(ghoul));
		// At its start cell the ghoul is out of Wind Strike's reach; the cell beside the player is
		// in reach.
		Assert.False(strike.CanBeUsed(ghoul));
		// Call of the Elements cannot be used, even on the player.
		Assert.False(elements.CanBeUsed(me));
		ghoul.Position = new Vector2(4, 12);
		Assert.True(strike.CanBeUsed(ghoul));
		ghoul.Position = new Vector2(3, 11);
		Assert.True(doom.CanBeUsed(ghoul));
		// A Doom already on the ghoul keeps a second one from being used on it.
		ghoul.characterSheet.AddState(Player.sheet, new CharacterState(ghoul.characterSheet, "Doom", CharacterState.Talented, 5) { talent = doom });
		Assert.False(doom.CanBeUsed(ghoul));
		Player.sheet.mana = 1;
		// One mana is below Healing Wave's cost.
		Assert.False(healing.CanBeUsed(me));
		Assert.False(healing.HasMana());
		// Activating without the mana spends nothing and adds no state.
		healing.Activate(me);
		Assert.Equal(1, Player.sheet.mana);
		Assert.False(Player.sheet.HasState("Healing Wave"));
		Player.sheet.mana = 5;
		// Silence blocks the talent and the whole talent logic even with mana to spare.
		Player.sheet.AddState(Player.sheet, "Silenced", CharacterState.Silenced, 2);
		Assert.False(healing.CanBeUsed(me));
		Assert.False(Talents.CanBeUsed(me));
	}

	// A state lasts its duration in turn updates and adding it again by name sets a new duration; a talented state's
	// hooks add to the sheet while it lasts.
	[Fact]
	public void AStateLastsItsDurationAndExpires()
	{
		StartInDungeon();
		CharacterSheet sheet = Player.sheet;
		Talent rage = Acquire("Berserker Rage");
		sheet.AddState(sheet, new CharacterState(sheet, "Berserker Rage", CharacterState.Talented, 2) { talent = rage });
		int damage;
		// The same seed before both rolls gives the same dice, so the difference is the rage
		// alone: half the plain damage, rounded, e.g. 8 plain gives 12 raged.
		UnityEngine.Random.seed = 1;
		int raged = sheet.GetDamage(AttackType.Melee, 1, null, out damage);
		Assert.True(sheet.HasState("Berserker Rage"));
		// With a duration of 2, the state is still there after one update and gone after the
		// second.
		sheet.UpdateStates();
		Assert.True(sheet.HasState("Berserker Rage"));
		sheet.UpdateStates();
		Assert.False(sheet.HasState("Berserker Rage"));
		UnityEngine.Random.seed = 1;
		int plain = sheet.GetDamage(AttackType.Melee, 1, null, out damage);
		Assert.Equal(Mathf.RoundToInt(plain * 0.5f), raged - plain);

		sheet.AddState(sheet, "Rooted", CharacterState.Rooted, 1);
		// Adding the state again sets the duration to 3, so it outlasts the one update that would
		// have ended the first.
		sheet.AddState(sheet, "Rooted", CharacterState.Rooted, 3);
		sheet.UpdateStates();
		Assert.True(sheet.HasState(CharacterState.Rooted));
		sheet.UpdateStates();
		sheet.UpdateStates();
		Assert.False(sheet.HasState(CharacterState.Rooted));
	}

	// Over time, at the turn start of the one who bears the state: Rend deals its hit again spread over its duration,
	// Doom grows by a third each turn, Healing Wave heals a quarter of the healer's magic power.
	[Fact]
	public void DamageOverTimeComesAtTheVictimsTurnStart()
	{
		StartInDungeon();
		Talent rend = Acquire("Rend"), doom = Acquire("Doom");
		CharacterSheet ghoul = Entity("Ghoul").characterSheet, archer = Entity("Archer").characterSheet;
		// A hit of 6 is spread over Rend's duration; one turn start leaves the ghoul at 10.
		rend.OnHit(ghoul.entity, 6);
		Assert.True(ghoul.HasState("Rend"));
		ghoul.TurnStart();
		Assert.Equal(10, ghoul.GetHP());
		// The duration of 1000 keeps Doom from expiring during the test. Its damage grows by a
		// third each turn: 3 to 4, then 4 to 5, which kills the archer left at 4.
		CharacterState doomed = new CharacterState(archer, "Doom", CharacterState.Talented, 1000) { talent = doom, damage = 3 };
		archer.AddState(Player.sheet, doomed);
		archer.TurnStart();
		Assert.Equal(4, doomed.damage);
		Assert.Equal(4, archer.GetHP());
		archer.TurnStart();
		Assert.Equal(5, doomed.damage);
		Assert.False(archer.entity.isAlive);
		Talent healing = Acquire("Healing Wave");
		// A debuff of 10 brings the player down to 20, so the heal can show.
		Player.sheet.OnAttack(null, AttackType.Debuff, 0, 10, 0, rend);
		Assert.Equal(20, Player.sheet.GetHP());
		Player.sheet.AddState(Player.sheet, new CharacterState(Player.sheet, "Healing Wave", CharacterState.Talented, 3) { talent = healing });
		Player.sheet.TurnStart();
		// A quarter of the player's magic power heals 1, from 20 to 21.
		Assert.Equal(21, Player.sheet.GetHP());
	}

	// Acquiring a talent unlocks the talents linked to it in the diagram, not those only beside it; without a point
	// nothing is acquired.
	[Fact]
	public void ATalentUnlocksOnlyTheTalentsLinkedToIt()
	{
		StartInDungeon();
		Player.talentPoints[0]++;
		// The Talent advantage opens the window with the point just given.
		Player.AddAdvantage(new[] { Advantages.Talent }, 0, 0);
		Run("wait 2", "tap Battle Charge", "tap Accept", "wait 1");
		List<string> first = Screen();
		Assert.Contains("  sprite Rend: Rend unlocked", first);
		Assert.Contains("  sprite Whirlwind: Whirlwind unlocked", first);
		Assert.Contains("  sprite Berserker Rage: Berserker Rage unlocked", first);
		Run("tap Berserker Rage", "tap Berserker Rage", "tap Accept", "wait 1");
		List<string> second = Screen();
		Assert.Contains("  sprite Fury of the Berserker: Fury of the Berserker unlocked", second);
		Assert.Contains("  sprite Powering Pain: Powering Pain unlocked", second);
		// Festering Wounds lies beside the acquired talents but is not linked to them, so it stays
		// locked.
		Assert.Contains("  sprite Festering Wounds: locked buff", second);
		// With no point left, the second tap opens no confirm, and Acquire adds nothing.
		Run("tap Whirlwind", "tap Whirlwind", "wait 1");
		Assert.DoesNotContain("panel Confirm", Screen());
		Run("tap Acquire", "wait 1");
		Assert.False(Talents.HasTalent("Whirlwind"));
		Assert.Equal(0, Player.talentPoints[0]);
	}
}
