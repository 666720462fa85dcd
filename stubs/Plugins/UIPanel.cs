// Stand-in for EZ GUI's UIPanel, written from the game's calls.
using UnityEngine;

public class UIPanel : UIPanelBase
{
	public static UIPanel Create(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		return go.AddComponent<UIPanel>();
	}
}
