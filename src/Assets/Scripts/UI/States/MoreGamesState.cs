/*
 * Shows an open-browser confirmation each GUI pass; once Meta.ShowConfirm returns true, it plays
 * the select sound, opens the page only on yes, and goes back a menu either way.
 */
using UnityEngine;

public class MoreGamesState : MenuState
{
	public GUISkin skin;
	public GUISkin skinHD;
	protected override void OnInitialize ()
	{
	
	}
	protected override void OnDrawGUI ()
	{
		GUI.skin = Settings.DoubleSize ? skinHD : skin;
		if(Meta.ShowConfirm("Open browser?")){
			MainMenu.instance.audio.PlayOneShot(MainMenu.instance.selectClip);
			if(Meta.yes){
				Application.OpenURL("http://www.moregames.example/mg/moregames.php");
				MainMenu.instance.PreviousMenu();
			}else{
				MainMenu.instance.PreviousMenu();
			}
		}		
	}
}
