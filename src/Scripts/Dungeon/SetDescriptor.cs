/*
 * Flags a dungeon set and holds its four exits, -1 meaning none.
 */
using UnityEngine;

public class SetDescriptor : MonoBehaviour {
	public bool start, end;
	public bool room;
	public int up = -1, down = -1, left = -1, right = -1;


	/// <summary>
	/// 0 right, 1 left, 2 up, 3 down; any other code returns false.
	/// </summary>
	public bool HasExit(int dir) {
		int exit = -1;
		if (dir == 0)
			exit = right;
		if (dir == 1)
			exit = left;
		if (dir == 2)
			exit = up;
		if (dir == 3)
			exit = down;
		return exit != -1;
	}
}
