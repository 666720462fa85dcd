/*
 * Chest that, on interaction, collects its loot, plays the lid animation and sound, and goes
 * inactive, then runs its open event with collector.EndTurn or re-shows controls after one second.
 */
using UnityEngine;

public class Treasure : InteractiveEntity
{
    public MapEvent onOpenEvent;
    public GameObject top;

    public Loot treasure;
	
	protected override string GetType()
    {
        return "treasure";
    }

    public override bool CanBeActivated()
    {
        // Once opened, _active is false, so the chest cannot be activated again.
        return _active;
    }
    
    public override void OnDeactivate()
    {
        gameObject.SetActiveRecursively(false);
    }

    public void Remove()
    {
        gameObject.SetActiveRecursively(false);
    }

    public override void Interact(MapEntity collector)
    {
        Debug.Log("looted");

        if (treasure != null)
        {
            treasure.CollectLoot(true);
        }
        
        top.animation.Play();
        audio.Play();
        _active = false;

        if (onOpenEvent != null)
        {
            onOpenEvent.Check(collector, collector.EndTurn);
        }
        else if(!dontShowControls)
        {
            ControlLogic.Instance.Invoke("ShowControls", 1f);
        }
        // Hiding is delayed two seconds so the animation and sound can play first.
        Invoke("Remove", 2f);
    }
}
