using UnityEngine;

//A door that collectors can pass
public class Door : InteractiveEntity
{
	public Item key;
	
	//Event for when collector doesn't have the key
	public MapEvent noKeyEvent;
	
	//Event for when collector has the key
	public MapEvent hasKeyEvent;
	
	//Event for when door is opened
	public MapEvent openEvent;
	
	//The door needs the key to be opened
	public bool locked = false;
	
	public AudioClip openClip;
	public AudioClip closeClip;
	
	private MapEntity delayedActor;
	
	/// <summary>
	/// A door is active while closed and inactive once opened.
	/// </summary>
	protected override string GetType()
	{
		return "door";
	}
	//Deactivating a disable usesd doesn't play the animation, as the door should
	//already be in its usable position
	public override void OnDeactivate()
	{
		// Jumping to the end of the open animation shows the door already open without playing it.
		animation["Take 001"].normalizedTime = 1;
		animation.Play();	
		
		TilemapLogic.Instance.GetTileAt(position).shootThrough = true;
		TilemapLogic.Instance.GetTileAt(position).seeThrough = true;
	}
	
	public void Close()
	{
		if(!_active)
		{
			Debug.Log("Closing door");
			_active = true;
			
			// Closing plays the open animation backwards.
			animation["Take 001"].speed = -1f;
			animation.Play();
			if(closeClip != null)
				audio.PlayOneShot(closeClip);
			
			TilemapLogic.Instance.CloseDoor(this);
		}
	}
	
	public bool Open(MapEntity actor)
	{
		animation["Take 001"].speed = 1f;
		animation.Play();
		
		if(openClip != null)
			audio.PlayOneShot(openClip);
		
		// Interact ignores inactive doors and Close acts only on them, so an open door cannot be
		// opened twice.
		_active = false; //Deactivates the door
		TilemapLogic.Instance.OpenDoor(this);
		
		// True means the open event runs and shows the controls when it ends. False leaves that to
		// the caller, which shows them after one second.
		if(openEvent != null)
			return openEvent.Check(actor, EventEnded);
		else
			return false;
	}
	
	public void EventEnded()
	{
		ControlLogic.Instance.ShowControls();
	}
	
	public override void Interact(MapEntity actor)
	{
		if(!_active)
			return;
		
		if(!locked)//Open door immediately
		{
			if(!Open(actor))
				ControlLogic.Instance.Invoke("ShowControls", 1);
		}
		else if(key == null || actor.characterSheet.HasItem(key))//Is this the correct key
			{
				if(hasKeyEvent != null) //Open door with an event (locked door always has an event)
				{
					// The event callback takes no arguments, so the actor is kept for OpenDelayed.
					delayedActor = actor;
					hasKeyEvent.Check(actor, OpenDelayed);
				}
				else
				{
					if(!Open(actor))
						ControlLogic.Instance.Invoke("ShowControls", 1);
					
					TilemapLogic.Instance.OpenDoor(this);
				}
			}
			else if(noKeyEvent != null)//Run event about not having a key (locked door does that also)
				noKeyEvent.Check(actor, actor.EndTurn); 
			else
			{
				Floaters.instance.Create("Locked", Color.white);
				ControlLogic.Instance.Invoke("ShowControls", 1);
			}
	}
	
	//A delayed open (because hasKeyEvent must run first)
	public void OpenDelayed()
	{
		Open(delayedActor);
		TilemapLogic.Instance.OpenDoor(this);
		delayedActor.EndTurn();
	}
}
