/*
 * Abstract base for window scripts: subclasses must implement OnOpen and may override selection,
 * accept, cancel and the per-frame update, which scrolls myList by mouse wheel when set.
 */
using UnityEngine;

public abstract class WindowBaseUI : MonoBehaviour
{
	protected UIScrollList myList;
	public bool opensWithKey = false;
	
	public abstract void OnOpen();
	
	public virtual void ItemSelected(IUIObject list) {}
	
	public virtual void Accept() {}
	public virtual void Cancel() {}
	
	public virtual void OnUpdate () {
		if ( myList != null ) {
			// Allow scroll wheel input
			float scroll = Input.GetAxis("Mouse ScrollWheel");
			// Wheel input scaled by frame time and 30 is subtracted, so positive wheel input
			// lowers the position, which is clamped to 0..1.
			float pos = Mathf.Clamp (myList.ScrollPosition - scroll*Time.deltaTime*30, 0, 1);
			myList.ScrollListTo(pos);
			myList.RepositionItems();
		}
	}
	
	public virtual bool IsActive () {
		return true;
	}
}
