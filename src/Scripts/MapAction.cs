/*
 * Base for event actions. Run stores the calling MapEvent and calls OnRun; a true result ends the
 * action at once, while false leaves the subclass to call EndAction later.
 */
using UnityEngine;

public abstract class MapAction : MonoBehaviour
{
	protected MapEvent myEvent;
	
	public void Run(MapEvent mapEvent)
	{
		myEvent = mapEvent;
		if(OnRun())
		{
			EndAction();
		}
	}
	
	public void EndAction()
	{
		myEvent.EndAction();
	}
	
	public abstract bool OnRun();
	
	public virtual void Create(string[] arguments)
	{
	}
	
	public virtual void Create(Object[] arguments)
	{
	}
}
