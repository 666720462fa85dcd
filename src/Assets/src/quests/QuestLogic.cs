/*
 * Keeps the player's active quests in an array, saves them as a list of quest names plus a
 * parallel list of progress values, and rebuilds them by loading prefabs from the "Quests/"
 * resource folder. EnemyKilled and ItemGained test each quest's condition against the event.
 * CompleteQuest shows a notice, awards the XP reward and nulls that slot. UpdateQuests then
 * rebuilds the array without nulls. Awake publishes the component through the static instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script handles the main quest logic.
/// </summary>
public class QuestLogic : MonoBehaviour, Savable	{
	
	/// <summary>
	/// Active quests in the order they were added; a completed quest's slot is nulled and later
	/// removed by UpdateQuests.
	/// </summary>
	public Quest[] quests;
	
	public static QuestLogic instance;
	
	public string GetID()	{
		return "QuestLogic";
	}
	
	public string GetSaveString()	{
		
		var hash = new Hashtable();
		
		if(quests != null)	{
			
			// Index i of the saved progress list matches index i of the saved quest list; a null
			// slot keeps progress 0.
			int[] progress = new int[quests.Length];
			for(int i = 0; i < quests.Length; i++)	{
				if(quests[i] != null)	{
					progress[i] = quests[i].progress;
				}
			}
			
			hash.Add ("progress", Toolbox.CreateList(progress));
			hash.Add("quests", Toolbox.CreateList(quests));
		}
		else	{
			// With no quest array both keys are saved as empty strings, which LoadFromString reads
			// as no quests.
			hash.Add("quests", string.Empty);
			hash.Add ("progress", string.Empty);
		}
		
		return Toolbox.ConvertToString("Component", hash);
	}
	
	public void LoadFromString(string saveString)	{
		
		Hashtable tokens = Toolbox.ParseString(saveString, Toolbox.ParseOptions.ParseComponent);
		// Resetting first means a save string without a QuestLogic entry leaves no quests from
		// before.
		quests = new Quest[0];
		
		if(tokens["QuestLogic"] != null)		{
			
			// The outer parse gives this component's own save string, which is parsed again for
			// its keys.
			Hashtable logicTokens = Toolbox.ParseString(tokens["QuestLogic"].ToString(), Toolbox.ParseOptions.ParseComponent);
			
			if(logicTokens["quests"] != null && logicTokens["quests"].ToString().Trim () != string.Empty)		{
				string[] questNames = Toolbox.ParseList(logicTokens["quests"].ToString());
				quests = new Quest[questNames.Length];
				
				for(int i = 0; i < questNames.Length; i++)	{
					
					// A blank name leaves a null slot at that index instead of shifting later
					// quests down.
					if(questNames[i].Trim () == string.Empty)
						continue;
					
					quests[i] = (Quest)((GameObject)Resources.Load("Quests/" + questNames[i])).GetComponent(typeof(Quest));
				}
			}
			
			if(logicTokens["progress"] != null && logicTokens["progress"].ToString().Trim () != string.Empty)		{
				
				string[] questProgress = Toolbox.ParseList(logicTokens["progress"].ToString());
				for(int i = 0; i < questProgress.Length; i++)	{
					quests[i].progress = int.Parse(questProgress[i]);
				}
			}
			
		}
	}
	
	protected void Awake()	{
		instance = this;
	}

	public void EnemyKilled(MapEntity entity)	{
		
		bool actionTaken = false;
		for(int i = 0; i < quests.Length; i++)	{
			Quest q = quests[i];
			if(q.type == QuestType.KillEnemy && q.CheckCondition(entity))	{
				CompleteQuest(q);
				// CompleteQuest compacts the array, so the next quest moves into slot i; stepping
				// back makes the loop test that slot. Example: completing index 1 of 3 moves the
				// old index 2 into slot 1, and i returns to 1.
				i--;
				actionTaken = true;
			}
		}
		
		if(actionTaken)	{
			UpdateQuests();
		}
	}
	
	public void CompleteQuest(Quest quest)	{
		
		for(int i = 0; i < quests.Length; i++)	{
			if(quests[i] == quest)	{
				
				IngameUI.instance.ShowNotice("Quest Completed: " + quest.name, GUILogic.GetColour(Colours.QUEST));
				
				PlayerLogic.Instance.AwardXP(quest.xpReward);
				Floaters.instance.Create("+" + quest.xpReward + " XP", GUILogic.GetColour(Colours.EXP));
				
				quests[i] = null;
				break;
			}
		}
		
		UpdateQuests();
	}
	
	public bool HasQuest(string name)	{
		if(quests == null || quests.Length == 0)
			return false;
		
		foreach(Quest quest in quests)	{
			if(quest.name == name)		{
				return true;
			}
		}
		return false;
	}
	
	public void ItemGained(Item item)	{
		
		bool actionTaken = false;
		
		for(int i = 0; i < quests.Length; i++)	{
			Quest quest = quests[i];
			
			if(quest.type == QuestType.FindObject && quest.CheckCondition(item))	{
				CompleteQuest(quest);
				
				i--;
				actionTaken = true;
			}
		}
		
		if(actionTaken)	{
			UpdateQuests();
		}
	}
	
	public void AddQuest(Quest quest)	{
		
		//Check if it's already there
		foreach(Quest q in quests)	{
			if(q.name == quest.name)	{
				return;
			}
		}
		
		ArrayList questList = new ArrayList();
		
		if(quests != null)
			questList.AddRange(quests);
		
		quest.progress = 0;
		questList.Add(quest);
		IngameUI.instance.ShowNotice("New Quest: " + quest.name, GUILogic.GetColour(Colours.QUEST));
		
		// The copy grows by one, with the new quest last.
		quests = (Quest[])questList.ToArray(typeof(Quest));
	}
	
	public void UpdateQuests()	{
		
		ArrayList questList = new ArrayList();
		foreach(Quest q in quests)	{
			if(q != null)	{
				questList.Add(q);
			}
		}
		
		// Keeps the remaining quests in their original order.
		quests = (Quest[])(questList.ToArray(typeof(Quest)));
	}
	
}
