using UnityEngine;
using System.Collections;

public class Valve : InteractiveEntity
{
    public MapEvent activationEvent;
    // when the player interacts with the valve, if there is an event attached to it it will proc.
    protected override string GetType()
    {
        return "Valve";
    }

    public override void OnDeactivate()
    {
        // can not be deactivated
    }

    public override void Interact(MapEntity actor)
    {
        if(activationEvent != null)
        {
            if (activationEvent.Check(actor, actor.EndTurn))
            {
                StartCoroutine(TurnValve());
            }
            else
            {
                actor.EndTurn();
            }
        }
        else
        {
            actor.EndTurn();
        }
    }

    IEnumerator TurnValve()
    {
        Transform valve = transform.childCount > 0 ? transform.GetChild(0) : transform;

        float t = 0f;
        while (t < 1f)
        {
            valve.Rotate(0f, Time.deltaTime * 50f, 0f);
            yield return null;
            t += Time.deltaTime;
        }
    }
}
