using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The combat jobs in dungeon-1, played from the main menu through the host's scenes with the example scripts of a fight
// won and a fight lost (their dice follow the seed each sets at the door), then the rules that the fights rest on.
public class CombatTests : GameTest
{
	// Dice faces forced on a sheet through a talented state, as a talent that converts rolls does
	class LoadedDice : Talent
	{
		public int[] attack, defence;
		protected override int GetManaCost() { return 0; }
		protected override bool CanBeUsedOn(MapEntity target) { return true; }
		protected override void ActivateOn(MapEntity target) { }
		public override int GetCombatValue(AttackType attackType, int baseValue) { return 0; }
		public override int GetDamage(int baseDamage) { return 0; }
		public override void OnHit(MapEntity entity, int damage) { }

		public override int[] StateConvertRolls(int[] results, AttackType attackType, bool isDefensive)
		{
			// The attacker reads the attack list and the defender the defence list, so one object
			// serves both sides.
			int[] faces = isDefensive ? defence : attack;
			// Dice past the list read as Miss: a list C, H against three dice gives C, H, Miss.
			return results.Select((r, i) => i < faces.Length ? faces[i] : DiceHolder.Miss).ToArray();
		}
	}

	static MapEntity Monster(string name)
	{
		return Engine.AllObjects().First(o => o.name == name).GetComponent<MapEntity>();
	}

	static CharacterSheet Player
	{
		get { return PlayerLogic.Instance.sheet; }
	}

	static void LoadDice(CharacterSheet sheet, int[] attack, int[] defence)
	{
		LoadedDice dice = new GameObject("Loaded Dice").AddComponent<LoadedDice>();
		dice.attack = attack;
		dice.defence = defence;
		// Lasts 99 turns, so it does not run out during a test.
		sheet.AddState(sheet, new CharacterState(sheet, "Loaded", CharacterState.Talented, 99) { talent = dice });
	}

	// Opening the door starts combat (trap on, target, health bars); on its turn the archer notices the player and wakes the ghoul
	[Fact]
	public void CombatStartsWhenTheArcherSeesThePlayerAndWakesTheGhoul()
	{
		Play("combat-won.txt", "The archer shoots back");
		// Only the lines from the seed step up to the first Shoot, so later turns cannot satisfy
		// these checks.
		List<string> start = log.Skip(log.IndexOf("> seed 4")).TakeWhile(l => l != "> press Shoot").ToList();
		Assert.Contains("Trap Spikes on", start);
		Assert.Contains(start, l => l.StartsWith("  text Enemy: Skeleton Archer"));
		Assert.Contains(start, l => l.StartsWith("  hud ") && l.Contains(" shoot,"));
		Assert.Contains("  bar Skeleton Archer: 8/8", start);
		Assert.Contains("  bar Ghoul: 12/12", start);
		Assert.True(EntitiesLogic.Instance.activeMonsters);
		Assert.False(Monster("Archer").GetComponent<EnemyAI>().UseNeutralIdle(), "the archer chases");
		Assert.False(Monster("Ghoul").GetComponent<EnemyAI>().UseNeutralIdle(), "the ghoul chases");
		Assert.Contains("#TC.#.P.@/.M.#", log);
	}

	// The player's roll waits for OK; the ghoul defends; 1 hit within toughness 1 takes the armor (0) off 4 power + the sword's 4.
	// The ghoul strikes back: the player's defence dice wait, and their reroll costs a mana
	[Fact]
	public void MeleeRollsTheDiceAndTheDefenderRollsBeforeTheDamage()
	{
		Play("combat-won.txt", "The archer is dead");
		Run("press Right", "wait 1.5");
		List<string> roll = Screen();
		Assert.Contains("Battle: Player attacks Ghoul (Melee)", log);
		Assert.Contains("  dice Player: Shield, Hit, Shield", roll);
		Assert.Contains(roll, l => l.StartsWith("  hud ") && l.Contains("reroll, ok"));
		Run("press Accept", "wait 3");
		// 1 net hit stays within the ghoul's toughness 1, so armor 0 comes off 4 + 4 = 8, and 12 -
		// 8 = 4.
		Assert.Contains("Battle: 1 hits, 0 blocked", Since("press Accept"));
		Assert.Contains("Melee: 4 power + Sword 4", Since("press Accept"));
		List<string> defence = Screen();
		Assert.Contains("  bar Ghoul: 4/12", defence);
		Assert.Contains("  dice Ghoul: Critical, Critical", defence);
		Assert.Contains("  dice Player: Miss, Shield, Shield", defence);
		Run("press Reroll", "wait 1.5");
		Assert.Contains("Battle: 4 hits, 2 blocked", Since("press Reroll"));
		Assert.Equal(23, Player.GetHP());
		Assert.Equal(3, Player.mana);
	}

