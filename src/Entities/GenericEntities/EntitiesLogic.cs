using System.Collections;

using UnityEngine;

/// <summary>
/// Owns the active entity list, runs turns in list order, tracks whether combat is on, and saves
/// and loads entities per level.
/// </summary>
public class EntitiesLogic : MonoBehaviour
{
	public bool playerHasTorch = false;
	
	//The list of all entities
	private ArrayList entities;
	
	//The list for entities that never transfer into the target level
	private ArrayList passiveEntities;
	
	private static EntitiesLogic instance = null;
	
	//Used for loading the monsters. It stores the monster type, options and position
	private Hashtable loadedData; 
	
	//Index of the currently active creacture
	private int currentlyActing = 0;
	
	public bool loadFromPreferences = false;
	public MapEntity startingEntity;
	
	private MapEntity _player;
	
	private bool waitingForStart = false;
	
	public string playerId;
	
	public void OnEndLevel()
	{
		GameObject[] barList = GameObject.FindGameObjectsWithTag("EnemyBar");
		
		foreach(GameObject bar in barList)
			Destroy(bar);
		
		SaveEntities();
	}
	
	public GameObject FindCamera(string camName)
	{
		foreach(GameObject cam in cutsceneCameras)
		{
			if(cam.name == camName)
				return cam;
		}
		
		return null;
	}
	
	private MapEntity player
	{
		get
		{
			if(_player == null)
				_player = PlayerLogic.Instance.entity;	
			
			return _player;
		}
	}
	
	private bool _activeMonsters;
	public bool activeMonsters
	{
		get {
			return _activeMonsters;
		}
	}
	
	private MapEntity inTurn;
	public bool enteredCombat = false;
	private bool combatTut = false;
	public GameObject[] cutsceneCameras;
	
	//Templates for entities that are instantiated when a level is loaded
	public GameObject[] inactiveEntities;
	
	//Number of turns that have started but not ended yet
	private int startedTurns;
	
	public static EntitiesLogic Instance
	{
		get
		{
			return instance;
		}
	}
	
	//Clear the entity list
	public void Clear()
	{
		entities.Clear();
	}
	
	//Clean up singletons
	public static void CleanUp()
	{
		instance = null;
	}
	
	//Makes all entities active
	//This is usefull in some events
	public void ActivateAll()
	{
		foreach(MapEntity ent in entities)
			ent.gameObject.SetActiveRecursively(true);
	}
	
	protected void Awake()
	{
		instance = this;
		
		entities = new ArrayList();
		passiveEntities = new ArrayList();
		
		if(Meta.IsSavedLevel()) 
		{
			string levelSave;
			
			//If the game has been restarted (due to game over), load from temp save
			if(!Meta.restarted)
				levelSave = Meta.GetLevelSave("entities");
			else
			{
				Debug.Log("Load temp save");
				levelSave = Meta.GetLevelTempSave("entities");			
			}
			if(levelSave != string.Empty)
				LoadEntities(levelSave);
		}
	}
	
	//Remove an entity from the list
	public void RemoveEntity(MapEntity entity)
	{
		entities.Remove(entity);
	}
	
	//Get all entities adjacent to the given entity, not diagonally adjacent
	public MapEntity[] GetAdjacentEntities(MapEntity target)
	{
		ArrayList adjacentEntities = new ArrayList();
		
		foreach(MapEntity ent in entities)
		{
			//Check if by position comparison
			if(Mathf.Abs(target.Position.x-ent.Position.x) < 2 && Mathf.Abs(target.Position.y-ent.Position.y) < 2
				&& (target.Position.x-ent.Position.x == 0 || target.Position.y-ent.Position.y == 0))
			{
				if(ent != target)
					adjacentEntities.Add(ent);
			}
		}
		
		// Returns an empty array when nothing matches.
		return (MapEntity[])adjacentEntities.ToArray(typeof(MapEntity));
	}
	
	
	//Get all entities surrounding the given entity, including diagonally adjacent
	public MapEntity[] GetSurroundingEntities(MapEntity target)
	{
		ArrayList adjacentEntities = new ArrayList();
		
		foreach(MapEntity ent in entities)
		{
			//Check if by position comparison
			if(Mathf.Abs(target.Position.x-ent.Position.x) < 2 && Mathf.Abs(target.Position.y-ent.Position.y) < 2)
			{
				if(ent != target)
					adjacentEntities.Add(ent);
			}
		}
		
		return (MapEntity[])adjacentEntities.ToArray(typeof(MapEntity));
	}
	
