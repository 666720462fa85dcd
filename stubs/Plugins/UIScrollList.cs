// Stand-in for EZ GUI's UIScrollList (a list of UIListItems, its children), written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour, IUIObject
{
	public enum ORIENTATION { HORIZONTAL, VERTICAL }
	public ORIENTATION orientation;
	public UISlider slider;
	public bool activateWhenAdding = true, clipContents = true, clipWhenMoving;
	public float itemSpacing, xOffset;
	public bool m_started;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	EZValueChangedDelegate changeDelegate;
	List<UIListItem> items;
	UIListItem selected;
	float scrollPos;

	void Awake()
	{
		items = new List<UIListItem>();
	}

	void Start()
	{
		m_started = true;
	}

	public int Count
	{
		get { return items.Count; }
	}

	public float ScrollPosition
	{
		get { return scrollPos; }
	}

	public UIListItem SelectedItem
	{
		get { return selected; }
	}

	public UIListItem CreateItem(GameObject prefab, int position, string text)
	{
		UIListItem item = ((GameObject)Instantiate(prefab)).GetComponent<UIListItem>();
		items.Insert(position, item);
		Added(item, text);
		return item;
	}

	public void AddItem(UIListItem item, string text)
	{
		items.Add(item);
		Added(item, text);
	}

	void Added(UIListItem item, string text)
	{
		item.Text = text;
		item.transform.parent = transform;
		if (activateWhenAdding)
			item.gameObject.SetActiveRecursively(true);
	}

	public void RemoveItem(int index, bool destroy)
	{
		UIListItem item = items[index];
		items.RemoveAt(index);
		if (destroy)
			Destroy(item.gameObject);
	}

	public void SetSelectedItem(int index)
	{
		selected = items[index];
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	// A tapped item becomes the selected one; then the list's change delegate and method.
	public void Select(UIListItem item)
	{
		selected = item;
		if (changeDelegate != null)
			changeDelegate(this);
		ControlBase.Call(scriptWithMethodToInvoke, methodToInvoke, this);
	}

	public void ScrollListTo(float pos)
	{
		scrollPos = pos;
	}

	public void PositionItems()
	{
	}

	public void RepositionItems()
	{
	}
}