	[Fact]
	public void ShootTheTargetAndCycleBetweenTargets()
	{
		Play("combat-won.txt", "The player's turn");
		Run("press Cycle", "wait 0.5");
		Assert.Equal("Ghoul", ControlLogic.Instance.currentTarget.name);
		Run("press Cycle", "wait 0.5");
		Assert.Equal("Archer", ControlLogic.Instance.currentTarget.name);
		Run("press Shoot", "wait 1.5", "press Accept", "wait 2");
		Assert.Contains("Battle: Player attacks Archer (Ranged)", log);
		// Only the start is matched; the crossbow's own number is not checked here.
		Assert.Contains(Since("press Accept"), l => l.StartsWith("Ranged: 3 power + Crossbow"));
	}

	// The archer shoots from afar; the ghoul walks its path to the player and strikes when next to it
	[Fact]
	public void EnemiesShootFromAfarAndStrikeWhenNext()
	{
		Play("combat-won.txt", "The ghoul dies");
		int shot = log.IndexOf("Battle: Archer attacks Player (Ranged)");
		int walk = log.IndexOf("Ghoul: Moving with path");
		int strike = log.IndexOf("Battle: Ghoul attacks Player (Melee)");
		// shot >= 0 proves the shot was logged, and the indexes must run shot, walk, strike.
		Assert.True(shot >= 0 && shot < walk && walk < strike, string.Join("\n", log));
		Assert.Contains("#TC.#.P.@M...#", log);
	}

	[Fact]
	public void DeadMonstersGiveLootAndXpThenCombatEndsAndTheLevelUpMenuOpens()
	{
		Play("combat-won.txt");
		Assert.Equal(2, log.Count(l => l == "Loot: Healing Potion"));
		Assert.Equal(8, PlayerLogic.Instance.gold);
		Assert.Equal(3, Player.GetPotionCount(PotionType.Healing));
		Assert.Contains(log, l => l.StartsWith("  text +25 XP: +25 XP"));
		Assert.Contains("End event: Ghoul Notice Event", log);
		Assert.Contains("End event: Ghoul Death Event", log);
		Assert.Equal("Yes", Meta.GetVariable("GhoulSlain"));
		Assert.Contains("Trap Spikes off", log);
		Assert.False(TilemapLogic.Instance.GetTileAt(new Vector2(2, 3)).IsTrapActive());
		Assert.False(EntitiesLogic.Instance.activeMonsters);
		List<string> screen = Screen();
		Assert.DoesNotContain(screen, l => l.StartsWith("  bar Ghoul") || l.StartsWith("  bar Skeleton"));
		Assert.Contains("panel LevelUp", screen);
	}

	// Below its evade threshold the ghoul next to the player steps away, to the tile farthest from him within its range (3) of
	// its start, instead of striking
	[Fact]
	public void EvadingEnemyStepsAwayWithinItsRange()
	{
		Play("combat-won.txt", "The archer is dead");
		MapEntity ghoul = Monster("Ghoul");
		ghoul.GetComponent<EnemyAI>().evadeThreshold = 2;
		ghoul.GetComponent<EnemyAI>().enemyRange = 3;
		Run("press Accept", "wait 3");
		Assert.DoesNotContain("Battle: Ghoul attacks Player (Melee)", Since("press Accept"));
		// Compared to two decimal places, since the distance is a float.
		Assert.Equal(2, Vector2.Distance(ghoul.Position, PlayerLogic.Instance.entity.Position), 2);
	}

