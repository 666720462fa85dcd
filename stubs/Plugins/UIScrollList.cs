// Stand-in for EZ GUI's UIScrollList (a list of UIListItems, its children), written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public enum ORIENTATION { VERTICAL }
	public ORIENTATION orientation;
	public UISlider slider;
	public bool activateWhenAdding = true, clipContents = true, clipWhenMoving;
	public float itemSpacing, xOffset;
	public bool m_started;
	List<UIListItem> items;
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

	public UIListItem CreateItem(GameObject prefab, int position, string text)
	{
		return InsertItem(((GameObject)Instantiate(prefab)).GetComponent<UIListItem>(), position, text);
	}

	public void AddItem(UIListItem item, string text)
	{
		InsertItem(item, items.Count, text);
	}

	UIListItem InsertItem(UIListItem item, int position, string text)
	{
		items.Insert(position, item);
		item.Text = text;
		item.transform.parent = transform;
		if (activateWhenAdding)
			item.gameObject.SetActiveRecursively(true);
		return item;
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
	}

	public void ScrollListTo(float pos)
	{
		scrollPos = pos;
	}

	/// <summary>
	/// PositionItems and RepositionItems do nothing in this stub, unlike EZ GUI, which lays the
	/// items out along the list.
	/// </summary>
	public void PositionItems()
	{
	}

	public void RepositionItems()
	{
	}
}
