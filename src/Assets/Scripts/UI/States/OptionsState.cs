/*
 * Options menu whose toggles write Settings flags directly. Outside a game, it also offers to wipe
 * all saves behind a confirmation. Row rectangles are laid out once in OnInitialize through
 * GetElementPosY, and settings are saved when the menu is left or the application quits.
 */
using UnityEngine;

public class OptionsState : MenuState
{
	public GUISkin skin;
	public GUISkin skinHD;
	Rect resetRect;
	Rect revertRect;
	Rect soundRect;
	Rect controlsRect;
	bool showConfirm;
	Rect boostRect;
	Rect fastDiceRect;
	Rect highEndEffRect;
	Rect weatherEffRect;
	protected override void OnDrawGUI ()
	{
		GUI.skin = Settings.DoubleSize ? skinHD : skin;
		// While the wipe prompt is pending, the controls below are skipped. An answer clears the
		// flag, and yes deletes every save and then writes the emptied data.
		if(showConfirm && Meta.ShowConfirm("Remove ALL saved games?")){
			showConfirm = false;
			MainMenu.instance.audio.PlayOneShot(MainMenu.instance.selectClip);
			if(Meta.yes){
				MainMenu.instance.audio.PlayOneShot(MainMenu.instance.selectClip);
				SaveGame.DeleteAll(); SaveGame.Save();
			}
		}
		if(!showConfirm){
			if(!ingame && GUI.Button(resetRect,"Reset")){
				showConfirm = true;
			}
			if(!ingame){
				Settings.highendEffects = GUI.Toggle(highEndEffRect,Settings.highendEffects,"High End Effects");
				Settings.weatherEffects = GUI.Toggle(weatherEffRect,Settings.weatherEffects,"Weather Effects");
			}
			Settings.sound = GUI.Toggle(soundRect,Settings.sound,"Sound");
			if(Settings.useDPad){
				Settings.altControls = GUI.Toggle(controlsRect,Settings.altControls, "Directional Pad on left");		
			}
			Settings.fastDice = GUI.Toggle(fastDiceRect,Settings.fastDice,"Fast Dice Rolls");
			// Muting sets the listener volume to 0. Unmuting restores 1 only from 0, so any other
			// nonzero volume is kept.
			if(!Settings.sound){
				AudioListener.volume = 0;
			}else{
				if(AudioListener.volume == 0){
					AudioListener.volume = 1;
				}
			}
		}
	}
	/// <summary>
	/// Centres the rows on the screen's middle. For example, with ingame false at single size,
	/// count 8 and size 30 give halfMenu 120, so on a 600-pixel-high screen row 1 sits at 300 - 120
	/// + 30 = 210.
	/// </summary>
	protected int GetElementPosY(int index)
	{
		int count = ingame ? 6 : 8;
		int size = Settings.DoubleSize ? 60 : 30;
		int halfMenu = (count * size) / 2;
		
		return (Screen.height / 2) - halfMenu + index * size; 
	}
	protected override void OnInitialize ()
	{
		int defaultHeight = 30;
		// At double size, the width, height and left offset are all doubled, so each control stays
		// horizontally centred. The reset button uses row 6.
		resetRect = Settings.DoubleSize ? new Rect(Screen.width/2 - 100,GetElementPosY(6),200,80) : new Rect(Screen.width/2 - 50,GetElementPosY(6),100,40);
		soundRect = Settings.DoubleSize ? new Rect(Screen.width/2 - 200,GetElementPosY(1),400,defaultHeight*2) : new Rect(Screen.width/2 - 100,GetElementPosY(1),200,defaultHeight);
		controlsRect = Settings.DoubleSize ? new Rect(Screen.width/2 - 200,GetElementPosY(2),400,defaultHeight*2) : new Rect(Screen.width/2 - 100,GetElementPosY(2),200,defaultHeight);
		fastDiceRect = Settings.DoubleSize ? new Rect(Screen.width/2 - 200,GetElementPosY(3),400,defaultHeight*2) : new Rect(Screen.width/2 - 100,GetElementPosY(3),200,defaultHeight);
		highEndEffRect = Settings.DoubleSize ? new Rect(Screen.width/2 - 200,GetElementPosY(4),400,defaultHeight*2) : new Rect(Screen.width/2 - 100,GetElementPosY(4),200,defaultHeight);
		weatherEffRect = Settings.DoubleSize ? new Rect(Screen.width/2 - 200,GetElementPosY(5),400,defaultHeight*2) : new Rect(Screen.width/2 - 100,GetElementPosY(5),200,defaultHeight);
	}
	public override void OnPreviousMenu ()
	{
		Debug.Log("Settings Saved");
		Settings.SaveSettings();
	}
	public void OnApplicationQuit()
	{
		Settings.SaveSettings();
	}
}
