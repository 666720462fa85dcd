using UnityEngine;

public class DirectionalControl : MonoBehaviour {
	private const float size = 64;
	public Vector2 screenPosition;
	public Vector2 screenPosition2;
	public ControlLogic.ControlType _type;
	public int direction;
	
	public int hitMargin = 10;
	private Rect hitRect;

	private UVRect[] uvRects;

	private GUISprite mySprite;

	public UVRect GetUVRect() {
		return mySprite.uvFrame;
	}

	public ControlLogic.ControlType type {
		get { return _type; }
		set {
			if (value != _type) {
				mySprite.uvFrame = uvRects[(int)value];
				_type = value;
			}
		}
	}
	public UVRect GetUVRect(ControlLogic.ControlType type) {
		return uvRects[(int)type];
	}
	
	public int height {get {return (int)size;}}
	 
	protected void Awake () {
		// Set the control type.
		string spriteName = name.Substring(0, name.IndexOf(" ") ).ToLower();
		
		// Get the sprite to use, based on name.
		mySprite = ControlLogic.Instance.CreateSprite( spriteName );

		uvRects = new UVRect[5];
		
		// Each control is 64px in width and located in the sprite atlas in groups of 5.
		float atlasSize = GUISpriteUI.instance.textureSize.x;
		for (int i=0 ; i<5 ; i++) {
			uvRects[i] = mySprite.uvFrame;
			uvRects[i].lowerLeftUV.x = i*(size/atlasSize);
		}
		
		// The hit rect needs to account for scaling of control size.
		RefrestHitRect();
		// Hide the control.
		if(!Settings.useDPad)
			GUISpriteUI.instance.hideSprite(mySprite);
	}

	public void RefrestHitRect() {
		int scale = Settings.DoubleSize?2:1;
		Vector2 pos = new Vector2(mySprite.clientTransform.position.x, mySprite.clientTransform.position.y);
		hitRect	= new Rect(pos.x - hitMargin, Mathf.Abs(pos.y) - hitMargin, (size+hitMargin)*scale, (size+hitMargin)*scale );
	}
	
	private void UpdateSize(Vector2 pos) {
	}
	
	public void UpdatePosition () {
		if(!Settings.useDPad) 
			return;
		
		// Update our size
		Vector2 pos = Settings.altControls?screenPosition2:screenPosition;
		UpdateSize(pos);
		
		// Update our actual screen position.
		mySprite.SetPosition( ControlLogic.CalculateScreenPos(pos) );
		mySprite.transform();
	}
	
	public bool Check(Vector2 position) {
		// Input Manager doesn't report positions in the native format
		position.y = Screen.height - position.y;
		
		if (type == ControlLogic.ControlType.None)
			return false;

		// Check for keyboard-based button placement - this will appropriately
		// shoot a bullet even though the DPad doesn't match the index of the
		// pressed button.
		int kUp = 0;
		int kLeft = 1;
		int kRight = 2;
		int kDown = 3;
		if ((direction == kUp) && Input.GetButton ("Up"))
			return true;
		if ((direction == kDown) && Input.GetButton ("Down"))
			return true;
		if ((direction == kLeft) && Input.GetButton ("Left"))
			return true;
		if ((direction == kRight) && Input.GetButton ("Right"))
			return true;

		if(Settings.useDPad && Input.GetMouseButton(0))
			return hitRect.Contains (position );
		return false;
	}

	public void Hide () {
		GUISpriteUI.instance.hideSprite(mySprite);
	}
	public void Show () {
		if(Settings.useDPad)
			GUISpriteUI.instance.showSprite(mySprite);
	}
}