	//Check which entities are acting
	public bool ActingEntities()
	{
		foreach(MapEntity entity in entities)
		{
			if(entity.IsActing())
				return true;
		}
		return false;
	}
	
	//Check if at least one monster is in view
	//Player is the reference point
	public bool UpdateActiveMonsters()
	{
		UpdateNPCActivity();
		
		return _activeMonsters;
	}
	
	public void UpdateActivity(MapEntity entity)
	{
		if(entity == null)
			return;
		
		//move out of range of visibility
		if(!TilemapLogic.Instance.IsVisible(entity.Position))
		{
			if(entity.gameObject.active)
				entity.gameObject.SetActiveRecursively(false);	
			
			return;
		}
		
		bool precise = false; //A precise check uses a wider range
		
		// With precise false the range is 6 tiles. For example, a monster 6.5 tiles from the
		// player drops out of activity.
		if(entity.type == EntityType.Player || (Vector2.Distance(entity.Position, player.Position) <= (precise ? 12 : 6)))
		{
			
			//Monster enters vision from off-screen...
			if(entity.type == EntityType.Monster)
			{
				_activeMonsters = true;
			}
		}
		else
		{
			//Monster goes too far from the player and is outside vision
			if(entity.gameObject.active)
			{
				if(!entity.alwaysVisible)
				{
					// The entity that owned the turn is leaving, so the turn state is cleared.
					// Update then starts NextTurn again because inTurn is null.
					if(inTurn == entity)
					{
						startedTurns = 0;
						inTurn = null;
					}
					
					entity.enabled = false;
					
					//Entity was selected
					if(ControlLogic.Instance.currentTarget == entity)
					{
						ControlLogic.Instance.SetTarget(null);
						FindNextTarget();
					}
				}		
			}
			return;
		}
			
		// BecameActive fires only when an entity comes back from being inactive or disabled, not
		// on every refresh.
		if((!entity.gameObject.active || !entity.enabled))
		{
			if(!entity.gameObject.active)
				entity.gameObject.SetActiveRecursively(true);
			if(!entity.enabled)
				entity.enabled = true;
			if(entity.type == EntityType.Friendly)
			{
				FriendlyNPC friendly = (FriendlyNPC)entity.GetComponent(typeof(FriendlyNPC));
				if(friendly != null)
					friendly.BecameActive();
			}
		}
		else
		{
			entity.enabled = true;
		}
	}
	
	public void UpdateNPCActivity()
	{
		// The previous flag is kept so the code can tell when combat starts or ends.
		// UpdateActivity sets the flag again for any monster in range.
		bool lastActive = _activeMonsters;
		
		_activeMonsters = false;
		
		foreach(MapEntity entity in entities)
		{
			UpdateActivity(entity);
		}
		
		//Combat has started
		if(!lastActive && activeMonsters)
		{
			enteredCombat = true;
			
			TilemapLogic.Instance.EnterCombat();
			
			FindNextTarget();

			AudioController.instance.audio.PlayOneShot(GUILogic.instance.battleSound);

			player.GoIdle();
			
			//Enable combat tutorial if it hasn't happened yet
			if(!combatTut)
			{
				IngameUI.instance.ShowTutorial("TUTORIAL_TURNS");
				combatTut = true;
			} 
			
			GUILogic.instance.UpdatePortrait(true);
		}
		
		//Last active enemy has been killed or the monsters aren't hostile anymore
		if(lastActive && !activeMonsters)
		{
			GUILogic.instance.UpdatePortrait(false);
			TilemapLogic.Instance.EndCombat();
		}
	}
	
