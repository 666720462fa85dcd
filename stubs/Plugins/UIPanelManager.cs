// Stand-in for EZ GUI's UIPanelManager (brings its panels in and dismisses them by name), written from the game's calls.
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }
	public enum MENU_DIRECTION { Forwards, Backwards }
	public static UIPanelManager instance;
	UIPanelBase current;

	void Awake()
	{
		instance = this;
	}

	public UIPanelBase CurrentPanel
	{
		get { return current; }
	}

	// Its panels are its children.
	UIPanelBase Find(string name)
	{
		foreach (UIPanelBase p in GetComponentsInChildren(typeof(UIPanelBase), true))
			if (p.name == name)
				return p;
		return null;
	}

	// A child panel that comes in by itself becomes the current one when there is none; one that goes is no longer it.
	internal static void Track(UIPanelBase panel, bool bringIn)
	{
		for (Transform t = panel.transform.parent; t != null; t = t.parent)
		{
			UIPanelManager m = t.GetComponent<UIPanelManager>();
			if (m == null)
				continue;
			if (bringIn && m.current == null)
				m.current = panel;
			else if (!bringIn && m.current == panel)
				m.current = null;
			return;
		}
	}

	public void BringIn(string panelName, MENU_DIRECTION dir)
	{
		Show(Find(panelName), dir, false);
	}

	public void BringInImmediate(string panelName, MENU_DIRECTION dir)
	{
		Show(Find(panelName), dir, true);
	}

	public void Dismiss()
	{
		Dismiss(MENU_DIRECTION.Forwards);
	}

	public void Dismiss(MENU_DIRECTION dir)
	{
		Hide(dir, false);
	}

	public void DismissImmediate()
	{
		Hide(MENU_DIRECTION.Forwards, true);
	}

	void Show(UIPanelBase panel, MENU_DIRECTION dir, bool immediate)
	{
		if (panel == null)
			return;
		if (current != panel)
			Hide(dir, immediate);
		Transition(panel, dir == MENU_DIRECTION.Backwards ? SHOW_MODE.BringInBack : SHOW_MODE.BringInForward, immediate);
		current = panel;
	}

	void Hide(MENU_DIRECTION dir, bool immediate)
	{
		if (current == null)
			return;
		Transition(current, dir == MENU_DIRECTION.Backwards ? SHOW_MODE.DismissBack : SHOW_MODE.DismissForward, immediate);
		current = null;
	}

	static void Transition(UIPanelBase panel, SHOW_MODE mode, bool immediate)
	{
		panel.StartTransition(mode);
		if (immediate)
			panel.EndTransition(mode);
	}
}
