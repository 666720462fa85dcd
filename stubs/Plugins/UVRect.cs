// Stand-in for the sprite-UI kit's UVRect (a sprite's frame in the atlas, in UV units), written from the game's calls.
using UnityEngine;

public struct UVRect
{
	public Vector2 lowerLeftUV;
	public Vector2 uvDimensions;

	// Pixels from the atlas's top left.
	public UVRect(int x, int y, int width, int height, Vector2 textureSize)
	{
		lowerLeftUV = new Vector2(x / textureSize.x, 1f - (y + height) / textureSize.y);
		uvDimensions = new Vector2(width / textureSize.x, height / textureSize.y);
	}

	public UVRect(Rect pixels, Vector2 textureSize) : this((int)pixels.x, (int)pixels.y, (int)pixels.width, (int)pixels.height, textureSize)
	{
	}
}