	public MapEntity FindMonsterWithLeastHealth()
	{
		MapEntity target = null;
		int entityHP = int.MaxValue;
		
		foreach(MapEntity entity in entities)
		{
			if(entity != null && entity.type == EntityType.Monster)
			{
				CharacterSheet sheet = entity.characterSheet;
				
				// Only damaged monsters, with proportional HP below 1, count. The result is null
				// when none is damaged.
				if(sheet.GetProportionalHP() < 1 && sheet.GetHP() < entityHP)
				{
					entityHP = sheet.GetHP();
					target = entity;
				}
			}	
		}
		
		return target;
	}
	
	//Find the next target for an enemy
	public void FindNextTarget()
	{
		MapEntity player = PlayerLogic.Instance.entity;
		
		//No target, find the closest one
		if(ControlLogic.Instance.currentTarget == null || !ControlLogic.Instance.currentTarget.isAlive)
		{
			MapEntity newTarget = null;
			
			// Distances are cut down to whole numbers before comparing. A monster at 5.9 (read as
			// 5) qualifies; one at 6.9 (read as 6) does not.
			int minDist = 6;
			
			foreach(MapEntity entity in entities)
			{
				if(entity != null && entity.gameObject.active && entity.enabled && entity.type == EntityType.Monster && entity.isAlive)
				{
					int dist = (int)Vector2.Distance(player.Position, entity.Position);
					if(dist < minDist)
					{
						newTarget = entity;
						minDist = dist;
					}
				}
			}
			
			ControlLogic.Instance.SetTarget(newTarget);
		}
	}
	
	public void CycleTarget()
	{
		MapEntity currentTarget = ControlLogic.Instance.currentTarget;
		
		if(currentTarget == null)
		{
			FindNextTarget();
			return;
		}
		
		int index = -1;
		
		for(int i = 0; i < entities.Count; i++)
		{
			if(entities[i] == currentTarget)
			{
				// Start from the entry after the current target, wrapping to 0 after the last one.
				index = i+1;
				if(i == entities.Count-1)
					index = 0;
				
				break;
			}
		}
		
		MapEntity newTarget = null;
		
		//Cycle to the beginning of the entity list if nothing is found
		int loopCount = 0;
		bool targetFound = false;
		// The walk is capped at 100 steps. If the current target is the only valid monster, it is
		// picked again.
		while(newTarget != currentTarget && loopCount++ < 100)
		{
			newTarget = (MapEntity)entities[index];
			
			if(newTarget != null && newTarget.gameObject.active && newTarget.enabled && newTarget.type == EntityType.Monster)
			{
				targetFound = true;
				break;
			}		
			
			index++;
			if(index >= entities.Count)
				index = 0;
		}
		
		if(targetFound)
			ControlLogic.Instance.SetTarget(newTarget);
	}
	
	//Find the next creature to play its turn.
	//This only gets called in seek phase. In combat turn handling differs
	public void NextTurn()
	{
		if(PlayerLogic.Instance.dead)
			return;
		
		UpdateNPCActivity();
		
		// Start right after the last actor; currentlyActing -1 means the start of a round.
		// Friendly entities never act here, and disabled monsters only rest.
		for(int i = currentlyActing+1; i < entities.Count; i++)
		{
			if(i >= 0)
			{
				MapEntity entity = (MapEntity)entities[i];
				
				//Rest for unaware monsters
				if(entity != null && entity.gameObject.active && entity.type == EntityType.Monster && !entity.enabled)
				{
					entity.characterSheet.Rest(true);
				}
				
				if(entity != null && entity.gameObject.active && entity.type != EntityType.Friendly && entity.enabled)
				{
					// Set the turn state before RunTurn, because RunTurn may call EndTurn right
					// away, which goes back into NextTurn.
					currentlyActing = i;
					
					inTurn = entity;
					
					startedTurns++;
					
					entity.additionalTurnsGranted = false;
					
					entity.RunTurn();
					
					return;
				}
			}
		}
		
		//End of turn for entities
		if(activeMonsters)
			TilemapLogic.Instance.RoundStart();
		
		//Update magic circles
		MagicCircleLogic.instance.NewRound();
		
		// The round is over. In seek phase the next round starts at once through recursion; in
		// combat Update starts it while inTurn is null.
		currentlyActing = -1;
		
		if(!activeMonsters)//Seek phase
			NextTurn();
	}
	
