// Stand-in for EZ GUI's SimpleSprite, written from the game's calls.
using UnityEngine;

public class SimpleSprite : SpriteRoot
{
	public float maxAlpha = 1f;

	public static SimpleSprite Create(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		return go.AddComponent<SimpleSprite>();
	}

	public Vector3 GetCenterPoint()
	{
		return screenPos;
	}

	public void SetDrawLayer(int layer)
	{
		gameObject.layer = layer;
	}

	/// <summary>
	/// Does nothing here, while EZ GUI moves the sprite's mesh by this offset.
	/// </summary>
	public void SetOffset(Vector3 o)
	{
	}

	public void SetUVs(Rect uvs)
	{
	}

	public void UpdateUVs()
	{
	}
}
