using System;
using System.IO;
using UnityEngine;
using Xunit;

// One attack through MapEntity, DiceHolder and CharacterSheet as a level joins them, run frame by frame
public class BattleHandlerTests : IDisposable
{
	/// <summary>
	/// A fresh folder per test object, and xUnit makes one per test, so no test reads another's
	/// prefs or saves; Dispose removes it.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "battle-test-" + Guid.NewGuid().ToString("N"));

	// A talent that only records the hook BattleHandler calls after every attack
	class RecordingTalent : Talent
	{
		public int calls;
		/// <summary>
		/// Starts at -1 so a test can tell that OnHit never ran apart from a call that passed 0.
		/// </summary>
		public int damage = -1;
		/// <summary>
		/// Every value is zero, so the talent adds nothing and the expected HP follows from the two
		/// sheets alone.
		/// </summary>
		protected override int GetManaCost() { return 0; }
		protected override bool CanBeUsedOn(MapEntity target) { return true; }
		protected override void ActivateOn(MapEntity target) { }
		public override int GetCombatValue(AttackType attackType, int baseValue) { return 0; }
		public override int GetDamage(int baseDamage) { return 0; }
		public override void OnHit(MapEntity entity, int damage) { calls++; this.damage = damage; }
	}

	public void Dispose()
	{
		if (Directory.Exists(data))
		{
			Directory.Delete(data, true);
		}
	}

	static MapEntity Entity(string name, int meleeDice, int meleePower)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<AudioSource>();
		Animation animation = go.AddComponent<Animation>();
		foreach (string clip in new[] { "idle", "hit", "melee1", "melee2" })
		{
			animation.AddClip(new AnimationClip { length = 0.2f }, clip);
		}
		CharacterSheet sheet = go.AddComponent<CharacterSheet>();
		sheet.inventory = new Item[0];
		sheet.hitpoints = 100;
		sheet.melee = meleeDice;
		sheet.meleePower = meleePower;
		// With toughness 100 the HP 100 target is never pierced here; 12 dice at power 10 leave it
		// at 90.
		sheet.baseToughness = 100;
		go.AddComponent<DiceHolder>().diceObjects = new[] { new GameObject("die"), new GameObject("die"), new GameObject("die") };
		go.AddComponent<Renderer>();
		MapEntity entity = go.AddComponent<MapEntity>();
		entity.type = EntityType.Monster;
		// The battle runs without animation; the idle test sets this back to false.
		entity.notAnimated = true;
		return entity;
	}

	// An attacker with the given dice and power 10, with the recording talent, against a target without defense dice
	CharacterSheet Attack(int attackDice, out RecordingTalent talent)
	{
		Engine.Reset(data);
		string log = "";
		// The log is gathered so that a failed assert can print it.
		Engine.log = line => log += line + "\n";
		Settings.gore = false;
		Settings.fastDice = true;
		// A fixed seed gives the same dice on every run, so the expected HP stays stable.
		UnityEngine.Random.seed = 7;
		MapEntity attacker = null, target = null;
		RecordingTalent recorder = null;
		Engine.Build(() =>
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			GameObject level = new GameObject("Level");
			level.AddComponent<BattleHandler>().attackEffects = new GameObject[0];
			level.AddComponent<GUILogic>().diceLight = new GameObject("dice light");
			level.AddComponent<Floaters>().enabled = false;
			attacker = Entity("Attacker", attackDice, 10);
			target = Entity("Target", 0, 0);
			// One tile to the right of the attacker at the origin, so it stands next to it for the
			// melee attack.
			target.transform.position = new Vector3(1, 0, 0);
			recorder = attacker.gameObject.AddComponent<RecordingTalent>();
		});
		Engine.Frame();
		bool ended = false;
		BattleHandler.instance.InitiateBattle(attacker, target, AttackType.Melee, () => ended = true, recorder);
		// The 500-frame cap makes a battle that never calls back fail the assert instead of
		// hanging.
		for (int i = 0; i < 500 && !ended; i++)
		{
			Engine.Frame();
		}
		Assert.True(ended, "the attack ends the turn; log:\n" + log);
		talent = recorder;
		return target.characterSheet;
	}

	// An animated entity without a controller stands idle when it is enabled
	[Fact]
	public void AnimatedEntityWithoutAControllerGoesIdleWhenEnabled()
	{
		Engine.Reset(data);
		MapEntity entity = null;
		Engine.Build(() =>
		{
			entity = Entity("Figure", 0, 0);
			entity.notAnimated = false;
		});
		Assert.True(entity.animation["idle"].enabled);
	}

	[Fact]
	public void CountHitsCountsHitOneAndCriticalTwo()
	{
		// Critical 2 + Hit 1 + Critical 2 = 5; Miss and Shield count 0.
		Assert.Equal(5, BattleHandler.CountHits(new[] { DiceHolder.Critical, DiceHolder.Hit, DiceHolder.Miss, DiceHolder.Shield, DiceHolder.Critical }));
		Assert.Equal(0, BattleHandler.CountHits(new[] { DiceHolder.Miss, DiceHolder.Shield }));
	}

	// A hit takes the attacker's power off the target's HP; a miss leaves it, and the talent's OnHit comes after both
	[Theory]
	[InlineData(12, 90, 10)]
	[InlineData(0, 100, 0)]
	public void AttackDealsThePowerOnAHitAndAlwaysCallsTheTalentsOnHit(int attackDice, int hp, int damage)
	{
		RecordingTalent talent;
		Assert.Equal(hp, Attack(attackDice, out talent).GetHP());
		Assert.Equal(1, talent.calls);
		Assert.Equal(damage, talent.damage);
	}
}