	//An entity has been created
	public void Add(MapEntity entity, bool isActive)
	{
		// Passive entities are kept apart and skip the duplicate check, the turn loop and saving.
		if(isActive)
		{
			if(!entities.Contains(entity))
				entities.Add(entity);
			else
				Debug.Log("Entity already in!");
		}
		else
			passiveEntities.Add(entity);
	}
	
	public bool IsPlayerTurn()
	{
		return inTurn == player;
	}
	
	//Creature ends its turn
	public void EndTurn(MapEntity entity)
	{
		if(inTurn == entity)
		{
			inTurn = null;
			startedTurns--;
			NextTurn();
		}
	}
	
	
	
	//Create a save string
	public void SaveEntities()
	{
		if(!Meta.AllowSaving())
			return;
		
		//Save all entities
		string saveData = string.Empty;
		
		foreach(MapEntity entity in entities)
		{
			if(entity != null)
				saveData += entity.GetSaveString();
		}
		
		Meta.SetLevelSave("entities", saveData);
		
		// Saved one lower than the current index. For example, actor 3 is saved as 2, and after a
		// continue NextTurn resumes at 3.
		Meta.SetSavedInt("currentlyActing", currentlyActing-1);
	}
	
	public void SaveEntitiesTemp()
	{

		//Save all entities
		string saveData = string.Empty;
		
		// Unlike SaveEntities, this ignores AllowSaving and does not skip null entries.
		foreach(MapEntity entity in entities)
			saveData += entity.GetSaveString();
		
		Meta.SetLevelTempSave("entities", saveData);
	}
	
	//Load entities from a save string
	public void LoadEntities(string saveString)
	{
		if(saveString.Trim() != string.Empty)
		{
			loadedData = Toolbox.ParseString(saveString, Toolbox.ParseOptions.ParseEntities);
			
			IDictionaryEnumerator enumerator = loadedData.GetEnumerator();
			int cloneCount = 0;
			
			//Instantiate all clones first
			while(enumerator.MoveNext())
			{
				// Saved clones are rebuilt from their template and renamed "name #n". The number
				// follows Hashtable enumeration order, which is not insertion order.
				if(enumerator.Key.ToString().IndexOf("(Clone)") != -1)
				{
					string baseName = enumerator.Key.ToString().Substring(0, enumerator.Key.ToString().IndexOf("(Clone)")).Trim();
					
					foreach(GameObject ent in inactiveEntities)
					{
						if(ent.name == baseName)
						{
							GameObject newEnt = (GameObject)Instantiate(ent);
							newEnt.name = ent.name + " #" + cloneCount++;
							newEnt.transform.position = Vector3.zero;
						}
					}
				}
				
				//Instantiate summoned creatures
				if(enumerator.Key.ToString().IndexOf("#S") != -1)
				{
					// The base name ends one character before "#S", so "Wolf #S1" gives "Wolf".
					// The full key becomes the new name so LoadEntity can find its data.
					string baseName = enumerator.Key.ToString().Substring(0, enumerator.Key.ToString().IndexOf("#S")-1);
					
					Debug.Log(baseName);
					
					foreach(GameObject ent in inactiveEntities)
					{
						if(ent.name == baseName)
						{
							GameObject newEnt = (GameObject)Instantiate(ent);
							newEnt.name = enumerator.Key.ToString();
							
							//Prevent flashing
							newEnt.transform.position = Vector3.zero;
						}
					}
				}
			}
			
			//Then instantiate the rest
			foreach(GameObject ent in inactiveEntities)
			{
				// Templates that were never cloned are instantiated under their exact name if save
				// data exists for them.
				if(loadedData[ent.name] != null)
				{
					GameObject newEnt = (GameObject)Instantiate(ent);
					newEnt.name = ent.name;
					
					//Prevent flashing
					newEnt.transform.position = Vector3.zero;
				}
			}
		}
	}
	