	// A monster on its rounds that cannot reach its waypoint (in a wall) waits its turn out
	[Fact]
	public void WaypointOutOfReachIsWaitedFor()
	{
		Log("level dungeon-1", "wait 3");
		EnemyAI ghoul = Monster("Ghoul").GetComponent<EnemyAI>();
		ghoul.waypoints = new[] { new GameObject("Waypoint").transform };
		// currentMode is private, so it is set by reflection; renaming the field breaks this
		// lookup.
		typeof(EnemyAI).GetField("currentMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ghoul, EnemyAI.AIMode.Waypoints);
		Vector2 at = ghoul.GetComponent<MapEntity>().Position;
		ghoul.RunTurn();
		Run("wait 1");
		Assert.Contains("Path was blocked", log);
		Assert.Equal(at, ghoul.GetComponent<MapEntity>().Position);
	}

	// After the fight a click on the bone shaman, who stands friendly but is no one to talk to, walks the player next to him, and his turn goes on
	[Fact]
	public void ClickOnAFriendlyMonsterWalksNextToIt()
	{
		Play("combat-won.txt");
		// The level-up menu that opens after the win is closed first, so the click reaches the
		// map.
		Run("tap Barbarian", "wait 2", "tap Battle Charge", "wait 1", "tap Accept", "wait 1", "tap Done", "wait 2");
		MapEntity shaman = Monster("Bone Shaman");
		// The shaman's world position is turned into screen pixels to click on him.
		Vector3 at = Camera.main.WorldToScreenPoint(shaman.transform.position);
		Run("click " + (int)at.x + " " + (int)at.y, "wait 3");
		Assert.DoesNotContain(Since("click"), l => l.Contains("Exception"));
		Vector2 next = PlayerLogic.Instance.entity.Position;
		// The player ends one tile to the west of the shaman.
		Assert.Equal(new Vector2(1, 0), shaman.Position - next);
		Run("press Left", "wait 2");
		Assert.NotEqual(next, PlayerLogic.Instance.entity.Position);
	}

	// Mana potion refused at full mana, healing potion drunk (+15) without ending the turn; Accept then skips the turn
	[Fact]
	public void PotionsAndSkip()
	{
		Play("combat-lost.txt", "The player is dead");
		List<string> mana = Since("press Mana Potion");
		Assert.Contains("  bar You: 13/30, mana 5", mana);
		Assert.Contains("  manacount: 1", mana);
		List<string> healing = Since("press Healing Potion");
		Assert.Contains("  bar You: 28/30, mana 5", healing);
		Assert.Contains("  healingcount: 0", healing);
		Assert.Contains(healing, l => l.StartsWith("  hud ") && l.Contains(" skip,") && l.Contains(" shoot,"));
		// The first Accept after the healing potion. The very next log line is the trap, so no
		// other turn comes between them.
		int skip = log.IndexOf("> press Accept", log.IndexOf("> press Healing Potion"));
		Assert.Equal("Trap Spikes hits Player", log[skip + 1]);
		Assert.Equal("Battle: Archer attacks Player (Ranged)", log.Skip(skip).First(l => l.StartsWith("Battle")));
	}

	[Fact]
	public void TheTrapHurtsInCombatAndPathsGoAroundIt()
	{
		Play("combat-lost.txt", "A mana potion");
		Assert.Contains("Warning: It's a trap", log);
		Assert.Contains("Trap Spikes hits Player", Since("press Down"));
		Assert.Contains("#####D####@..#", log);
		Assert.True(TilemapLogic.Instance.GetTileAt(new Vector2(2, 3)).IsTrapActive());
	}

	[Theory]
	[InlineData("Restart", 0)]
	[InlineData("Load", 0)]
	public void PlayerDeathShowsGameOverThenTheLevelStartsAgain(string button, int dead)
	{
		Play("combat-lost.txt", "The player is dead");
		Assert.True(PlayerLogic.Instance.dead);
		List<string> screen = Screen();
		Assert.Contains("panel GameOver", screen);
		Assert.Contains("  UIButton Restart: Restart", screen);
		Assert.Equal(1, Meta.GetSavedInt("dead", 0));
		Run("tap " + button, "wait 3");
		// Both Restart and Load clear the death count back to 0.
		Assert.Equal(dead, Meta.GetSavedInt("dead", 0));
		Assert.Equal("dungeon-1", Application.loadedLevelName);
		Assert.False(PlayerLogic.Instance.dead);
		Assert.Equal(30, Player.GetHP());
		Assert.Equal(new Vector2(5, 12), PlayerLogic.Instance.entity.Position);
	}

	// Damage less armor while the hits stay within toughness (deflection and magic resistance for magic), all of it past them;
	// a hit past them pierces and shakes the camera for half a second
	[Theory]
	[InlineData(AttackType.Melee, 1, 8, 6)]
	[InlineData(AttackType.Melee, 2, 8, 8)]
	[InlineData(AttackType.Ranged, 1, 2, 0)]
	[InlineData(AttackType.Magic, 1, 8, 5)]
	[InlineData(AttackType.Magic, 2, 8, 8)]
	public void DamageAgainstToughnessArmorAndPiercing(AttackType type, int hits, int damage, int taken)
	{
		Log("level dungeon-1", "wait 3");
		// Toughness 1, armor 2. Melee 8 with one hit loses the armor: 8 - 2 = 6. Two hits pass
		// toughness and deal all 8, for magic as well.
		Player.baseToughness = Player.baseDeflection = 1;
		Player.baseArmor = 2;
		Player.magicResistance = 3;
		Assert.Equal(taken, Player.OnAttack(Monster("Ghoul"), type, hits, damage, 0, null));
		// The player starts at 30.
		Assert.Equal(30 - taken, Player.GetHP());
		// Only hits past toughness 1 shake the camera; the shake is over by the end of a second.
		Assert.Equal(hits > 1, Follow.instance.shake);
		Run("wait 1");
		Assert.False(Follow.instance.shake);
	}

	// A hit past toughness without an attacker (a trap's, a state's) pierces as any other
	[Fact]
	public void PiercingHitWithoutAnAttacker()
	{
		Log("level dungeon-1", "wait 3");
		// With toughness 0, 2 hits pierce: all 8 is taken, and 30 - 8 = 22.
		Player.baseToughness = 0;
		Assert.Equal(8, Player.OnAttack(null, AttackType.Melee, 2, 8, 0, null));
		Assert.Equal(22, Player.GetHP());
	}

	// A state given again extends the one of its name, also past the slot of a state taken off before it
	[Fact]
	public void StateGivenAgainExtendsItsNamesakeAfterAGap()
	{
		Log("level dungeon-1", "wait 3");
		Assert.True(Player.AddState(Player, "Bleed", CharacterState.Bleeding, 3));
		Assert.True(Player.AddState(Player, "Rage", CharacterState.Raged, 3));
		Player.RemoveState("Bleed");
		// false means the state already on was extended, although Bleed's slot before it is now
		// empty.
		Assert.False(Player.AddState(Player, "Rage", CharacterState.Raged, 5));
		Player.RemoveState("Rage");
		Assert.False(Player.HasState("Rage"));
	}

	// A talented state whose talent is not found (its caster gone) adds nothing to the damage
	[Fact]
	public void UnresolvedTalentedStateAddsNoDamage()
	{
		Log("level dungeon-1", "wait 3");
		Player.AddState(Player, "Lost", CharacterState.Talented, 3);
		int talentDamage;
		Player.GetDamage(AttackType.Melee, 1, null, out talentDamage);
		Assert.Equal(0, talentDamage);
	}

	void Log(params string[] steps)
	{
		log.Clear();
		Host.Start(data, log.Add);
		Run(steps);
	}

	// Hits (Critical two) less the defender's shields; the net hits meet the ghoul's toughness 1 and armor 3 (power 10)
	[Fact]
	public void NetHitsAreTheHitsLessTheShields()
	{
		// Power 10, ghoul armor 3, toughness 1, HP 12. C H M against S M is 3 - 1 = 2 past
		// toughness, so 10. C against S is 1 within it, so 10 - 3 = 7. Shields in the attack count
		// for nothing.
		int C = DiceHolder.Critical, H = DiceHolder.Hit, M = DiceHolder.Miss, S = DiceHolder.Shield;
		var cases = new[]
		{
			new { attack = new[] { C, H, M }, defence = new[] { S, M }, taken = 10 },
			new { attack = new[] { C, M, M }, defence = new[] { S, M }, taken = 7 },
			new { attack = new[] { H, S, M }, defence = new[] { S, S }, taken = 0 },
			new { attack = new[] { S, S, M }, defence = new[] { M, M }, taken = 0 },
		};
		Play("combat-won.txt", "The player's turn");
		MapEntity ghoul = Monster("Ghoul");
		// Without the weapon the power is exactly the 10 set here.
		Player.equipped[0] = null;
		Player.meleePower = 10;
		ghoul.characterSheet.baseArmor = 3;
		foreach (var c in cases)
		{
			// Refreshed each case, since 12 - taken assumes a ghoul at full 12. Mana 0 means no
			// reroll is offered that would wait for input.
			Player.Refresh();
			Player.mana = 0;
			ghoul.characterSheet.Refresh();
			LoadDice(Player, c.attack, c.defence);
			LoadDice(ghoul.characterSheet, c.attack, c.defence);
			bool ended = false;
			BattleHandler.instance.InitiateBattle(PlayerLogic.Instance.entity, ghoul, AttackType.Melee, () => ended = true, null);
			// A battle that never ends fails after 300 frames instead of hanging.
			for (int i = 0; i < 300 && !ended; i++)
			{
				Host.Frames(1);
			}
			Assert.True(ended);
			Assert.Equal(12 - c.taken, ghoul.characterSheet.GetHP());
		}
	}

	// The reroll is offered to the player once a turn when a die misses its face (Hit or Critical, Shield in defence), and it
	// costs a mana unless it is free
	[Theory]
	[InlineData(false, true, 5, false, false, true, 4)]
	[InlineData(false, false, 5, false, false, false, 5)]
	[InlineData(false, true, 0, false, false, false, 0)]
	[InlineData(false, true, 0, true, false, true, 0)]
	[InlineData(false, true, 5, false, true, false, 5)]
	[InlineData(true, true, 5, false, false, true, 4)]
	public void RerollConditions(bool defence, bool miss, int mana, bool free, bool used, bool offered, int manaAfter)
	{
		Log("level dungeon-1", "wait 3");
		int face = defence ? DiceHolder.Shield : DiceHolder.Hit;
		// A Critical counts as the attack face, so with no Miss among the dice no reroll is
		// offered.
		int[] faces = { defence ? face : DiceHolder.Critical, miss ? DiceHolder.Miss : face };
		LoadDice(Player, faces, faces);
		Player.mana = mana;
		PlayerLogic.Instance.rerollUsed = used;
		int[] rolled = null;
		PlayerLogic.Instance.entity.Roll(2, AttackType.Melee, (results, roller) => rolled = results, face, PlayerLogic.Instance.entity, 0.1f, defence, free);
		Run("wait 1");
		Assert.Equal(offered, Screen().Any(l => l.StartsWith("  hud ") && l.Contains("reroll, ok")));
		// While the reroll is offered the roll waits, so the callback has not run.
		Assert.Equal(offered, rolled == null);
		// Pressed in every case; the roll must finish with or without an offer.
		Run("press Reroll", "wait 1");
		Assert.NotNull(rolled);
		Assert.Equal(manaAfter, Player.mana);
	}

	// A monster's dice rolled without an opponent (as a talent rolls them) settle and hide, also after a roll against the
	// player; a roll after one that a talented state converted keeps its own dice
	[Fact]
	public void DiceWithoutAnOpponentAndAfterAConvertedRoll()
	{
		int C = DiceHolder.Critical;
		Play("combat-won.txt", "The player's turn");
		MapEntity ghoul = Monster("Ghoul");
		int[] rolled = null;
		DiceHolder.Rolled done = (results, roller) => rolled = results;
		// No opponent, as when a talent rolls.
		ghoul.Roll(2, AttackType.Melee, done, DiceHolder.Hit, null, 0.1f, false, false);
		Run("wait 1");
		Assert.Equal(2, rolled.Length);
		LoadDice(ghoul.characterSheet, new[] { C, C, C }, new int[0]);
		ghoul.Roll(3, AttackType.Melee, done, DiceHolder.Hit, PlayerLogic.Instance.entity, 0.1f, false, false);
		Run("wait 1");
		// The loaded state turns all three into Critical.
		Assert.Equal(new[] { C, C, C }, rolled);
		ghoul.characterSheet.RemoveState("Loaded");
		ghoul.Roll(2, AttackType.Melee, done, DiceHolder.Hit, null, 0.1f, false, false);
		Run("wait 1");
		// Without the state the count again follows the two dice asked for.
		Assert.Equal(2, rolled.Length);
		Assert.DoesNotContain(Screen(), l => l.StartsWith("  dice Ghoul"));
	}

	// A potion is refused at full hit points or mana and when none is left; drinking one takes it from the count
	[Fact]
	public void PotionRefusal()
	{
		Log("level dungeon-1", "wait 3", "press Healing Potion", "wait 1.5", "press Mana Potion", "wait 1.5");
		// At full HP and mana both potions are refused, so one of each is left.
		Assert.Equal(1, Player.GetPotionCount(PotionType.Healing));
		Assert.Equal(1, Player.GetPotionCount(PotionType.Mana));
		Player.OnAttack(null, AttackType.Melee, 0, 20, 0, null);
		Player.mana = 1;
		Run("press Healing Potion", "wait 1.5", "press Mana Potion", "wait 1.5");
		// 30 - 20 = 10, and the potion's 15 makes 25. Mana 1 becomes 4.
		Assert.Equal(25, Player.GetHP());
		Assert.Equal(4, Player.mana);
		Assert.Equal(0, Player.GetPotionCount(PotionType.Healing));
		Run("press Healing Potion", "wait 1.5");
		// With no healing potion left the press changes nothing.
		Assert.Equal(25, Player.GetHP());
	}
}
