/*
 * Base for map objects an actor can interact with: Awake caches the subclass's type label and
 * marks the object active, and Deactivate runs the subclass hook before clearing the active flag.
 */
using UnityEngine;

public abstract class InteractiveEntity : MonoBehaviour
{
    string _type;
    protected Vector2 mapPosition;
    protected bool _active;

    public bool dontShowControls = false;
    
    public string type
    {
        get
        {
            return _type;
        }
    }

    public bool isActive
    {
        get
        {
            return _active;
        }
    }

    public Vector2 position
    {
        get
        {
            return mapPosition;
        }
        set 
        {
            mapPosition = value;
        }
    }

    public abstract void Interact(MapEntity actor);

    public abstract void OnDeactivate();

    public void Deactivate()
    {
        // The hook runs while _active is still true, so it can still read the entity as active.
        OnDeactivate();
        _active = false;
    }

    /// <summary>
    /// Subclasses return a fixed label, read once in Awake.
    /// </summary>
    protected abstract string GetType();

    protected void Awake()
    {
        _type = GetType();
        _active = true;
    }

    public virtual bool CanBeActivated()
    {
        return true;
    }
}