	public void CreateLoadedEntities(Bestiary bestiary)
	{
		//For some reason the hashtable is lost during game over. No idea why.
		if(loadedData == null && Meta.restarted)
			LoadEntities(Meta.GetLevelTempSave("entities"));
		
		IDictionaryEnumerator enumerator = loadedData.GetEnumerator();
		
		while(enumerator.MoveNext())
		{
			string name = enumerator.Key.ToString();
			
			// Only names with "#", meaning clones and summons, are created here from the bestiary.
			if(name.IndexOf("#") != -1)
			{
				string baseName = name.Substring(0, name.IndexOf("#")).Trim();
				
				if(bestiary.GetMonster(baseName) != null) //This monster is saved in the bestiary
				{
					GameObject ent = (GameObject)Instantiate(bestiary.GetMonster(baseName).gameObject);
					ent.transform.position = Vector3.zero;
					ent.name = name;
				}
			}
		}
	}
	
	//Load monster options if it has any
	//This needs to be called in the monster object
	public void LoadEntity(MapEntity entity)
	{
		//No loaded data, this is a new game -> don't load anything
		if(loadedData == null)
			return;
		
		
		// An entity with no saved entry was gone when the level was saved, so it is treated as
		// dead. The player, cutscene NPCs and summons are exempt.
		if(loadedData.Contains(entity.name))
			entity.SendMessage("LoadFromString",	loadedData[entity.name].ToString());
		else if(entity.type != EntityType.Player) //No save data -> must be defeated (or something interactive)
		{
			if(!entity.cutsceneNPC && !entity.summoned)
			{
				Debug.Log("Already dead");
				
				//Remove from the entity-list as it is dead
				entities.Remove(entity);
				entity.AlreadyDead();
			}
		}
	}
	
	//Save all data that isn't saved yet
	public void SaveOnQuit()
	{
		SaveEntities();
		MagicCircleLogic.instance.SaveCircles();
		

	}
	
	public void OnApplicationPause(bool paused)
	{

		// Saving on pause is skipped in the editor.
		if(paused && !Application.isEditor)
		{
			SaveEntities();
			MagicCircleLogic.instance.SaveCircles();
			

		}
	}
	
	//Get an entity on a given position
	public MapEntity EntityAt(Vector2 pos)
	{
		foreach(MapEntity ent in entities)
		{
			if(ent.Position == pos)
				return ent;
		}
		
		return null;
	}
	
	//Find entities by name
	public MapEntity FindEntity(string name)
	{
		foreach(MapEntity ent in entities)
		{
			if(ent.name == name)
				return ent;
		}
		return null;
	}
	
	//Enemies are aware of player
	public void NotifyActiveEnemies()
	{
		foreach(MapEntity entity in entities)
		{
			if(entity != null && entity.gameObject.active)
			{
				if(entity.enabled && entity.type == EntityType.Monster)
				{
					EnemyAI AI = (EnemyAI)entity.GetComponent(typeof(EnemyAI));
					
					if(AI != null)
						AI.NoticePlayer();
				}
			}
		}
	}
	
	public MapEntity[] GetAll()
	{
		return (MapEntity[])entities.ToArray(typeof(MapEntity));
	}
	// Use this for initialization
	protected void Start()
	{
		// The combat tutorial can only appear in the level named "Intro-ingame".
		if(Application.loadedLevelName == "Intro-ingame")
			combatTut = false;
		else
			combatTut = true;
			
		MagicCircleLogic.LoadCircles();
		
		if(!Meta.continueGame)
			StartCoroutine(PlayerLogic.Instance.NewLevelStarted());
		
		waitingForStart = true;
	}
	
