// Stand-in for EZ GUI's SpriteText, written from the game's calls.
using System.Text.RegularExpressions;
using UnityEngine;

public class SpriteText : SpriteRoot
{
	public enum Alignment_Type { Left, Center, Right }
	public enum Anchor_Pos { Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center, Lower_Right }
	public Alignment_Type alignment;
	public Anchor_Pos anchor;
	public float maxWidth;
	public float characterSize = 20f;
	string content = "";

	public string Text
	{
		get { return content; }
		set { content = value; }
	}

	public string text
	{
		get { return content; }
		set { content = value; }
	}

	// The text without its colour tags ("[#RRGGBB]" or a Color as text, "RGBA(r, g, b, a)").
	public string PlainText
	{
		get { return Regex.Replace(content, @"\[#[0-9A-Fa-f]{6,8}\]|RGBA\([^)]*\)", ""); }
	}

	public float LineSpan
	{
		get { return characterSize; }
	}

	public int GetDisplayLineCount()
	{
		return content.Split('\n').Length;
	}

	public Vector3 UnclippedBottomRight
	{
		get { return new Vector3(screenPos.x + maxWidth, screenPos.y - GetDisplayLineCount() * LineSpan, screenPos.z); }
	}

	public void UpdateMesh()
	{
	}
}
