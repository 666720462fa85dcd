// Stand-in for EZ GUI's SpriteText, written from the game's calls.
using System.Text.RegularExpressions;
using UnityEngine;

public class SpriteText : SpriteRoot
{
	public enum Alignment_Type { Center }
	public enum Anchor_Pos { Upper_Center, Middle_Center, Lower_Center }
	public Alignment_Type alignment;
	public Anchor_Pos anchor;
	public float maxWidth;

	public string Text { get; set; } = "";

	// The text without its colour tags ("[#RRGGBB]" or a Color as text, "RGBA(r, g, b, a)").
	public string PlainText
	{
		get { return Regex.Replace(Text, @"\[#[0-9A-Fa-f]{6,8}\]|RGBA\([^)]*\)", ""); }
	}

	// A line is 20 units high.
	public float LineSpan
	{
		get { return 20f; }
	}

	public int GetDisplayLineCount()
	{
		// Ignores wrapping at maxWidth, which EZ GUI counts.
		return Text.Split('\n').Length;
	}

	public Vector3 UnclippedBottomRight
	{
		get { return new Vector3(screenPos.x + maxWidth, screenPos.y - GetDisplayLineCount() * LineSpan, screenPos.z); }
	}

	public void UpdateMesh()
	{
	}
}
