/*
 * Base class for immediate-mode menu screens. Initialize lays out the title and Back button and
 * loads a background (both sizes doubled under DoubleSize), then runs the subclass's OnInitialize.
 * DrawGUI draws the title and Back button only outside the game, then draws the subclass's own
 * content. Back asks MainMenu for the previous menu.
 */
using UnityEngine;

public abstract class MenuState : MonoBehaviour 
{
	public Texture2D background;
	Rect backgroundRect;
	Rect titleRect;
	
	public string buttonName;
	public string title;
	Rect BackButtonRect;

	public bool ingame = false;
	public bool isExit = false;
	
	public virtual bool IsAvailable()
	{
		return true;	
	}
	public void Initialize()
	{
		bool dsize = Settings.DoubleSize;
		// DoubleSize doubles every measure, e.g. a 200-wide title becomes 400.
		int w = dsize ?200 : 100;
		int h = dsize ?10 : 5;
		int w2 = dsize ? 400 : 200;
		int h2 = dsize ? 60 : 30;
		titleRect = new Rect(Screen.width/2-w,h,w2,h2);
		BackButtonRect = PositionBackButton();
		if( Settings.iPad){
			background = (Texture2D)Resources.Load("HD/menu_background_greyed_HD",typeof(Texture));
		}else{
			background = (Texture2D)Resources.Load("ui_mainmenu_background_greyed",typeof(Texture));
		}
		OnInitialize();
	}
	public static Rect PositionBackButton()
	{
		Rect r = Settings.DoubleSize ? new Rect(20,520,160,80) : new Rect(10,260,80,40);
		// On iPad the button is anchored 60 or 120 pixels above the bottom edge instead of at a
		// fixed y.
		if(Settings.iPad){
			if(!Settings.DoubleSize){
				r = new Rect(20,Screen.height - 60,80,40);
			}else{
				r = new Rect(20,Screen.height - 120,160,80);
			}
		}
		return r;
	}
	public static Rect PositionForwardButton()
	{
		Rect r = Settings.DoubleSize ? new Rect(Screen.width - 180,520,160,80) : new Rect(Screen.width - 90,260,80,40);
		if(Settings.iPad){
			if(!Settings.DoubleSize){
				r.y = Screen.height - 60;
			}else{
				r.y = Screen.height - 120;
			}
		}
		return r;
	}
	public void DrawGUI()
	{
		if(!ingame){
			GUI.Label(titleRect,title,GUI.skin.box);
			if(GUI.Button(BackButtonRect,"Back")){
				MainMenu.instance.PreviousMenu();
			}
		}
		OnDrawGUI();
	}
	public virtual void OnOpen()
	{
		
	}
	public virtual void Refresh()
	{
		
	}
	public virtual void OnPreviousMenu()
	{
		
	}
	protected abstract void OnDrawGUI();
	protected abstract void OnInitialize();
}