	//Removes the HP bars of all monsters
	public void ClearHPBars()
	{
		foreach(MapEntity entity in entities)
		{
			if(entity == null)
				continue;
			
			EnemyAI AI = (EnemyAI)entity.GetComponent(typeof(EnemyAI));
			
			if(AI != null)
				AI.RemoveHPBar();
		}
	}

	//Activates visible friendly characters etc.
	public void ActivateVisibleObjects()
	{
		foreach(MapEntity entity in entities)
			entity.CheckVisibility();
		
		UpdateNPCActivity();
	}
	
	// Update is called once per frame
	protected void Update()
	{
		// One-time setup on the first frame, after the other entities have registered themselves;
		// the player is appended last.
		if(waitingForStart)
		{
			bool playerPresent = false;
			
			foreach(MapEntity entity in entities)
			{
				if(entity.type == EntityType.Player)
				{
					Debug.Log("Player already in the list");
					playerPresent = true;
					break;
				}
			}
				
			if(!playerPresent)
			{
				Add(PlayerLogic.Instance.entity, true); /*Udpate its visibility after the player is created*/
				
				Debug.Log(Meta.GetSavedString("currentLevel", "not saved"));
				
				//Save that the player has entered the level
				if(!Meta.continueGame)
				{
					PlayerLogic.Instance.SaveLevelProgress();
					SaveGame.Save();
				}
			}
			
			waitingForStart = false;
			
			TilemapLogic.Instance.UnveilAt(PlayerLogic.Instance.entity.Position, true);
			UpdateNPCActivity();
			
			GUILogic.instance.UpdatePortrait(activeMonsters);			
			
			// A continued game resumes from the saved index. Otherwise the index is set one before
			// startingEntity so NextTurn begins with it.
			if(Meta.continueGame)//Game continued from a save
				currentlyActing = Meta.GetSavedInt("currentlyActing", -1);
			else if(startingEntity != null)//Try to find the acting entity
            {
            	for(int i = 0; i < entities.Count; i++)
            	{
            		if((MapEntity)entities[i] == startingEntity)
            		{
            			currentlyActing = i-1;
            			break;
            		}
            	}
			}		
			else
            	currentlyActing = -1;
		}
		
		// No turns run during loading, events or while the UI is not ready. continueGame is
		// cleared only after this gate, so the saved index survives until play starts.
		if(Meta.loadingScreenVisible || Meta.eventRunning || !UIParser.instance.isReady)
			return;
		
		Meta.continueGame = false;
		
		if(inTurn == null)
		{
			if(activeMonsters)
				TilemapLogic.Instance.RoundStart();
			
			NextTurn();
		}
	}
	
	public void SetAsNextActor(MapEntity entity)
	{
		//Find index of target entity
		for(int i = 0; i < entities.Count; i++)
		{
			if(entities[i] == entity)
			{
				// One less, because NextTurn starts at currentlyActing+1.
				currentlyActing = i-1;
				return;
			}
		}
	}
	
	//Remove the given casting circle from all entities
	public void RemoveCircle(MagicCircle circle)
	{
		foreach(MapEntity entity in entities)
		{
			if(entity.currentCircle == circle)
				entity.currentCircle = null;
		}
	}
	
	//Check if a certain position is free
	public bool IsFree(Vector2 pos)
	{
		foreach(MapEntity entity in entities)
		{
			// Dead entities do not block a tile.
			if(entity != null && entity.IsAlive() && entity.Position == pos)
				return false;
		}
		
		return true;
	}
    
    public bool IsFree(Vector2 pos, MapEntity target)
    {
        foreach(MapEntity entity in entities)
        {
            if(entity != null && entity != target && entity.IsAlive() && entity.Position == pos)
                return false;
        }
        
        return true;
    }
}
