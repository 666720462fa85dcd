/*
 * Runs a non-combat NPC that offers quests, runs events, and saves its own state. OnStart removes
 * the NPC when the story phase is outside its range; otherwise it shows a quest marker if hasQuest
 * is set and every quest condition passes. OnEnable repeats the marker check when the object is
 * reactivated. Turn, notice and talk events each get a callback that ends the turn or shows the
 * controls again. GetSaveString writes hasQuest, lastVisit and the local variables, and
 * LoadFromString reads them back from the entry keyed "FriendlyNPC", the same string GetID
 * returns.
 */
using UnityEngine;
using System.Collections;

public class FriendlyNPC : EntityController, Savable
{
	public MapEvent myEvent;
	public MapEvent noticeEvent;
	public MapEvent turnEvent;
	public bool hasQuest = false;
	protected int lastVisit = -1; //Last quest we gave the player (the last quest we do not have)
	private Hashtable localVariables;
	public int minStoryLevel = 0;
	public int maxStoryLevel = 0;
	public MapCondition[] questConditions;
	public bool immobile;
	public GameObject customSymbol;
	
	private GameObject questMarker;
	
	public bool isSideQuest = false;
	
	protected override void OnAwake()
	{
		lastVisit = -1;
		localVariables = new Hashtable();
	}
	
	public void SetLocalVariable(string variable, string value)
	{
		localVariables[variable] = value;
	}
	
	public string GetLocalVariable(string variable)
	{
		// A missing key gives an empty string rather than null.
		return localVariables[variable] != null ? localVariables[variable].ToString() : string.Empty;
	}
	
	public string GetID()
	{
		return "FriendlyNPC";
	}
	
	public bool CheckQuestConditions()
	{
		//Check quest conditions
		foreach(MapCondition condition in questConditions)
		{
			// A condition fails when its Check result equals its not flag. For example, not=false
			// with Check false returns false. An empty array passes.
			if(condition.Check(myEntity) == condition.not)
				return false;
		}
		
		return true;
	}

	public override void OnStart()
	{
		//Destroy NPC if the story level is out of bounds
		if(minStoryLevel != maxStoryLevel)
		{
	        // Equal bounds, such as the default 0 and 0, skip this range check. With min 1 and max
	        // 3, a phase of 4 removes the NPC.
	        int storyLevel = Meta.storyPhase;
	        if(storyLevel < minStoryLevel || storyLevel > maxStoryLevel)
	        {
	        	// Removing the NPC from the shared list first keeps EntitiesLogic scans from
	        	// reaching the destroyed object.
	        	EntitiesLogic.Instance.RemoveEntity(myEntity);
	        	Destroy(questMarker);
	        	Destroy(gameObject);
	        	return;
	        }
		}
		
		//Create quest marker
		if(hasQuest && CheckQuestConditions())
		{
			CreateQuestMarker();
		}
		else if(customSymbol != null)
			myEntity.ShowNotification(customSymbol, 0);
	}
	
	protected void CreateQuestMarker()
	{
		// This guard stops OnStart and OnEnable from creating a second marker.
		if(questMarker == null)
		{
			questMarker = (GameObject)Instantiate(GUILogic.instance.questMarker, transform.position, Quaternion.Euler(270, 0, 0));
			
			if(isSideQuest)
				questMarker.renderer.material.mainTexture = GUILogic.instance.sideQuestTexture;
			else
				questMarker.renderer.material.mainTexture = GUILogic.instance.mainQuestTexture;
		}
	}
	
	//Create the quest symbol in case the object was reactivated due to moving into visual range
	public void OnEnable()
	{
		if(hasQuest && CheckQuestConditions())
			CreateQuestMarker();
	}
	
	public override void RunTurn()
	{
		// EndTurn is passed as the callback. If Check returns false, the turn is ended directly.
		if(turnEvent != null)
		{
			//No event or event is not valid
			if(!turnEvent.Check(myEntity, EndTurn))
				EndTurn();
		}
		else
			EndTurn();
	}
	
	public void QuestGiven()
	{
		hasQuest = false;
		Destroy(questMarker);
	}
	
	public override void UpdateHP(float amount)
	{
		//Do nothing
	}
	
	public string GetSaveString()
	{
		Hashtable saveValues = new Hashtable();
		
		saveValues.Add("hasQuest", hasQuest.ToString());
		saveValues.Add("lastVisit", lastVisit.ToString());
		saveValues.Add("localVariables", Toolbox.CreateVariableList(localVariables));
		
		return Toolbox.ConvertToString("Component", saveValues);
	}
	
	public void LoadFromString(string saveString)
	{
		Hashtable values = Toolbox.ParseString(saveString, Toolbox.ParseOptions.ParseComponent);
		
		if(values["FriendlyNPC"] != null)
		{
			Hashtable entityValues = Toolbox.ParseString(values["FriendlyNPC"].ToString(), Toolbox.ParseOptions.ParseComponent);
			
			// bool.ToString() saves "True" or "False". Any other value, or a missing one, calls
			// QuestGiven, which also removes the marker.
			if(entityValues["hasQuest"] != null && entityValues["hasQuest"].ToString() == "True")
				hasQuest = true;
			else
				QuestGiven();
			
			if(entityValues["lastVisit"] != null)
				lastVisit = Toolbox.ParseInt(entityValues["lastVisit"].ToString());
			
			if(entityValues["localVariables"] != null)
				localVariables = Toolbox.ParseVariableList(entityValues["localVariables"].ToString());
		}
	}
	
	public void BecameActive()
	{
		// The notice event runs only when there is line of sight to the player.
		if(noticeEvent != null && TilemapLogic.Instance.IsLOS(myEntity.Position, PlayerLogic.Instance.entity.Position))
		{
			noticeEvent.Check(myEntity, ControlLogic.Instance.ShowControls);
		}
	}
	
	public override bool UseNeutralIdle()
	{
		return true;//The NPC speaks to the player without combat stance
	}
	
	public void EventDone()
	{
		GUILogic.instance.Show();
		ControlLogic.Instance.ShowControls();
	}
	
	public virtual void TalkTo()
	{
		// Immobile NPCs keep their facing, but the player always turns toward the NPC.
		if(!immobile)
			myEntity.TurnTo(PlayerLogic.Instance.entity);
		
		PlayerLogic.Instance.entity.TurnTo(myEntity);
		
		// Without an event, controls return at once. Otherwise EventDone restores the GUI and
		// controls when the event finishes.
		if(myEvent != null)
			myEvent.Check(myEntity, EventDone);
		else
			ControlLogic.Instance.ShowControls();
	}
}
