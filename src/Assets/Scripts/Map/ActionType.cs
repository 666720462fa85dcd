/*
 * Two choices: no action at all, or a move.
 */
using UnityEngine;

public enum ActionType
{
	None,
	Move
}
