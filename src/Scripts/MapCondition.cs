/*
 * Base for event conditions: subclasses implement Check and may parse arguments in Create, and not
 * asks the event to negate the result.
 */
using UnityEngine;

public abstract class MapCondition : MonoBehaviour
{
	public bool not;
	
	public abstract bool Check(MapEntity entity);
	
	public virtual void Create(string[] arguments)
	{
	}
	
	public virtual void Create(object[] arguments)
	{
	}
}
