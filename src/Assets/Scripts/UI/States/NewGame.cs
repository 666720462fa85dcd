/*
 * Picks a save slot for a new game: an empty slot goes straight to charState, while a filled slot
 * first raises an overwrite confirmation. Both paths set Meta.currentSlot and clear
 * Meta.continueGame before opening charState.
 */
using UnityEngine;

public class NewGame : SelectionState
{
	public MenuState charState;
	bool showConfirm = false;
	int slot = 0;
	public GUISkin skin;
	public GUISkin hdSkin;
	
	public override void OnOpen ()
	{
		base.OnOpen ();
		showConfirm = false;
	}
	protected override void OnInitialize ()
	{
		base.OnInitialize ();
		charState.Initialize();
	}
	protected override void OnDrawGUI ()
	{
		// The slot list is hidden while the prompt is up, so the stored slot cannot change before
		// the answer.
		if(!showConfirm){
			base.OnDrawGUI();
		}		
		GUI.skin = Settings.DoubleSize ? hdSkin : skin;
		if(showConfirm && Meta.ShowConfirm("Overwrite this save?")){
			// overwrite?
			showConfirm = false;
			MainMenu.instance.audio.PlayOneShot(MainMenu.instance.selectClip);
			if(Meta.yes){
				Meta.currentSlot = slot;
				Meta.continueGame = false;
				MainMenu.instance.OpenState(charState,this);		
			}else{
				
			}
		}
	}
	protected override void OnSelection (int selected)
	{
		if(Meta.IsEmptySlot(selected)){
			// new game!
			Meta.currentSlot = selected;
			Meta.continueGame = false;
			MainMenu.instance.OpenState(charState,this);
		}else{
			
			// The slot is kept until the prompt is answered, because OnDrawGUI applies it only on
			// yes.
			slot = selected;
			showConfirm = true;
			MainMenu.instance.audio.PlayOneShot(MainMenu.instance.selectClip);			
		}
	}
}
