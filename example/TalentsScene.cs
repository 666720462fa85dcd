// The talents part of the levels: a prefab for every talent at "Talents/<name>" (the trees in src/Resources/UI/talents.txt),
// the circle of runes at "Circles/Circle of Runes", the talent window's icons and the player's paths.
using System;
using System.Linq;
using UnityEngine;

public static partial class Levels
{
	static int talentCount;

	// A talent prefab: its icons, its place in the HUD atlas (active icons in a row at y 880, greyed ones at y 928),
	// its mana cost and its description "TALENT_<NAME>" in the screenplay.
	static T NewTalent<T>(string name, bool active, bool targeted, int mana) where T : Talent
	{
		T talent = new GameObject(name).AddComponent<T>();
		talent.isActive = active;
		talent.isTargeted = targeted;
		talent.baseManaCost = mana;
		talent.descriptionID = "TALENT_" + name.ToUpper().Replace(' ', '_');
		talent.skillIcon = new Texture2D(48, 48) { name = name + " skill" };
		talent.acquiredIcon = new Texture2D(48, 48) { name = name + " acquired" };
		talent.unlockedIcon = new Texture2D(48, 48) { name = name + " unlocked" };
		talent.activeSkillIconRect = new Rect(talentCount % 21 * 48, 880, 48, 48);
		talent.passiveSkillIconRect = new Rect(talentCount % 21 * 48, 928, 48, 48);
		talent.gunEmitterColors = new Color[0];
		talent.effectColor = Color.white;
		talentCount++;
		Engine.RegisterResource("Talents/" + name, talent.gameObject);
		return talent;
	}

	static void TalentPrefabs()
	{
		// Barbarian
		NewTalent<BattleCharge>("Battle Charge", true, true, 1);
		NewTalent<Whirlwind>("Whirlwind", true, false, 2).effectObject = Prefab("Whirlwind Effect");
		NewTalent<BerserkerRage>("Berserker Rage", true, false, 2);
		Rend rend = NewTalent<Rend>("Rend", true, true, 2);
		rend.duration = 3;
		rend.myBoostPrefab = NewTalent<FesteringWounds>("Festering Wounds", false, false, 0);
		rend.myBoostPrefab.isBoost = true;
		((FesteringWounds)rend.myBoostPrefab).damageMultiplier = 0.5f;
		NewTalent<HardSlam>("Hard Slam", true, true, 2);
		NewTalent<Execute>("Execute", true, true, 3);
		NewTalent<DazingBlow>("Dazing Blow", true, true, 2);
		NewTalent<Battlelust>("Battlelust", false, false, 0);
		NewTalent<DefensiveStance>("Defensive Stance", false, false, 0);
		NewTalent<FuryOfTheBerserker>("Fury of the Berserker", false, false, 0);
		NewTalent<MasterOfWeapons>("Master of Weapons", false, false, 0);
		NewTalent<Resilience>("Resilience", false, false, 0);
		NewTalent<PoweringPain>("Powering Pain", false, false, 0);
		NewTalent<IncinerateMelee>("Incinerating Blow", true, true, 2);

		// Assassin
		Aim aim = NewTalent<Aim>("Aim", true, false, 1);
		aim.myBoostPrefab = NewTalent<TalentBase>("Deadly Aim", false, false, 0);
		aim.myBoostPrefab.isBoost = true;
		NewTalent<Sprint>("Sprint", true, false, 1);
		NewTalent<Stealth>("Stealth", true, false, 2);
		NewTalent<StealthShot>("Stealth Shot", true, true, 2);
		NewTalent<AssassinShot>("Assassin Shot", true, true, 3);
		NewTalent<BlindingShot>("Blinding Shot", true, true, 2);
		NewTalent<Evasion>("Evasion", false, false, 0);
		NewTalent<Cover>("Cover", false, false, 0);
		NewTalent<ShootDuck>("Shoot and Duck", true, true, 2);
		NewTalent<PinningShot>("Pinning Shot", true, true, 2);
		NewTalent<PlagueShot>("Plague Shot", true, true, 3);
		NewTalent<HailOfArrows>("Hail of Arrows", true, true, 3);
		NewTalent<Petrify>("Petrify", true, true, 3);
		NewTalent<BlurringSpeed>("Blurring Speed", false, false, 0);

		// Shaman
		Strike wind = NewTalent<Strike>("Wind Strike", true, true, 1);
		wind.attackType = AttackType.Magic;
		wind.diceBonus = 1;
		wind.damageMultiplier = 1f;
		NewTalent<Thunderstorm>("Thunderstorm", true, true, 2).thunderstormPrefab = Prefab("Thunderstorm Effect");
		HealingWave healing = NewTalent<HealingWave>("Healing Wave", true, false, 2);
		healing.myBoostPrefab = NewTalent<NurturingWaves>("Nurturing Waves", false, false, 0);
		healing.myBoostPrefab.isBoost = true;
		NewTalent<Doom>("Doom", true, true, 2);
		NewTalent<Freeze>("Freeze", true, true, 2).attackType = AttackType.Magic;
		FrostShock frost = NewTalent<FrostShock>("Frost Shock", true, true, 2);
		frost.attackType = AttackType.Magic;
		frost.damageMultiplier = 1f;
		NewTalent<CoRTalent>("Circle of Runes", true, false, 2);
		NewTalent<CallOfTheElements>("Call of the Elements", false, false, 0);
		NewTalent<SpiritWalk>("Spirit Walk", false, false, 0);
		NewTalent<EarthSkin>("Earth Skin", false, false, 0);
		NewTalent<EnergizingWind>("Energizing Wind", false, false, 0);
		NewTalent<Reflection>("Reflection", true, false, 2);
		NewTalent<CuttingWinds>("Cutting Winds", true, true, 2).attackType = AttackType.Magic;
		NewTalent<Incinerate>("Incinerate", true, true, 3);

		// The monsters' own: the healer of the weakest monster, and the summoning of ghouls (a prefab named apart from the
		// level's own ghoul, so that the level can list it to make a summoned one again from a save).
		NewTalent<HealingWave>("Healer", true, true, 0);
		Summon summon = NewTalent<Summon>("Summon", true, false, 0);
		GameObject risen = Monster("Ghoul");
		risen.name = "Risen Ghoul";
		Engine.RegisterResource("Monsters/Risen Ghoul", risen);
		summon.summonables = new MapEntity[] { risen.GetComponent<MapEntity>() };
		summon.maxSummonsActive = 1;
		Talent.Load("Circle of Runes").dontEndTurn = true;

		GameObject circle = new GameObject("Circle of Runes");
		circle.AddComponent<CircleOfRunes>();
		Engine.RegisterResource("Circles/Circle of Runes", circle);

		// The player starts on each path's first level (the level-up menu offers the advantages of the second), with
		// some magic power for the shaman's talents.
		GameObject player = (GameObject)Resources.Load("NewPlayer");
		PlayerLogic paths = player.GetComponent<PlayerLogic>();
		paths.warriorLevel = paths.rangerLevel = paths.mageLevel = 1;
		player.GetComponent<CharacterSheet>().magicPower = 4;
	}

