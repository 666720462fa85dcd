/*
 * Drives the player character: experience and levels, a three-path advancement scheme, the status
 * bar, saving and loading, and game over. AwardXP only flags a pending level-up. The next RunTurn
 * calls NextLevel instead of starting a turn, which raises the level and, after a delay, opens the
 * level-up menu. SelectNextLevel raises one path and applies that path's advantage; a Talent
 * advantage opens the talents window and keeps the controls hidden. State is written by
 * GetSaveString and restored by LoadFromString, usually reached through SendMessage from
 * LoadPlayer or InitializePlayer. All of these paths share the static instance assigned in
 * OnAwake.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MapEntity))]
public class PlayerLogic : EntityController, Savable {
	public static PlayerLogic Instance {
		get { return instance; }
	}
	public MapEntity entity {
		get { return myEntity; }
	}
	public CharacterSheet sheet {
		get { return mySheet; }
	}
	
	private static PlayerLogic instance;
	/// <summary>
	/// XP thresholds: levels[level] is the total experience needed to leave the current level, e.g.
	/// level 1 needs 50. There are 21 entries.
	/// </summary>
	private int[] levels = new int[] { 0, 50, 100, 300, 600, 1000, 1500, 2100, 3000, 4000, 5500, 
									     7400, 9500, 12000, 15000, 19000, 24000, 30000, 40000, 55000, 100000 };
	public int warriorLevel = 0;
	public int mageLevel = 0;
	public int rangerLevel = 0;
	public int engineerLevel = 0;
	public int level = 1;
	/// <summary>
	/// Guards NextLevel against running twice; only OpenLevelUpMenu clears it.
	/// </summary>
	private bool nextLevelLaunched;
	public int experience;
	/// <summary>
	/// Set by AwardXP, consumed by RunTurn and cleared in SelectNextLevel; it is saved as
	/// "levelUp".
	/// </summary>
	private bool levelUpWaiting;
	/// <summary>
	/// Indices follow the path ids 0 warrior, 1 ranger, 2 mage.
	/// </summary>
	public int[] talentPoints = new int[] { 0, 0, 0, 0 };
	public bool isLoaded;
	public int gold;
	private float health;
	public bool dead;
	public Texture2D portrait;
	public AudioClip gameOverClip;
	public AudioClip levelUpClip;
	public bool rerollUsed;
	public MapEvent firstLevelEvent;
	
	public GameObject levelUpEffect;
	
	/// <summary>
	/// Indexed by the integer value of an Advantages member. "$c" is replaced by the path name and
	/// "$hp" by a hitpointsPerLevel entry.
	/// </summary>
	public string[] advantageDescriptions = new string[] { "None", 
														   "+1 Melee Dice",
														   "+1 Ranged Dice",
														   "+1 Magic Dice",
														   "+10 to Melee Power",
														   "+10 to Base Armor",
														   "+10 to Magic Resistance",
														   "A $c New Talent",
														   "+ $hp Hit Points",
														   "+1 to Engineering",
														   "+10 Ranged Power",
														   "+10 Magic Power",
														   ""
														 };
														 
	/// <summary>
	/// Indexed by a path level. For example, warriorAdvantages[7] is HitPoints and this table's [7]
	/// is 10, so that advantage adds 10 hit points; the later warrior entries at 9, 13 and 17 give
	/// 20, 30 and 50.
	/// </summary>
	private int[] hitpointsPerLevel = new int[] { 0, // Didn't yet reach level 2
											      0, 
											      0, 
											      0, 
											      0, 
											      0, 
											      0, 
											     10, // Level 2
											      0, 
											     20, // Level 4
											      0, 
											      0, 
											      0, // Level 7
											     30, // Level 8
                                                  35,
											      0, 
											      0, 
											     50,
											      0, 
											      0
											    };
	
	/// <summary>
	/// Indexed by warriorLevel before SelectNextLevel increments it. Levels at or beyond the 20
	/// entries grant no advantage.
	/// </summary>
	private Advantages[] warriorAdvantages = new Advantages[] { Advantages.None,       // Didn't yet reach level 2
																Advantages.Talent,    
															   	Advantages.MeleeDice, 
															   	Advantages.Talent,    
															   	Advantages.Talent,    
															   	Advantages.MeleeDice, // Level 5
															   	Advantages.Talent,    
															   	Advantages.HitPoints, // +10
															   	Advantages.Talent,    
															   	Advantages.HitPoints, // +20
															   	Advantages.Talent,    
															   	Advantages.Talent,    
															   	Advantages.Talent,    // Level 11
															   	Advantages.HitPoints, // +30
															   	Advantages.Talent,    // Level 13
															   	Advantages.Talent,    
															   	Advantages.Talent,    
															   	Advantages.HitPoints, // +50
															   	Advantages.Talent,    
															   	Advantages.Talent,    
															   };
	
	/// <summary>
	/// Same layout as the warrior tree, indexed by rangerLevel.
	/// </summary>
	private Advantages[] rangerAdvantages = new Advantages[] { Advantages.None,       // Didn't yet reach level 2
															   Advantages.Talent,    
															   Advantages.RangedDice, 
															   Advantages.Talent,    
															   Advantages.Talent,    
															   Advantages.RangedDice, // Level 5
															   Advantages.Talent,    
															   Advantages.RangedPower, // +10
															   Advantages.Talent,    
															   Advantages.HitPoints, // +20
															   Advantages.Talent,    
															   Advantages.RangedPower,    // Level 11
															   Advantages.Talent,
															   Advantages.Talent,    // Level 13
															   Advantages.HitPoints,    
															   Advantages.Talent,    
															   Advantages.Talent,    
															   Advantages.RangedPower,
															   Advantages.Talent,    
															   Advantages.Talent,    
															 };
															 
	/// <summary>
	/// Same layout as the warrior tree, indexed by mageLevel.
	/// </summary>
	private Advantages[] mageAdvantages = new Advantages[] { Advantages.None,       // Didn't yet reach level 2
															 Advantages.Talent,    
															 Advantages.MagicDice, 
															 Advantages.Talent,    
															 Advantages.Talent,    
															 Advantages.MagicDice, // Level 5
															 Advantages.Talent,    
															 Advantages.MagicPower, // +10
															 Advantages.Talent,    
															 Advantages.HitPoints, // +20
															 Advantages.Talent,    
															 Advantages.MagicPower,    // Level 11
															 Advantages.Talent,
															 Advantages.Talent,    // Level 13
															 Advantages.HitPoints,    
															 Advantages.Talent,    
															 Advantages.Talent,    
															 Advantages.MagicPower,
															 Advantages.Talent,    
															 Advantages.Talent,    
														   };
	
	/// <summary>
	/// Changes only in UpdateTitle and when loaded from a save.
	/// </summary>
	private string title = "Undecided";
	
	/// <summary>
	/// The row is chosen by overall level and the column by path id 0, 1 or 2.
	/// </summary>
	private string[][] pathTitles = new string[][] { 	 new string[] { "", "", "" },
														 new string[] { "Rookie", "Scout", "Apprentice" },
														 new string[] { "Rookie", "Scout", "Apprentice" },
														 new string[] { "Rookie", "Scout", "Apprentice" },
														 new string[] { "Soldier", "Rogue", "Spiritualist" },
														 new string[] { "Soldier", "Rogue", "Spiritualist" },
														 new string[] { "Soldier", "Rogue", "Spiritualist" },
														 new string[] { "Warrior", "Ranger", "Trickster" },
														 new string[] { "Warrior", "Ranger", "Trickster" },
														 new string[] { "Warrior", "Ranger", "Trickster" },
														 new string[] { "Barbarian", "Assassin", "Shaman" },
														 new string[] { "Barbarian", "Assassin", "Shaman" },
														 new string[] { "Barbarian", "Assassin", "Shaman" },
														 new string[] { "Viking", "Executioner", "Spirit Master" },
														 new string[] { "Viking", "Executioner", "Spirit Master" },
														 new string[] { "Viking", "Executioner", "Spirit Master" },
														 new string[] { "Champion", "Deathbringer", "Spirit Lord" },
														 new string[] { "Champion", "Deathbringer", "Spirit Lord" },
														 new string[] { "Champion", "Deathbringer", "Spirit Lord" },
														 new string[] { "Warlord", "Master Slayer", "Runemaster" },
														 new string[] { "Warlord", "Master Slayer", "Runemaster" },
														 new string[] { "Warlord", "Master Slayer", "Runemaster" },
														 new string[] { "Warlord", "Master Slayer", "Runemaster" },
														 new string[] { "Warlord", "Master Slayer", "Runemaster" },
														 new string[] { "Warlord", "Master Slayer", "Runemaster" }
														};
	
	public int mana {
		get { return entity.characterSheet.mana; }
	}
	
	private void UpdateTitle(int path) {
		// The title changes only when the chosen path strictly leads both others, and a tie keeps
		// the old title. For example, warrior 3, ranger 2 and mage 0 with path 0 gives
		// pathTitles[level][0].
		if (path == 0 && warriorLevel > rangerLevel && warriorLevel > mageLevel) {
			title = pathTitles[level][path];
		}
		if (path == 1 && rangerLevel > warriorLevel && rangerLevel > mageLevel) {
			title = pathTitles[level][path];
		}
		if (path == 2 && mageLevel > warriorLevel && mageLevel > rangerLevel) {
			title = pathTitles[level][path];
		}
	}
	
	public string GetTitle() {
		return title;
	}
	
	public string AdvantageToString(Advantages advantage, string path) {
		Debug.Log(advantage.ToString() + " = " + (int) advantage);
		string desc = advantageDescriptions[(int) advantage];
		desc = desc.Replace("$c", path);
		
		// The "$hp" text takes its level from the path name: Barbarian uses warriorLevel, Assassin
		// rangerLevel and Shaman mageLevel. Any other name uses index 0.
		if (desc.IndexOf("$hp") != -1) {
			int lvl = 0;
			if (path == "Barbarian") {
				lvl = warriorLevel;
			}
			if (path == "Assassin") {
				lvl = rangerLevel;
			}
			if (path == "Shaman") {
				lvl = mageLevel;
			}
			
			desc = desc.Replace("$hp", hitpointsPerLevel[lvl].ToString());
		}
		
		return desc;
	}
	
	public void OpenLevelUpMenu() {
		// Clearing this lets NextLevel run again for the following level-up.
		nextLevelLaunched = false;
		// Each option shows the advantage at the path's current level, or None once the level runs
		// past the tree.
		Advantages advA = warriorLevel < warriorAdvantages.Length ? warriorAdvantages[warriorLevel] : Advantages.None;
		Advantages advB = rangerLevel < rangerAdvantages.Length ? rangerAdvantages[rangerLevel] : Advantages.None;
		Advantages advC = mageLevel < mageAdvantages.Length ? mageAdvantages[mageLevel] : Advantages.None;
		string[] desc = new string[] {	
										 AdvantageToString(advA, "Barbarian"), 
										 AdvantageToString(advB, "Assassin"), 
										 AdvantageToString(advC, "Shaman")
									 };
		
		GUILogic.instance.Hide();
		IngameUI.instance.ShowLevelUpMenu(desc);
	}
	
	public override void UpdateHP(float amount) {
		// UpdateStatusBar recomputes health from the sheet, so the bar shows the sheet's
		// proportional HP.
		health = amount;
		UpdateStatusBar();
	}
	
	public override void RunTurn() {
		// A pending level-up takes the place of the normal turn start.
		rerollUsed = false;
		if (levelUpWaiting) {
			NextLevel();
		}
		else {
			StartCoroutine(StartTurn());
		}
	}
	
	private IEnumerator StartTurn() {
		// Waits out the loading screen, then waits one more frame between showing the bars and
		// showing the controls.
		while (Meta.loadingScreenVisible) {
			yield return null;
		}
		GUILogic.instance.Show();
		GUILogic.instance.ShowBars();
		yield return null;
		ControlLogic.Instance.ShowControls();
	}
	
	public void SelectNextLevel(int id) {
		Debug.Log("Got " + id);
		Advantages[] advantages = null;
		int advLevel = 0;
		int treeIndex = -1;
		levelUpWaiting = false;
		
		// Each path adds flat hit points (warrior 15, ranger 10, mage 10). advLevel is captured
		// before the increment, so the entry for the old level is applied, e.g. warriorLevel 1
		// applies warriorAdvantages[1] (Talent) and becomes 2.
		if (id == 0) {
			advantages = warriorAdvantages;
			advLevel = warriorLevel;
			treeIndex = 0;
			warriorLevel++;
			sheet.hitpoints += 15;
		}
		
		if (id == 1) {
			advantages = rangerAdvantages;
			advLevel = rangerLevel;
			treeIndex = 1;
			rangerLevel++;
			sheet.hitpoints += 10;
		}
		
		if (id == 2) {
			advantages = mageAdvantages;
			advLevel = mageLevel;
			treeIndex = 2;
			mageLevel++;
			sheet.hitpoints += 10;
		}
		
		// Runs after the increment, so the new path level decides whether this path now leads.
		UpdateTitle(id);
		UpdateStatusBar();
		IngameUI.instance.CloseLevelUpMenu();
		
		// Controls come back only when AddAdvantage says the choice is complete. A Talent leaves
		// them hidden while the talents window is open.
		if (AddAdvantage(advantages, advLevel, treeIndex)) {
			GUILogic.instance.Show();
			ControlLogic.Instance.ShowControls();
		}
	}
	
	public bool AddAdvantage(Advantages[] tree, int advLevel, int treeIndex) {
		// Past the end of the tree nothing is applied and the level-up counts as complete.
		if (advLevel >= tree.Length) {
			return true;
		}
		
		Advantages advantage = tree[advLevel];
		
		switch (advantage) {
			case Advantages.MeleeDice:
				mySheet.melee++;
			break;
			
			case Advantages.RangedDice:
				mySheet.ranged++;
			break;
			
			case Advantages.MagicDice:
				mySheet.magic++;
			break;
			
			// BaseDamage raises meleePower.
			case Advantages.BaseDamage:
				mySheet.meleePower += 10;
			break;
			
			case Advantages.RangedPower:
				mySheet.rangedPower += 10;
			break;
			
			case Advantages.MagicPower:
				mySheet.magicPower += 10;
			break;
			
			case Advantages.BaseArmor:
				mySheet.baseArmor += 10;
			break;
			
			case Advantages.MagicResistance:
				mySheet.magicResistance += 10;
			break;
			
			case Advantages.HitPoints:
				// Uses the path level from before the increment, matching the hitpointsPerLevel
				// examples.
				mySheet.hitpoints += hitpointsPerLevel[advLevel];
				UpdateStatusBar();
			break;
			
			case Advantages.Talent:
				// Returns false so the caller keeps the controls hidden. The point is recorded per
				// path so TalentSelected and ClearTalentPoints can find which path to roll back.
				talentPoints[treeIndex]++;
				((TalentsUI) IngameUI.instance.GetWindowUI("Talents")).SetPath(treeIndex);
				((TalentsUI) IngameUI.instance.GetWindowUI("Talents")).levelUp = true;
				IngameUI.instance.ShowCharacterMenu("Talents", false);
				return false;
		}
		
		return true;
	}
	
	public void TalentSelected() {
		// Handles only the first path with unspent points. It clears them, undoes that path's
		// level and flat HP from SelectNextLevel, and reopens the level-up menu. With no points
		// anywhere it closes the menu through ControlLogic.
		for (int i = 0; i < talentPoints.Length; i++) {
			if (talentPoints[i] > 0) {
				talentPoints[i] = 0;
				
				switch (i) {
					case 0: warriorLevel--; sheet.hitpoints -= 15; break;
					case 1: rangerLevel--; sheet.hitpoints -= 10; break;
					case 2: mageLevel--;   sheet.hitpoints -= 10; break;
				}
				
				OpenLevelUpMenu();
				return;
			}
		}
		ControlLogic.Instance.MenuClosed();
	}
	
	public int nextLevel {
		get {
			// Past the table it returns a threshold of 10000000, which keeps a level-up from
			// triggering.
			if (level < levels.Length) {
				return levels[level];
			}
			else {
				return 10000000;
			}
		}
	}
	
	public void AwardXP(int amount) {
		// XP is ignored from level 20 on. For example, level 1 with 40 XP plus 15 reaches 55 ≥ 50
		// and flags a level-up, which runs on the next RunTurn.
		if (level >= 20) {
			return;
		}
		experience += amount;
		if (experience >= nextLevel) {
			levelUpWaiting = true;
		}
		UpdateStatusBar();
	}
	
	public void NextLevel() {
		NextLevel(true);
	}
	
	private IEnumerator LevelUpEffect() {
		// The effect spawns at the player and is destroyed after 4 seconds unless something else
		// has removed it first.
		GameObject effect = (GameObject) Instantiate(levelUpEffect, transform.position, transform.rotation);
		
		yield return new WaitForSeconds(4f);
		if (effect != null) {
			Destroy(effect);
		}
	}
	
	public void NextLevel(bool advanceLevel) {
		if (nextLevelLaunched) {
			return;
		}
		nextLevelLaunched = true;
		// With false, the level-up menu reopens without raising the level.
		if (advanceLevel) {
			myEntity.CreateFloaterAbove("Level up!", GUILogic.GetColour(Colours.LEVEL_UP));
			StartCoroutine(LevelUpEffect());
			level++;
			audio.PlayOneShot(levelUpClip);
		}
		UpdateStatusBar();
		if (level == 2) {
			// At level 2, if firstLevelEvent's Check returns true, the event receives
			// OpenLevelUpMenu as its callback and the delayed Invoke is skipped.
			if (firstLevelEvent == null || !firstLevelEvent.Check(entity, new MapEvent.EventDone(OpenLevelUpMenu))) {
				Invoke("OpenLevelUpMenu", 1.5f);
			}
		}
		else {
			Invoke("OpenLevelUpMenu", 1.5f);
		}
	}
	
	public void UpdateStatusBar() {
		// The fraction of progress through the current level, e.g. level 1 with 25 XP gives (25 -
		// 0) / (50 - 0) = 0.5. Past the table it is 1.
		float exp = level < levels.Length ? 
						(float) (experience - levels[level - 1]) / (float) (levels[level] - levels[level - 1])
						    : 1f;
		health = sheet.GetProportionalHP();
		
		if (GUILogic.instance != null) {
			GUILogic.instance.UpdatePlayerData(exp, health, mySheet.mana);
		}
	}
	
	public void HidePlayer() {
		// Deactivates the object and all its children, then reactivates only the root, so the
		// player object stays active while its children are hidden.
		gameObject.SetActiveRecursively(false);
		gameObject.active = true;
		GUILogic.instance.Hide();
	}
	
	public bool HasTalentPoints() {
		foreach (int i in talentPoints) {
			if (i > 0) {
				return true;
			}
		}
		
		return false;
	}
	
	public void ClearTalentPoints() {
		// Applies the same rollback as TalentSelected to every path with points, without reopening
		// any menu. All slots end at zero.
		for (int i = 0; i < talentPoints.Length; i++) {
			if (talentPoints[i] > 0) {
				switch (i) {
					case 0: warriorLevel--; sheet.hitpoints -= 15; break;
					case 1: rangerLevel--; sheet.hitpoints -= 10; break;
					case 2: mageLevel--;   sheet.hitpoints -= 10; break;
				}
			}
			talentPoints[i] = 0;
		}
	}
	
	public string GetID() {
		return "PlayerLogic";
	}

	public void SaveOnQuit() {
		// The dead flag is written as 1 or 0 before the player save.
		if (dead) {
			Meta.SetSavedInt("dead", 1);
		}
		else {
			Meta.SetSavedInt("dead", 0);
		}
		Save(false);
	}

	protected void OnApplicationPause(bool paused) {
		// Saves only when pausing outside the editor, with the same dead flag as SaveOnQuit.
		if (paused && !Application.isEditor) {
			if (dead) {
				Meta.SetSavedInt("dead", 1);
			}
			else {
				Meta.SetSavedInt("dead", 0);
			}
			Save(false);
		}
	}
	
	public void Save(bool levelStart) {
		// The saved text comes from the MapEntity, not from this component's GetSaveString
		// directly.
		string saveString = entity.GetSaveString();
		Debug.Log(levelStart + ": Saving Player: " + saveString);
		Meta.SavePlayer(saveString, levelStart);
	}

	public string GetSaveString() {
		Hashtable table = new Hashtable();
		table.Add("warriorLevel", warriorLevel);
		table.Add("mageLevel", mageLevel);
		table.Add("rangerLevel", rangerLevel);
		table.Add("engineerLevel", engineerLevel);
		// Health and dead are not part of this table.
		table.Add("levelUp", levelUpWaiting ? "yes" : "no");
		table.Add("level", level);
		table.Add("experience", experience);
		table.Add("talentPoints", Toolbox.CreateList(talentPoints));
		table.Add("gold", gold);
		table.Add("title", title);
		return Toolbox.ConvertToString("Component", table);
	}
	
	public void LoadFromString(string saveString) {
		Hashtable table = Toolbox.ParseString(saveString, Toolbox.ParseOptions.ParseComponent);
		
		if (table["PlayerLogic"] != null) {
			Hashtable playerTable = Toolbox.ParseString(table["PlayerLogic"].ToString(), Toolbox.ParseOptions.ParseComponent);
			warriorLevel = Toolbox.Parse(playerTable["warriorLevel"]);
			rangerLevel = Toolbox.Parse(playerTable["rangerLevel"]);
			mageLevel = Toolbox.Parse(playerTable["mageLevel"]);
			engineerLevel = Toolbox.Parse(playerTable["engineerLevel"]);
			level = Toolbox.Parse(playerTable["level"]);
			experience = Toolbox.Parse(playerTable["experience"]);
			
			// Lowers level to the first threshold that experience has not reached. For example,
			// level 5 with 120 XP stops at i = 3 (300 > 120) and becomes level 3.
			for (int i = 0; i < levels.Length; i++) {
				if (experience < levels[i] && level > i) {
					level = i;
					break;
				}
			}
			
			talentPoints = Toolbox.ParseIntList(playerTable["talentPoints"].ToString().Trim());
			
			gold = Toolbox.ParseInt(playerTable["gold"].ToString());
			
			if (playerTable["title"] != null) {
				title = playerTable["title"].ToString();
			}
			
			// This only sets the flag; a "no" leaves any earlier value unchanged.
			if (playerTable["levelUp"].ToString().Trim() == "yes") {
				levelUpWaiting = true;
			}
		}
	}
	
	public override bool UseNeutralIdle() {
		// Returns false while monsters are active.
		if (EntitiesLogic.Instance != null && EntitiesLogic.Instance.activeMonsters) {
			return false;
		}
		return true;
	}
	
	public IEnumerator SetRotation(Quaternion rotation) {
		// The rotation is applied one frame later.
		yield return null;
		transform.rotation = rotation;
	}
	
	public static void LoadPlayer(Vector3 position, Quaternion rotation) {
		// With no player yet, the prefab is named by the tilemap's playerId, or "NewPlayer" when
		// there is none. instance is read right after Instantiate, so the new object's OnAwake
		// must already have assigned it.
		if (instance == null) {
			string playerId = "NewPlayer";
			if (TilemapLogic.Instance != null && TilemapLogic.Instance.playerId != string.Empty) {
				playerId = TilemapLogic.Instance.playerId;
			}
			GameObject playerPrefab = (GameObject) Resources.Load(playerId);
			Instantiate(playerPrefab, position, playerPrefab.transform.rotation);
			instance.StartCoroutine(instance.SetRotation(rotation));
			instance.UpdateStatusBar();
			if (Meta.saveGame) {
				string saveString = Meta.LoadPlayer(Meta.restarted);
				Debug.Log("Loading player: " + saveString);
				if (Meta.wasInWorldMap) {
					instance.myEntity.IgnoreLoad();
				}
				// SendMessage reaches every component on the player that has LoadFromString.
				instance.SendMessage("LoadFromString", saveString);
				instance.StartCoroutine(instance.CheckLevelUp());
			}
		}
		else {
			// An existing player is moved and its map position recomputed; the save is reloaded
			// only after a restart.
			instance.transform.position = position;
			instance.transform.rotation = rotation;
			instance.entity.Position = TilemapLogic.Instance.GetWorldToMapPosition(position);

			Debug.Log("Restarted: " + Meta.restarted);
			if (Meta.restarted) {
				string saveString = Meta.LoadPlayer(Meta.restarted);
				instance.SendMessage("LoadFromString", saveString);
			}
			
			ControlLogic.Instance.RefreshSkillPanel();
		}
		
		// Both branches clear dead and finish with a status bar refresh.
		instance.dead = false;
		
		if (Meta.wasInWorldMap) {
			Meta.wasInWorldMap = false;
		}
		instance.UpdateStatusBar();
	}
	
	public IEnumerator CheckLevelUp() {
		yield return null;
		// Waits a frame, then opens the talents window on the first of the three paths that has
		// unspent points.
		for (int i = 0; i < 3; i++) {
			if (talentPoints[i] > 0) {
				((TalentsUI) IngameUI.instance.GetWindowUI("Talents")).SetPath(i);
				IngameUI.instance.ShowCharacterMenu("Talents");
				break;
			}
		}
	}
	
	public IEnumerator Unveil() {
		// Reveals the map around the player after the frame ends.
		yield return new WaitForEndOfFrame();
		TilemapLogic.Instance.UnveilAt(entity.Position, true);
	}
	
	public IEnumerator NewLevelStarted() {
		Light light = (Light) instance.GetComponentInChildren(typeof(Light));
		if (light != null) {
			// The child light acts as a torch and follows EntitiesLogic.playerHasTorch.
			light.enabled = EntitiesLogic.Instance.playerHasTorch;
		}
		
		yield return new WaitForEndOfFrame();
		// Only random levels save their entities and layout here.
		if (TilemapLogic.Instance.isRandom) {
			EntitiesLogic.Instance.SaveEntities();
			TilemapLogic.Instance.SaveLevel();
		}
	}
	
	public void SaveLevelProgress() {
		Debug.Log("Progress saved");
		// Writes a level-start save, the temporary entity and level state, and the variables of
		// the current slot.
		Save(true);
		EntitiesLogic.Instance.SaveEntitiesTemp();
		TilemapLogic.Instance.SaveLevelTemp();
		Meta.SaveVariables(Meta.currentSlot);
	}

	// Awake always gets called first before the game even starts, so UI references are all null,
	// but MapEntity has been initialized in case SendMessage needs it
	protected override void OnAwake() {
		// Renames the object to "Player" when isLoaded is set.
		if (isLoaded) {
			name = "Player";
		}
		health = 1f;
		instance = this;
		myEntity = (MapEntity) GetComponent(typeof(MapEntity));
		mySheet = (CharacterSheet) GetComponent(typeof(CharacterSheet));
	}
	
	public void InitializePlayer() {
		if (Meta.loadPlayer) {
			// IgnoreLoad is called on the entity before the save string is broadcast.
			string saveString = Meta.LoadPlayer(Meta.restarted);
			myEntity.IgnoreLoad();
			SendMessage("LoadFromString", saveString);
		}
		UpdateStatusBar();
		
		// The light is looked up on instance, so OnAwake must have run; it is only toggled when
		// EntitiesLogic exists.
		Light light = (Light) instance.GetComponentInChildren(typeof(Light));
		if (EntitiesLogic.Instance != null) {
			light.enabled = EntitiesLogic.Instance.playerHasTorch;
		}
	}
	
	public void CleanUp() {
		// Clears the static reference so the next LoadPlayer instantiates a new player. The
		// material kept alive by OnStart is destroyed along with the object.
		instance = null;
		SkinnedMeshRenderer renderer = (SkinnedMeshRenderer) GetComponentInChildren(typeof(SkinnedMeshRenderer));
		Destroy(renderer.material);
		Destroy(gameObject);
	}

	// Does not get called until instantiated, which is particularly important for references to broadcast events
	// ('Invoke' does work, but has to be called AFTER this method by 'OnActivation' or 'OnMove', otherwise it
	//  tries running 'Animate' before its available)
	public override void OnStart() {
		SkinnedMeshRenderer renderer = (SkinnedMeshRenderer) GetComponentInChildren(typeof(SkinnedMeshRenderer));
		
		// In saved games, the child projector is removed when high-end effects are off.
		if (Meta.saveGame && !Settings.highendEffects) {
			Projector projector = (Projector) transform.GetComponentInChildren(typeof(Projector));
			if (projector != null) {
				Destroy(projector.gameObject);
			}
		}
		
		// Keeps the renderer's material across scene loads; CleanUp destroys it explicitly.
		DontDestroyOnLoad(renderer.material);
		
		InitializePlayer();
		UpdateStatusBar();
	}
	
	public void GameOverMenu(int selection) {
		// Choice 0 refreshes the sheet, idles the entity and reloads the level. Choice 1 marks the
		// player dead, saves and returns to the main menu.
		if (selection == 0) {
			Debug.Log("GAME OVER - RESTART!");
			sheet.Refresh();
			entity.GoIdle();
			UpdateStatusBar();
			GUILogic.instance.Hide();
			Meta.ReloadLevel();
		}
		if (selection == 1) {
			Meta.SetSavedInt("dead", 1);
			SaveGame.Save();
			Meta.LoadMainMenu();
		}
	}
	
	public void OnKilled() {
		myEntity.PlaySound("death");
		dead = true;
		// The game-over menu opens 4 seconds later.
		Invoke("OpenGameOverMenu", 4f);
	}
	
	public void OpenGameOverMenu() {
		GUILogic.instance.Hide();
		audio.PlayOneShot(gameOverClip);
		// Resets the BossBattle variable to "No" before showing the menu.
		Meta.SetVariable("BossBattle", "No");
		GUILogic.instance.HideBars();
		IngameUI.instance.ShowGameOverMenu();
	}
}
