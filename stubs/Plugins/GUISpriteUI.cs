// Stand-in for the sprite-UI kit's GUISpriteUI (the manager of the screen sprites), written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

public class GUISpriteUI : MonoBehaviour
{
	public static GUISpriteUI instance;
	public Vector2 textureSize = new Vector2(1024, 1024);
	public List<GUISprite> sprites;

	void Awake()
	{
		instance = this;
		sprites = new List<GUISprite>();
	}

	public GUISprite addSprite(GUISprite sprite)
	{
		if (sprite != null)
			sprites.Add(sprite);
		return sprite;
	}

	public GUISprite addSprite(Rect frame, UVRect uvFrame, int depth)
	{
		return addSprite(new GUISprite(frame, depth, uvFrame));
	}

	public GUITouchableSprite addSpriteButton(Rect frame, int depth, UVRect uvFrame)
	{
		return (GUITouchableSprite)addSprite(new GUISpriteButton(frame, depth, uvFrame));
	}

	public void removeSprite(GUISprite sprite)
	{
		sprites.Remove(sprite);
	}

	public void showSprite(GUISprite sprite)
	{
		if (sprite != null)
			sprite.hidden = false;
	}

	public void hideSprite(GUISprite sprite)
	{
		if (sprite != null)
			sprite.hidden = true;
	}
}
