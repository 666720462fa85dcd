/*
 * Draws one centred button per save slot, labelled by Meta.GetSlotId, and passes the clicked
 * slot's index to the subclass's OnSelection.
 */
using UnityEngine;

public abstract class SelectionState : MenuState
{
	protected override void OnInitialize()
	{
	}
	// One button per save slot.
	protected override void OnDrawGUI()
	{
		for(int i = 0; i < Meta.saveSlots; i++)
		{
			if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 60 + i * 40, 200, 30), Meta.GetSlotId(i)))
			{
				OnSelection(i);
			}
		}
	}
	protected abstract void OnSelection(int selected);
}
