/*
 * Runs its event on interaction; a true result deactivates the trigger and re-shows controls after
 * one second, otherwise the actor's turn ends at once.
 */
using UnityEngine;

public class Trigger : InteractiveEntity
{
    public MapEvent myEvent;
	public MapEvent deactivationEvent;
	
	public override void OnDeactivate()
	{
		if(deactivationEvent != null)
		{
			// The player entity is used as actor, with no callback.
			deactivationEvent.Check(PlayerLogic.Instance.entity, null);
		}
	}
	
	protected override string GetType()
    {
        return "Trigger";
    }

    public override void Interact(MapEntity actor)
    {
        if(myEvent.Check(actor, actor.EndTurn))
        {
            _active = false;
            ControlLogic.Instance.Invoke("ShowControls", 1f);
        }
        else
        {
            actor.EndTurn();
        }
    }
}
