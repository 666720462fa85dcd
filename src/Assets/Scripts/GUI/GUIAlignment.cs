/*
 * Six anchor choices: the four corners and the two side middles.
 */
using UnityEngine;

public enum GUIAlignment
{
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight,
	CenterLeft,
	CenterRight
}