	// dungeon-1: a hooded figure waits in the far corner of the monsters' room. Once the ghoul and the archer are dead,
	// stepping into the room's other corner (left of it) shows it as a bone shaman, who summons a ghoul, heals the weakest
	// monster and draws a circle of runes.
	static void PlaceTalents(char c, GameObject map, GameObject events, Tile tile, int x, int z)
	{
		if (x != 5 || z != 3)
			return;
		GameObject shaman = Monster("Ghoul");
		shaman.name = "Bone Shaman";
		shaman.transform.position = new Vector3(x, 0, z - 2);
		shaman.animation.AddClip(new AnimationClip { length = 0.5f }, "magic1");
		shaman.animation.AddClip(new AnimationClip { length = 0.5f }, "magic2");
		MapEntity entity = shaman.GetComponent<MapEntity>();
		entity.type = EntityType.Friendly;
		entity.entityClass = "Bone Shaman";
		shaman.GetComponent<EnemyAI>().noHealthBars = true;
		CharacterSheet sheet = shaman.GetComponent<CharacterSheet>();
		sheet.displayName = "Bone Shaman";
		sheet.hitpoints = 20;
		sheet.magicPower = 4;
		shaman.AddComponent<TalentLogic>().talentPrefabs = new Talent[] { Talent.Load("Summon"), Talent.Load("Healer"), Talent.Load("Circle of Runes") };

		ShortMessage message = Action<ShortMessage>(events, "Shaman Message");
		message.speaker = "You";
		message.messageId = "SHAMAN_RISES";
		SetEntityType hostile = Action<SetEntityType>(events, "Shaman Turns");
		hostile.entityName = "Bone Shaman";
		hostile.newType = EntityType.Enemy;
		Aggrevate attack = Action<Aggrevate>(events, "Shaman Attacks");
		attack.targetName = "Bone Shaman";
		tile.mapEvent = Event(events, "Shaman Rises", message, hostile, attack);
		tile.mapEvent.disposable = true;
		tile.mapEvent.conditions = new[] { "Ghoul", "Archer" }.Select(name => Condition<IsDead>(events, name + " Is Dead", false)).ToArray();
		((IsDead)tile.mapEvent.conditions[0]).target = "Ghoul";
		((IsDead)tile.mapEvent.conditions[1]).target = "Archer";
		EntitiesLogic logic = GameObject.Find("Logic").GetComponent<EntitiesLogic>();
		logic.inactiveEntities = logic.inactiveEntities.Concat(new[] { (GameObject)Resources.Load("Monsters/Risen Ghoul") }).ToArray();
	}

	// The talent window's icons.
	static void TalentsWindow(TalentsUI talents)
	{
		talents.emptyIcon = new Texture2D(48, 48) { name = "empty slot" };
		talents.lockedIcon = new Texture2D(48, 48) { name = "locked" };
		talents.lockedBuffIcon = new Texture2D(48, 48) { name = "locked buff" };
		talents.selectorTexture = new Texture2D(48, 48) { name = "selector" };
	}

	// The skill bar as the HUD draws it (each skill button by its talent, usable or greyed out, and its mana cost) and the magic circles.
	public static void TalentsScreen(Action<string> print)
	{
		if (GUISpriteUI.instance == null || PlayerLogic.Instance == null)
			return;
		Talent[] skills = PlayerLogic.Instance.GetComponent<TalentLogic>().GetActiveTalents().Where(t => t != null).ToArray();
		GUISprite[] buttons = GUISpriteUI.instance.sprites.Where(s => s.name == "skills" && !s.hidden).ToArray();
		for (int i = 0; i < buttons.Length && i < skills.Length; i++)
		{
			bool usable = buttons[i].uvFrame.Equals(new UVRect(skills[i].activeSkillIconRect, GUISpriteUI.instance.textureSize));
			print("  skill " + (i + 1) + ": " + skills[i].name + (usable ? "" : " (greyed)") + ", mana " + skills[i].manaCost);
		}
		foreach (MagicCircle circle in Engine.AllObjects().Select(o => o.GetComponent<MagicCircle>()).Where(c => c != null))
			print("  circle " + circle.name + " at " + circle.position.x + ", " + circle.position.y);
	}
}
