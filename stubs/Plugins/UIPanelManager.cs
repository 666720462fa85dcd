// Stand-in for EZ GUI's UIPanelManager (brings its panels in and dismisses them by name), written from the game's calls.
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }
	public enum MENU_DIRECTION { Forwards, Backwards, Auto }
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

	// Among its child panels first, then all panels.
	UIPanelBase Find(string name)
	{
		foreach (UIPanelBase p in GetComponentsInChildren(typeof(UIPanelBase), true))
			if (p.name == name)
				return p;
		foreach (GameObject go in Engine.AllObjects())
			if (go.name == name && go.GetComponent<UIPanelBase>() != null)
				return go.GetComponent<UIPanelBase>();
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

	public void BringIn(string panelName)
	{
		BringIn(panelName, MENU_DIRECTION.Forwards);
	}

	public void BringIn(string panelName, MENU_DIRECTION dir)
	{
		Show(Find(panelName), dir, false);
	}

	public void BringInImmediate(string panelName)
	{
		BringInImmediate(panelName, MENU_DIRECTION.Forwards);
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
		bool back = dir == MENU_DIRECTION.Backwards;
		panel.StartTransition(back ? SHOW_MODE.BringInBack : SHOW_MODE.BringInForward);
		if (immediate)
			panel.EndTransition(true, panel.GetTransition(back ? SHOW_MODE.BringInBack : SHOW_MODE.BringInForward));
		current = panel;
	}

	void Hide(MENU_DIRECTION dir, bool immediate)
	{
		UIPanelBase panel = current;
		if (panel == null)
			return;
		SHOW_MODE mode = dir == MENU_DIRECTION.Backwards ? SHOW_MODE.DismissBack : SHOW_MODE.DismissForward;
		panel.StartTransition(mode);
		if (immediate)
			panel.EndTransition(false, panel.GetTransition(mode));
		current = null;
	}
}
