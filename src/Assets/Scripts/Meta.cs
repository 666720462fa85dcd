/*
 * Keeps per-slot save data for a game in one in-memory table and writes it to disk as a single
 * binary file. Meta is a static front end: ConvertId appends the current slot number to each key,
 * and the Set/Get helpers read and write through it into SaveGame's shared Hashtable.
 * SaveGame.Save and SaveGame.Load only touch the file while Meta.saveGame is true. Meta also
 * covers level switching, which sets nextLevel and then loads the "LoadLevel" scene, plus the
 * tutorial record, unlocked cities, disposed events and a confirm dialog.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class Meta : MonoBehaviour
{
	public const int saveSlots = 3;
	public static bool restarted;
	public static bool newGame;
	public static bool continueGame;
	public static bool eventRunning;
	public static bool saveGame = false;
	public static string nextLevel;
	public static string previousLevel;
	public static bool loadPlayer;
	public static bool loadingScreenVisible;
	public static bool useLoadingScreen;
	static Rect dialogRect;
	static Rect textRect;
	static Rect yesRect;
	static Rect noRect;
	public static bool yes;
	public static bool wasInWorldMap;
	public static bool dontLoadEntities;
	public static string playerName;
	static bool rectInit = false;
	/// <summary>
	/// Slot suffix that ConvertId appends to every per-slot key. StartNewGame and LoadGame set it
	/// before any slot data is read.
	/// </summary>
	public static int currentSlot = 4;
	static bool savingEnabled = true;
	public static bool tutorialsEnabled = false;
	/// <summary>
	/// Per-slot keys that StartNewGame and DeleteSlotKeys remove. SaveVariables snapshots the
	/// subset it names, and "ShopLevel" and "storyPhase" are stored as ints. Keys not listed here,
	/// such as "currentLevel", "useTutorials" and "playerLevelSave", survive those deletes.
	/// </summary>
	static string[] keys = new string[]{"currentCity", "unlockedCities", "playerData", "temp_save", "currentlyActing", "savedLevels","disposedEvents","BossBattle","dontLoadEntities","tutorials","solvedLevels","TriedAttacking","ShopLevel","PlayerLocation","storyPhase"};
	/// <summary>
	/// Tutorials that UpdateTutorials always lets through and never records, so they can appear
	/// again.
	/// </summary>
	static string[] repeatingTutorials = new string[]{"TUTORIAL_ATTACK","TUTORIAL_REROLL1","TUTORIAL_REROLL2","TUTORIAL_DAMAGE","TUTORIAL_PIERCING" };
	/// <summary>
	/// Cache of tutorial names already shown. Null means it has not been read from the "tutorials"
	/// key yet, so StartNewGame and LoadGame reset it to null.
	/// </summary>
	static string[] shownTutorials;
	
	public static void LoadVariables(int slot)
	{
		Debug.Log("Load Variables");
		// Split("??"[0]) splits on the single '?' character. For example,
		// "ShopLevel=2??storyPhase=1??" becomes "ShopLevel=2", "", "storyPhase=1", "", and the
		// empty pieces are dropped by the '=' check below.
		var values = SaveGame.GetString("savedVariables_"+slot,string.Empty).Split ("??"[0]);
		foreach (string v in values) {
			if (v.IndexOf("=")==-1)
				continue;
			
			string key =  v.Substring(0,v.IndexOf("=")).Trim();
			string s = v.Substring(v.IndexOf("=")+1).Trim();

			if (s==string.Empty)
				continue;
			
			// Only whitelisted keys are restored. String keys go back as strings and the two
			// counters are parsed as ints, each under key_slot.
			if (key == "currentCity" || key == "unlockedCities" ||
			    key == "savedLevels"|| key == "disposedEvents" ||
			    key == "BossBattle" || key == "dontLoadEntities"|| 
			    key == "tutorials" ||key == "solvedLevels"||
			    key == "TriedAttacking" ||key=="PlayerLocation")
			{
				SaveGame.SetString(key+"_"+slot,s);
			}
			else if (key == "ShopLevel" ||key =="storyPhase")
			{
				SaveGame.SetInt(key+"_"+slot,int.Parse(s));
			}
		}
	}
	
	/// <summary>
	/// Builds the "key=value??" snapshot that LoadVariables reads back. ReloadLevel restores it,
	/// undoing later changes to these keys.
	/// </summary>
	public static void SaveVariables(int slot)
	{
		string final = string.Empty;
		foreach(string key in keys)
		{
			if (key == "currentCity" || key == "unlockedCities" ||
			    key == "savedLevels"|| key == "disposedEvents" ||
			    key == "BossBattle" || key == "tutorials" || key=="solvedLevels" ||
			    key == "TriedAttacking" || key=="PlayerLocation"
			
			   )
			{
				final += key +"="+SaveGame.GetString(key+"_"+slot,string.Empty)+"??";
			}
			else if (key == "ShopLevel" ||key == "storyPhase")
			{
				final +=key+"="+SaveGame.GetInt(key+"_"+slot,0)+"??";
			}

		}
		SaveGame.SetString("savedVariables_"+slot,final);
	}
	
	public static int GetShopLevel()
	{
		return SaveGame.GetInt(ConvertId("ShopLevel"),0);
	}
	
	public static void SetShopLevel(int level)
	{
		SaveGame.SetInt(ConvertId("ShopLevel"),level);
	}
	
	public static void SetVariable(string variable,string value)
	{
		SaveGame.SetString(ConvertId(variable),value);
	}
	
	public static string[] GetSolvedLevels()
	{
		return Toolbox.ParseList(GetSavedString("solvedLevels",string.Empty));
	}
	
	/// <summary>
	/// Increments the count for an already-solved level or appends it with count 1. For example,
	/// with a pair list holding "a" at 2, solving "a" stores 3, while solving "b" grows both arrays
	/// by one and stores "b" with 1.
	/// </summary>
	public static void AddToSolved(string solvedName)
	{
		string[] slvl;
		int[] count;
		Toolbox.ParseNumberPairList(GetSavedString("solvedLevels",string.Empty),out slvl, out count);
		
		bool found = false;
		if (slvl!=null)
		{
			for (int i=0;i<slvl.Length;i++)
			{
				if (slvl[i]==solvedName)
				{
					count[i]++;
					found = true;
					break;
				}
			}
			if (found)
			{
				SetSavedString("solvedLevels",Toolbox.CreateNumberPairList(slvl,count));
			}
			else
			{
				string[] slvlnew = new string[slvl.Length+1];
				int[] countNew = new int[slvlnew.Length];
				if (slvl.Length > 0)
				{
					Array.Copy(slvl,slvlnew,slvl.Length);
					Array.Copy(count,countNew,slvl.Length);
				}
				slvlnew[slvl.Length] = solvedName;
				countNew[slvl.Length] = 1;
				SetSavedString("solvedLevels",Toolbox.CreateNumberPairList(slvlnew,countNew));
			}
		}
		else
		{
			slvl = new string[1];
			slvl[0] = solvedName;
			count = new int[1];
			count[0] = 1;
			SetSavedString("solvedLevels",Toolbox.CreateNumberPairList(slvl,count));
		}
	}
	
	/// <summary>
	/// The story phase.
	/// </summary>
	public static int storyPhase
	{
		get { return SaveGame.GetInt(ConvertId("storyPhase"),0); }
		set { SaveGame.SetInt(ConvertId("storyPhase"),value); }
	}

	public static bool IsSavedLevel()
	{
		return IsSavedLevel(Application.loadedLevelName);
	}
	
	public static bool IsSavedLevel(string name)
	{
		// With saving switched off, no level is treated as saved, so GetLevelSave returns empty
		// and SetLevelSave adds nothing.
		if (!saveGame)
			return false;
		
		// Check if next level is in saving list.
		
		string saves = SaveGame.GetString(ConvertId("savedLevels"));
		if (saves!= string.Empty)
		{
			string[] sl = Toolbox.ParseList(saves);
			foreach(string s in sl)
			{
				if (s == name)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public static void RemoveFromSaved(string level)
	{
		ArrayList lvl = new ArrayList();
		string[] vals = Toolbox.ParseList(SaveGame.GetString(ConvertId("savedLevels")));
		foreach(string r in vals)
		{
			// Names are compared trimmed on both sides, so entries written with the ", " separator
			// by AddSavedLevel still match.
			if (r.Trim()!=level.Trim())
				lvl.Add(r);
		}
		
		SaveGame.SetString(ConvertId("savedLevels"),Toolbox.CreateList((string[])lvl.ToArray(typeof(string))));
	}
	
	public static string GetVariable(string variable)
	{
		return SaveGame.GetString(ConvertId(variable),string.Empty);
	}

	public static void GUIChanged()
	{
		rectInit = false;
	}

	/// <summary>
	/// Immediate-mode GUI dialog, so it must be called from OnGUI every frame. It returns true only
	/// in the frame a button is pressed, and the choice is left in yes.
	/// </summary>
	public static bool ShowConfirm(string text)
	{
		// Layout is computed once and cached until GUIChanged clears rectInit. For example, with
		// xMulti = yMulti = 2 on a 1920x1080 screen, the box is 500x200 at (710, 440).
		if (!rectInit)
		{		
			rectInit = true;
			int height = (int)(100f * ControlLogic.yMulti);
			int width = (int)(250f * ControlLogic.xMulti);
			int posStartx = Screen.width / 2 - width / 2;
			int posStarty = Screen.height / 2 - height / 2;
			dialogRect = new Rect(posStartx,posStarty,width,height);
			
			int border = (int)(10f * ControlLogic.xMulti);
			int border2 = (int)(25f * ControlLogic.yMulti);
			textRect = new Rect(posStartx+border,posStarty+border2,width-border*2,height-border2*2);
			yesRect = new Rect(posStartx+border,posStarty+height-40f*ControlLogic.yMulti,80f*ControlLogic.xMulti,30f*ControlLogic.yMulti);
			noRect = new Rect(posStartx+width-90f*ControlLogic.xMulti,posStarty+height-40f*ControlLogic.yMulti,80f*ControlLogic.xMulti,30f*ControlLogic.yMulti);
		}
		
		GUI.Box(dialogRect,"Are you sure?");
		// Needs the active skin to have at least three custom styles.
		GUI.Label(textRect,text,GUI.skin.customStyles[2]);

		if (GUI.Button(yesRect,"Yes"))
		{
			yes = true;
			return true;
		}	
		
		if (GUI.Button(noRect,"No"))
		{
			yes = false;
			return true;
		}
		return false;
	}
	
	public static void SetSavingEnabled(bool b)
	{
		// Entities and level are flushed before savingEnabled turns false, because AllowSaving,
		// which that saving may rely on, still returns true at this point.
		if (!b)
		{
			EntitiesLogic.Instance.SaveEntities();
			TilemapLogic.Instance.SaveLevel();
		}
		savingEnabled = b;
	}
	
	public static bool AllowSaving()
	{
		return savingEnabled && saveGame;
	}
		
	public static bool IsEmptySlot(int slot)
	{
		// "Empty" is the default GetSlotId returns for a slot with no name, so a slot whose stored
		// name is exactly "Empty" also counts as empty.
		return GetSlotId(slot)=="Empty";
	}
	
	/// <summary>
	/// The target level travels in the static nextLevel while the intermediate "LoadLevel" scene is
	/// loaded. currentLevel is only stored when AllowSaving holds, and then the whole table is
	/// written to disk.
	/// </summary>
	public static void LoadLevel(string level)
	{
		restarted = false;
		nextLevel = level;
		continueGame = false;
		if (EntitiesLogic.Instance!=null)
				EntitiesLogic.Instance.ClearHPBars();
		
		previousLevel = Application.loadedLevelName;
		Debug.Log("Previous Level: "+previousLevel);
		SetSavedString("currentLevel",level);
		SaveGame.Save();
		Application.LoadLevel("LoadLevel");
	}
	
	public static void ReloadLevel()
	{
		nextLevel = Application.loadedLevelName;
		// Restores the slot variables from the last SaveVariables snapshot before the scene is
		// reloaded.
		LoadVariables (currentSlot);
		PlayerLogic.Instance.entity.Restart();
		
		if (EntitiesLogic.Instance!=null)
			EntitiesLogic.Instance.ClearHPBars();
		
		restarted = true;
		Application.LoadLevel("LoadLevel");
	}
	
	public static string GetPlayerName()
	{
		return SaveGame.GetString("slotName_"+currentSlot,string.Empty);
	}
	
	public static void DeleteSlotKeys()
	{
		foreach(string key in keys)
		{
			SaveGame.DeleteKey(ConvertId(key));			
		}
	}
	
	/// <summary>
	/// Slot keys are cleared before the new name and settings are written. storyPhase is written
	/// directly, but useTutorials goes through SetSavedInt and is therefore dropped when saving is
	/// not allowed.
	/// </summary>
	public static void StartNewGame(int slot, string characterName, bool tutorials)
	{
		currentSlot = slot;
		shownTutorials=null;
		playerName = characterName;
		restarted = false;
		
		foreach(string key in keys)
		{
			SaveGame.DeleteKey(ConvertId(key));			
		}
		
		SaveGame.SetString("slotName_"+slot,characterName);
			
		tutorialsEnabled = tutorials;
		SetSavedInt("useTutorials",tutorials?1:0);
		storyPhase = 0;
		
		continueGame = false;
		eventRunning = false;
		MainMenu.instance = null;
		if (Application.isEditor)
			LoadLevel("game-intro");
		else
			LoadLevel("game-intro");
	}
	
	public static bool IsShown(string tutName)
	{
		if (shownTutorials == null)
			return false;
		
		foreach(string st in shownTutorials)
		{
			// A repeating tutorial never counts as shown, even if its name is in the list.
			if (st==tutName && !IsRepeatingTutorial(tutName))
				return true;
		}
		return false;
	}
	
	public static bool IsRepeatingTutorial(string tutName)
	{
		foreach(string tutR in repeatingTutorials)
		{
			if (tutName == tutR)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true when the tutorial should be displayed and records it. It returns false if it
	/// was already shown. The record is persisted through SetSavedString, so it only sticks while
	/// saving is allowed.
	/// </summary>
	public static bool UpdateTutorials(string name)
	{
		if (IsRepeatingTutorial(name))
			return true;
		
		
		if (shownTutorials == null)
		{
			string tuts = GetSavedString("tutorials",string.Empty);
			if (tuts.Trim()!=string.Empty)
				shownTutorials = Toolbox.ParseList(tuts);
		}
		if (IsShown(name)) 
			return false;
		
		
		if (shownTutorials == null)
		{
			shownTutorials = new string[1];	
			shownTutorials[0]=name;
		}
		else
		{
			string[] newTutorials = new string[shownTutorials.Length+1];
			Array.Copy(shownTutorials,newTutorials,shownTutorials.Length);
			newTutorials[shownTutorials.Length] = name;
			shownTutorials = newTutorials;
		}
		SetSavedString("tutorials",Toolbox.CreateList(shownTutorials));
		return true;
	}
	
	public static bool ShowTutorial(string name, Tutorials.TutorialsClosed callback)
	{
		if (!tutorialsEnabled)
			return false;
		
		
		if (UpdateTutorials(name))
		{
			Tutorials.Display(name,callback);
		}
		else return false;
		return true;
	}
	
	public static void LoadGame(int slot)
	{		
		currentSlot = slot;
		shownTutorials=null;
		continueGame = true;
		// A nonzero "dead" flag makes the loaded game start as a restart.
		if (GetSavedInt("dead",0) == 0)
		{
			restarted = false;
		}
		else
		{
			restarted = true;
		}
		
		playerName = GetSlotId(slot);
		
		tutorialsEnabled = GetSavedInt("useTutorials",0) == 1? true : false;
		// When reverting to the world map, the current level is removed from the saved list, so
		// its saved level state is no longer used.
		if (Settings.revertToWorldMap)
		{
			string s = SaveGame.GetString(ConvertId("currentLevel"),"mainmenu");
			RemoveFromSaved(s);
			nextLevel = "WorldMap";
		}
		else
		nextLevel = SaveGame.GetString(ConvertId("currentLevel"),"mainmenu");
		
		// Spaces become hyphens, for example "Ice Cave" becomes "Ice-Cave".
		nextLevel = nextLevel.Trim().Replace(" ","-");
		if (nextLevel == "Forgotten Vault-2")
			nextLevel = "Forgotten-Vault-2";
		
		eventRunning = false;
		MainMenu.instance = null;
		Application.LoadLevel("LoadLevel");
	}
	
	/// <summary>
	/// levelStart picks the snapshot taken at level entry ("playerLevelSave") instead of the
	/// regular "playerData". It returns the "Player" entry of the parsed data, or empty if there is
	/// none.
	/// </summary>
	public static string LoadPlayer(bool levelStart)
	{		
		string playerData;
		if (levelStart)
		{
			Debug.Log ("Loading level save");
			playerData = SaveGame.GetString(ConvertId("playerLevelSave"),string.Empty);
		}
		else
			playerData = SaveGame.GetString(ConvertId("playerData"),string.Empty);
		
		Hashtable parsedData = Toolbox.ParseString(playerData,Toolbox.ParseOptions.ParseEntities);
		eventRunning = false;
		if (parsedData != null && parsedData["Player"]!=null )
			return parsedData["Player"].ToString();
		
		return string.Empty;
	}
	
	public static string GetSlotId(int slot)
	{		
		return SaveGame.GetString("slotName_"+slot,"Empty");		
	}
	
	public static int GetSavedInt(string id, int defaultValue)
	{
		return SaveGame.GetInt(ConvertId(id),defaultValue);
	}
	
	/// <summary>
	/// For example, with currentSlot 2, "storyPhase" becomes "storyPhase_2".
	/// </summary>
	public static string ConvertId(string id)
	{
		return id+"_"+currentSlot;
	}
	public static void SetSavedInt(string id, int value)
	{
		if (AllowSaving())
			SaveGame.SetInt(ConvertId(id),value);
		else
			Debug.Log ("Int not saved.");
	}
	
	public static string GetSavedString(string id, string defaultValue)
	{
		return SaveGame.GetString(ConvertId(id),defaultValue);
	}

	public static void SetSavedString(string id, string value)
	{
		if (id=="currentLevel")
			Debug.Log ("current level = "+value);
		if (AllowSaving())
			SaveGame.SetString(ConvertId(id),value);
		else 
			Debug.Log("String not saved.");
	}
	
	/// <summary>
	/// Writes even when AllowSaving is false.
	/// </summary>
	public static void SetSavedString_Force(string id, string value)
	{
		SaveGame.SetString(ConvertId(id),value);
	}
	
	public static void AddSavedLevel(string name)
	{
		string lv = SaveGame.GetString(ConvertId("savedLevels"),string.Empty);
		// Always prefixes ", ", including when the list is empty.
		lv += ", " + name;
		SaveGame.SetString(ConvertId("savedLevels"),lv);
	}
	
	public static void SetLevelSave(string id, string saveString)
	{
		if (!AllowSaving())
			return;
		
		if (!IsSavedLevel(nextLevel))
			AddSavedLevel(nextLevel);
		
		// The key uses nextLevel, while GetLevelSave reads with the loaded level's name, so the
		// two only meet once nextLevel names the loaded level.
		SaveGame.SetString(ConvertId("levelSave_"+id+"_"+nextLevel), saveString);
	}
	
	public static void SetLevelTempSave(string id, string saveString)
	{		
		// Temp saves ignore AllowSaving, unlike SetLevelSave.
		SaveGame.SetString(ConvertId("levelTemp_"+id),saveString);
		if (!IsSavedLevel(nextLevel))
			AddSavedLevel(nextLevel);
	}
	
	public static string GetLevelTempSave(string id)
	{
		return SaveGame.GetString(ConvertId("levelTemp_"+id),string.Empty);
	}
	
	public static string GetLevelSave(string id)
	{
		if (!IsSavedLevel())
			return string.Empty;
		
		return SaveGame.GetString(ConvertId("levelSave_"+id+"_"+Application.loadedLevelName),string.Empty);
	}
	
	/// <summary>
	/// Promotes the temp level state and the level-entry player snapshot to the regular save. The
	/// entity state is copied only for random levels. dontLoadEntities is set through SetSavedInt,
	/// and SavePlayer clears it again.
	/// </summary>
	public static void CopyTempToNormalSave()
	{
		SetLevelSave("randomLevelDoors",GetLevelTempSave("doors"));
		SetLevelSave("map",GetLevelTempSave("map"));
		if (TilemapLogic.Instance.isRandom)
			SetLevelSave ("entities",GetLevelTempSave("entities"));

		SaveGame.SetString(ConvertId("playerData"),SaveGame.GetString(ConvertId("playerLevelSave")));
		SetSavedInt("dontLoadEntities",1);
	}
	
	public static void SavePlayer(string saveString, bool levelSave)
	{
		SetSavedInt("dontLoadEntities",0);
		if (!levelSave)
		{
			if (AllowSaving())
				SaveGame.SetString(ConvertId("playerData"),saveString);
			else if (Application.isEditor)
				Debug.LogWarning("Saving not allowed!");
		}
		else
		{
			SaveGame.SetString(ConvertId("playerLevelSave"),saveString);
		}
	}
	
	public static string GetPlayerCity()
	{
		return SaveGame.GetString(ConvertId("currentCity"),"Asgard");
	}
	
	public static void SaveWorldMap(string selectedCity)
	{
		SaveGame.SetString(ConvertId("currentCity"),selectedCity);
	}
	
	public static void UnlockCity(string cityName)
	{
		string save = SaveGame.GetString(ConvertId("unlockedCities"),string.Empty);		
		// Each city is followed by a comma, so GetUnlockedCities yields a trailing empty element.
		// For example, "A,B," gives "A", "B", "".
		save+=cityName+",";
		SaveGame.SetString(ConvertId("unlockedCities"),save);
	}
	
	public static void LockCity(string cityName)
	{
		ArrayList lvl = new ArrayList();
		string[] vals = SaveGame.GetString(ConvertId("unlockedCities"),string.Empty).Split(","[0]);
		foreach(string r in vals)
		{
			// Empty pieces are dropped here and the list is rebuilt with trailing commas.
			if (r.Trim()!=cityName && r.Trim()!=string.Empty)
				lvl.Add(r);
		}
		
		string final = string.Empty;
		foreach(string v in lvl)
			final+=v+",";
		
		SaveGame.SetString(ConvertId("unlockedCities"),final);
	}
		
	public static void DisposeEvent(string eventName)
	{
		string events = SaveGame.GetString(ConvertId("disposedEvents"),string.Empty);
		events+=eventName+" ";
		SaveGame.SetString(ConvertId("disposedEvents"),events);
	}
	
	public static string[] GetDisposedEvents()
	{
		// Space-separated, so the result also ends with an empty element.
		return SaveGame.GetString(ConvertId("disposedEvents"),string.Empty).Split(" "[0]);
	}
	
	public static string[] GetUnlockedCities()
	{
		return SaveGame.GetString(ConvertId("unlockedCities"),string.Empty).Split(","[0]);
	}
	
	public static void PauseGame()
	{
		// A timeScale of 0 freezes anything driven by scaled time until UnpauseGame sets it back
		// to 1.
		Time.timeScale = 0;
		GUILogic.instance.SetGUICameraEnabled(false);
		GUILogic.instance.Hide();
	}
	
	public static void LoadMainMenu()
	{
		GameObject ui = GameObject.Find("__UICamera");
		if (ui!=null)
			Destroy(ui);
		
		Application.LoadLevel("mainmenu");		
	}
	
	public static void UnpauseGame()
	{
		Time.timeScale = 1;
		GUILogic.instance.SetGUICameraEnabled(true);
		GUILogic.instance.Show();
	}
}

public class SaveGame {

	
	/// <summary>
	/// Single shared instance. The private constructor assigns it, and the instance getter creates
	/// it on first use.
	/// </summary>
	private static SaveGame _instance;
	
	Hashtable saveData;
	
	private SaveGame()
	{
		_instance = this;
		saveData = new Hashtable();
	}
	
	static SaveGame instance { 
		get
		{
			if (_instance==null)
				new SaveGame();
			return _instance;
		}
	}
	
	/// <summary>
	/// Lets deserialization create only Hashtable, string, int and object[] types. Any other type
	/// in the file throws a SerializationException.
	/// </summary>
	class SaveDataBinder : System.Runtime.Serialization.SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(Hashtable).FullName || typeName == typeof(string).FullName ||
			    typeName == typeof(int).FullName || typeName == typeof(object[]).FullName)
				return Type.GetType(typeName);
			throw new System.Runtime.Serialization.SerializationException("Unexpected type in save file: " + typeName);
		}
	}
	
	public static void DeleteKey(string key)
	{
		instance.saveData.Remove(key);
	}
	
	public static void SetString(string key, string value)
	{
		// A Hashtable indexer returns null for a missing key, so that case adds the key and every
		// other case overwrites it.
		if (instance.saveData[key] == null)
			instance.saveData.Add(key,value);
		else
			instance.saveData[key] = value;
		
	}
	
	public static void DeleteAll()
	{
		instance.saveData = new Hashtable();
	}
	
	public static void SetInt(string key, int value)
	{
		if (instance.saveData[key] == null)
			instance.saveData.Add(key,value);
		else
			instance.saveData[key] = value;
	}
	
	public static void Load()
	{
		if (!Meta.saveGame)
			return;

		// LoadFromFile returns null when the directory or file is missing or the file is empty. In
		// those cases the table is replaced with an empty one, which discards any unsaved data.
		instance.saveData = LoadFromFile("default.sav");
		if (instance.saveData == null)
			instance.saveData = new Hashtable();
	}
	
	public static void Save()
	{
		if (!Meta.saveGame)
			return;

		SaveToFile(instance.saveData,"default.sav");
	}
	
	public static string GetString(string key, string defaultValue = "")
	{
		if (instance.saveData [key] == null)
			return defaultValue;
		else return (string)instance.saveData [key];
	}
	
	public static int GetInt(string key, int defaultValue = 0)
	{
		if (instance.saveData[key] == null)
			return defaultValue;
		else return (int)instance.saveData[key];
	}

	public static string GetPath()
	{
		return Application.persistentDataPath;
	}
					
	public static void SaveToFile(Hashtable data,string filename)
	{	
		string path = GetPath ();
		DirectoryInfo dir = new DirectoryInfo(path);		
		if (!dir.Exists)
		{
			Debug.Log ("Creating save directory");
			dir.Create();
		}
		Debug.Log ("Saving data to: "+dir.FullName+"/"+filename);
		// FileMode.Create truncates the existing file, so each save replaces the whole file.
		Stream stream = new FileStream(dir.FullName+"/"+filename, FileMode.Create,FileAccess.Write, FileShare.None);
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		bformatter.Serialize(stream,data);		
		stream.Close();		
	}
	
	public static Hashtable LoadFromFile(string filename)
	{
		Debug.Log("Load From file "+filename);
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		bformatter.Binder = new SaveDataBinder();
		
		string path = GetPath ();
		
		DirectoryInfo dir = new DirectoryInfo(path);
		if (!dir.Exists)
			return null;
		
		// Looks for an exact name match among the *.sav files in the persistent data folder.
		FileInfo[] files = dir.GetFiles("*.sav");
		string filepath = null;
		foreach(FileInfo f in files) { 
			if (f.Name == filename)
			{
				filepath = f.FullName;
				break;
			}
		}
		
		if (filepath==null)
		{
			Debug.LogWarning("Save file not found.");
			return null;
		}
		Stream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read,FileShare.None);
		if (stream == null)
			return null;
		try
		{
			if (stream.Length > 0)
			{
				Hashtable data = (Hashtable)bformatter.Deserialize(stream);
				Debug.Log("Load successful!");
				return data;
			}
			else Debug.LogWarning("Stream.Length = 0!");
		}
		finally
		{
			stream.Close();
		}
		return null;
	}
}
