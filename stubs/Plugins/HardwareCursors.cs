// Stand-in for the hardware-cursor plug-in (HardwareCursors, CursorType): it keeps the cursor files and the current cursor.
using System.Collections.Generic;

public enum CursorType
{
	NORMAL
}

public static class HardwareCursors
{
	public static Dictionary<int, string> cursors = new Dictionary<int, string>();
	public static int currentCursor = -1;

	public static void InitializeCursor(int id, string path)
	{
		cursors[id] = path;
	}

	public static void SetCurrentCursor(int id)
	{
		currentCursor = id;
	}
}
