// Stand-in for EZ GUI's UIPanelBase (a panel of controls, its children, with show and dismiss transitions), written from the game's calls.
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);
	public EZTransition[] transitions = { new EZTransition(), new EZTransition(), new EZTransition(), new EZTransition() };
	public bool deactivateAllOnDismiss = true;
	TransitionCompleteDelegate tempDelegate;
	bool dismissed;

	// For the host: active and not dismissed (a dismiss without deactivation leaves the panel active but gone).
	public bool IsShown
	{
		get { return gameObject.active && !dismissed; }
	}

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		return transitions[(int)mode];
	}

	// Called once, when the next transition ends.
	public void SetTempTransitionDelegate(TransitionCompleteDelegate del)
	{
		tempDelegate = del;
	}

	// A bring-in (the first two modes) activates the panel at once; a dismiss deactivates it at the end. Both last the transition's duration.
	public void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		bool bringIn = mode <= UIPanelManager.SHOW_MODE.BringInBack;
		if (bringIn)
		{
			dismissed = false;
			gameObject.SetActiveRecursively(true);
		}
		UIPanelManager.Track(this, bringIn);
		EZAnimator.Run(this, GetTransition(mode).Duration, delegate { EndTransition(mode); });
	}

	internal void EndTransition(UIPanelManager.SHOW_MODE mode)
	{
		EZAnimator.Stop(this);
		if (mode >= UIPanelManager.SHOW_MODE.DismissForward)
		{
			dismissed = !deactivateAllOnDismiss;
			if (deactivateAllOnDismiss)
				gameObject.SetActiveRecursively(false);
		}
		TransitionCompleteDelegate del = tempDelegate;
		tempDelegate = null;
		if (del != null)
			del(this, GetTransition(mode));
	}

	public bool controlIsEnabled
	{
		set
		{
			foreach (AutoSpriteControlBase c in GetComponentsInChildren(typeof(AutoSpriteControlBase), true))
				c.controlIsEnabled = value;
		}
	}

	public void AddChild(GameObject go)
	{
		if (go != gameObject)
			go.transform.parent = transform;
	}

	public void RemoveChild(GameObject go)
	{
		if (go.transform.parent == transform)
			go.transform.parent = null;
	}
}
