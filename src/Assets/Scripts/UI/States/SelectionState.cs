using UnityEngine;

public abstract class SelectionState : MenuState
{
	Rect[] slotRects;

	protected override void OnInitialize()
	{
		slotRects = new Rect[3];
		for(int i = 0; i < slotRects.Length; i++)
		{
			slotRects[i] = new Rect(Screen.width / 2 - 100, Screen.height / 2 - 60 + i * 40, 200, 30);
		}
	}
	protected override void OnDrawGUI()
	{
		for(int i = 0; i < slotRects.Length; i++)
		{
			if(GUI.Button(slotRects[i], Meta.GetSlotId(i)))
			{
				OnSelection(i);
			}
		}
	}
	protected abstract void OnSelection(int selected);
}
