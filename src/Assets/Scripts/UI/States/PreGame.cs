/*
 * Shows a name field and a Play button. A blank or whitespace-only name reverts to the default
 * before Meta.StartNewGame runs for Meta.currentSlot.
 */
using UnityEngine;

public class PreGame : MenuState
{
	string characterName = "Rose";
	protected override void OnInitialize ()
	{
	
	}
	protected override void OnDrawGUI ()
	{
		characterName = GUI.TextField(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 40, 200, 30), characterName);
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2, 200, 30), "Play"))
		{
			if(characterName.Trim() == string.Empty){
				characterName = "Rose";
			}
			Meta.StartNewGame(Meta.currentSlot, characterName, true);
		}
	}
}
