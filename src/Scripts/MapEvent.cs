/*
 * Runs a scripted map event. Check evaluates the conditions: on a failure it falls through to
 * alternativeEvent, and if all pass it hands off to nextEvent when set. Otherwise it sets global
 * event state and optionally opens borders before RunAction. Actions are instantiated one at a
 * time, and each calls EndAction when done, which destroys the finished copy and starts the next.
 * After the last action the borders close if shown, and EndEvent restores the GUI, fires the
 * callback and may save or advance the turn.
 */
using UnityEngine;

public class MapEvent : MonoBehaviour
{
	public delegate void EventDone();
	public MapAction[] actions;
	public bool showBorder;
	public MapCondition[] conditions;
	
	/// <summary>
	/// The instantiated copy of the running action, destroyed when it ends.
	/// </summary>
	MapAction previousAction;

	public bool disableSaving;
	public bool saveLevelProgress = false;
	public bool disposable = false;
	bool completed = false;
	
	MapEntity myEntity;
	
	/// <summary>
	/// Index into actions of the one now running; Check resets it to 0.
	/// </summary>
	int currentAction;
	
	public string param;
	EventDone eventDone;
	public bool dontFadeBorders = false;
	public bool saveAfterEvent = false;
	
	public MapEvent alternativeEvent = null;
	public MapEvent nextEvent = null;
	
	public bool nextTurnAfterEvent = false;
	
	protected void Awake()
	{
		completed = false;
	}
	
	public MapEntity entity
	{
		get
		{
			return myEntity;
		}
	}
	
	/// <summary>
	/// True only for a disposable event whose actions have all finished.
	/// </summary>
	public bool dispose
	{
		get
		{
			return disposable && completed;
		}
	}
	
	public void EndAction()
	{
		if(previousAction != null)
		{
			// Destroys the copy's GameObject; the entry in actions is left as is.
			Destroy(previousAction.gameObject);
		}
		
		currentAction++;
		
		if(currentAction < actions.Length)
		{
			RunAction();
		}
		else
		{
			completed = true;
			
			// Re-enables the saving that disableSaving may have turned off in Check.
			Meta.SetSavingEnabled(true);
			
			if(showBorder)
			{
				Borders.Close(new Borders.BordersDone(EndEvent));
			}
			else
			{
				EndEvent();
			}
		}
	}
	
	public void EndEvent()
	{
		Debug.Log("End event: " + gameObject.name);
		
		Meta.eventRunning = false;
		
		GUILogic.instance.ShowBars();
		ControlLogic.Instance.SetEnemyNameVisibility(true);
		
		if(eventDone != null)
		{
			eventDone();
		}
		
		if(saveAfterEvent)
		{
			PlayerLogic.Instance.SaveLevelProgress();
		}
		
		if(nextTurnAfterEvent)
		{
			EntitiesLogic.Instance.NextTurn();
		}
	}
	
	void RunAction()
	{
		// With an empty array, EndAction raises currentAction to 1, which is not below the length,
		// so the event completes at once.
		if(actions != null && actions.Length > 0)
		{
			previousAction = (MapAction)Instantiate(actions[currentAction]);
			previousAction.Run(this);
		}
		else
			EndAction();
	}

	public bool Check(MapEntity entity, EventDone callback)
	{
		myEntity = entity;
		eventDone = callback;

		completed = false;
		currentAction = 0;
		
		if(conditions != null)
		{
			foreach(MapCondition c in conditions)
			{
				Debug.Log(c.name);
				bool result;
				
				// not inverts each condition's result before it is tested.
				if(c.not)
				{
					result = !c.Check(entity);
				}
				else
				{
					result = c.Check(entity);
				}
				
				if(!result)
				{
					Debug.Log(c.name + " = false");
					
					// The first failing condition skips the rest, and the alternative chain
					// decides with the same entity and callback.
					if(alternativeEvent == null)
					{
						return false;
					}
					
					return alternativeEvent.Check(entity, callback);
				}
			}
		}
		
		// When all conditions pass and nextEvent is set, that event's Check takes over and this
		// event's own actions never run.
		if(nextEvent != null)
		{
			return nextEvent.Check(entity, callback);
		}
		
		// eventRunning stays true until EndEvent clears it.
		Meta.eventRunning = true;
		
		if(saveLevelProgress)
		{
			PlayerLogic.Instance.SaveLevelProgress();
		}
		
		// Entities and the player are saved before saving is disabled; EndAction re-enables it
		// after the last action.
		if(disableSaving)
		{
			EntitiesLogic.Instance.SaveEntities();
			PlayerLogic.Instance.Save(false);
			Meta.SetSavingEnabled(false);
		}
		
		// With borders shown, RunAction starts from the border-open callback instead of right
		// away.
		if(showBorder)
		{
			GUILogic.instance.Hide();
			GUILogic.instance.HideBars();
			
			if(dontFadeBorders)
			{
				Borders.OpenWithoutFade(new Borders.BordersDone(RunAction));
			}
			else
			{
				Borders.Open(new Borders.BordersDone(RunAction));
			}
			
			SpriteCursor.instance.Show();
		}
		else
		{
			RunAction();
		}
		
		// True means an event started, not that it has finished.
		return true;
	}
}
