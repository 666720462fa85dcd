/*
 * Provides one lazily created cursor object that either draws a software cursor texture in OnGUI
 * or leaves the system cursor showing, chosen by Settings.hardwareCursor, with Show and Hide
 * switching whichever mode is active.
 */
using UnityEngine;

public class SpriteCursor : MonoBehaviour {
	private static SpriteCursor _instance;
	public static SpriteCursor instance {
		get {
			if(_instance == null) {
				var g = new GameObject("Cursor");
				// Awake runs inside AddComponent, so the mode is chosen before the instance is
				// returned.
				_instance = g.AddComponent<SpriteCursor>();
			}
			
			return _instance;
		}
	}
		
	Texture2D normal;
	Texture2D wait;
	
	bool isWait;
	bool visible;
	
	public Vector3 position {
		get {
			// Gives mouse coordinates centred on the screen with y growing downward; on a
			// 1920x1080 screen the mouse at (960,540) yields (0,0).
			return new Vector3(Input.mousePosition.x - Screen.width/2,
		                     Screen.height - Input.mousePosition.y - Screen.height/2,0f);
		}
	}
	
	public void Create() {
		SetupCursor();
	}
	
	
	void SetupCursor () {
		if(Settings.defaultCursor) return;
		HardwareCursors.InitializeCursor((int)CursorType.NORMAL, Application.dataPath+"/cursor-normal.cur");
		HardwareCursors.SetCurrentCursor((int)CursorType.NORMAL);
	}
	
	void Awake() { 
		Debug.Log("Init cursor");
		isWait = false;
		if(!Settings.hardwareCursor) {
			// Textures load only in software mode, which is the only mode where OnGUI reads them.
			normal = (Texture2D)Resources.Load("cursor-normal");
			wait = (Texture2D)Resources.Load("cursor-wait");
			Screen.showCursor = false;
		} else {
			Screen.showCursor = true;
		}
	}
	
	void OnApplicationPause(bool paused) {
		// Reapplies the custom hardware cursor when the application resumes.
		if(!paused && Settings.hardwareCursor) {
		SetupCursor();
		}
	}
	
	void OnGUI ()
	{ 
		// visible starts false, so nothing is drawn until Show is called.
		if(!Settings.hardwareCursor && visible) {
		Texture2D cursor;
		cursor = normal;
		
		float w = cursor.width;
		float h = cursor.height;
		
		// GUI rectangles measure y from the top, so the mouse y is flipped.
		Rect r = new Rect(Input.mousePosition.x,
			Screen.height - Input.mousePosition.y, w, h);
			
			GUI.DrawTexture(r, cursor);
		}

	} 
	
	public void ResolutionChanged() {

	}
	
	public void Hide() {
		if(Settings.hardwareCursor && Screen.showCursor) Screen.showCursor = false;
		else visible = false;
	}
	
	public void Show() {
		if(Settings.hardwareCursor && !Screen.showCursor) {
			Screen.showCursor = true;
			HardwareCursors.SetCurrentCursor((int)CursorType.NORMAL);
		}
		else visible = true;
	}
	
	public void SetWait(bool b) {
	}
}
