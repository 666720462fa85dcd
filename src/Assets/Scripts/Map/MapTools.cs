/// <summary>
/// Static tests on a tile grid indexed [x,y], each comparing one cell's orthogonal or diagonal
/// neighbours with a tile value.
/// </summary>
public class MapTools {
	/// <summary>
	/// Reads all four neighbours without bounds checks, so x and y must lie at least one cell
	/// inside the map.
	/// </summary>
	private static bool AnySurroundingIs(int x, int y, int tile, int[,] map) {
		if (map[x+1,y]==tile) return true;
		if (map[x-1,y]==tile) return true;
		if (map[x,y+1]==tile) return true;
		if (map[x,y-1]==tile) return true;
		return false;
	}

	/// <summary>
	/// Diagonals outside the map are skipped and count as matching; at (0,0) only (1,1) is tested.
	/// </summary>
	private static bool AllCornersAre(int x, int y, int tile, int[,] map) {
		if (x<map.GetLength(0)-1 && y<map.GetLength(1)-1 && map[x+1, y+1]!=tile) return false;
		if (x>0 && y>0 && map[x-1, y-1]!=tile) return false;
		if (y<map.GetLength(1)-1 && x>0 && map[x-1, y+1]!=tile) return false;
		if (y>0 && x<map.GetLength(0)-1 && map[x+1, y-1]!=tile) return false;
		return true;
	}

	private static bool AllSurroundingAre(int x, int y, int tile, int[,] map) {
		if (x<map.GetLength(0)-1 && map[x+1,y]!=tile) return false;
		if (x>0 && map[x-1,y]!=tile) return false;
		if (y<map.GetLength(1)-1 && map[x,y+1]!=tile) return false;
		if (y>0 && map[x,y-1]!=tile) return false;
		return true;
	}
}
