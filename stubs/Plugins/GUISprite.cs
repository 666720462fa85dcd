// Stand-in for the sprite-UI kit's GUISprite, GUITouchableSprite and GUISpriteButton (screen sprites cut from one atlas), written from the game's calls.
using UnityEngine;

public class GUISprite
{
	// Screen pixels, y from the top; z is the depth.
	public class ClientTransform
	{
		public Vector3 position;
	}

	public string name = "";
	public ClientTransform clientTransform = new ClientTransform();
	public float width, height;
	public int depth;
	public UVRect uvFrame;
	public bool hidden;
	public GameObject myGameObject;

	public GUISprite(Rect frame, int depth, UVRect uvFrame) : this("", frame, depth, uvFrame)
	{
	}

	public GUISprite(string name, Rect frame, int depth, UVRect uvFrame)
	{
		this.name = name;
		this.depth = depth;
		this.uvFrame = uvFrame;
		setSize(frame.width, frame.height);
		SetPosition(new Vector2(frame.x, frame.y));
	}

	public void SetPosition(Vector2 pos)
	{
		clientTransform.position = new Vector3(pos.x, pos.y, depth);
	}

	public void setSize(float width, float height)
	{
		this.width = width;
		this.height = height;
	}

	public void copyPosition(GUISprite other)
	{
		SetPosition(other.clientTransform.position);
	}

	// The kit rebuilds the sprite's mesh here; nothing is drawn in the stand-in.
	public void transform()
	{
	}
}

public class GUITouchableSprite : GUISprite
{
	public GUITouchableSprite(string name, Rect frame, int depth, UVRect uvFrame) : base(name, frame, depth, uvFrame)
	{
	}

	// Point in screen pixels, y from the top.
	public bool hitTest(Vector2 point)
	{
		return new Rect(clientTransform.position.x, clientTransform.position.y, width, height).Contains(point);
	}
}

public class GUISpriteButton : GUITouchableSprite
{
	public GUISpriteButton(Rect frame, int depth, UVRect uvFrame) : base("", frame, depth, uvFrame)
	{
	}

	public GUISpriteButton(string name, Rect frame, int depth, UVRect uvFrame) : base(name, frame, depth, uvFrame)
	{
	}
}
