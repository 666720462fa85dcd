/*
 * Builds a dungeon on a grid of cells. A random walk from a random cell links neighbouring cells
 * into a main path, each cell on that path then grows depth-first branches into unlinked
 * neighbours, and a few extra random links join cells already in the dungeon. GenerateDungeon then
 * turns each linked cell into a room placed in a cellSize square and draws straight corridors
 * between the centres of linked cells. It hands the rooms to the inherited tile, light, enemy,
 * treasure and entry/exit helpers. The grid field is rebuilt on each call and read by the helper
 * methods.
 */
using UnityEngine;
using System.Collections;

public class GridDungeon : RandomDungeon
{
	struct GridCell
	{
		public bool connected;
		public ArrayList connectedCells;
		public int index;
		public int x;
		public int y;
	}
	
	public int width = 5;
	public int height = 5;
	public int cellSize = 6;
	/// <summary>
	/// Added to a random 0..width-1 count of extra link attempts in GenerateDungeon.
	/// </summary>
	public int connectivity;
	
	GridCell[,] grid;
	
	public float onlyCorridorProbability = 0.2f;
	
	public GridDungeon()
	{
	}

	/// <summary>
	/// Holds the previous call's main-path length so the next call can log it.
	/// </summary>
	static int lastLen = 0;
	
	/// <summary>
	/// Marks both cells as part of the dungeon and records each in the other's list; only the
	/// second cell's coordinates are set here, so the first must already have them.
	/// </summary>
	void Connect(int x1, int y1, int x2, int y2)
	{
		if(grid[x1, y1].connectedCells == null)
		{
			grid[x1, y1].connectedCells = new ArrayList();
		}
		
		grid[x2, y2].x = x2;
		grid[x2, y2].y = y2;
		
		grid[x2, y2].connected = true;
		grid[x1, y1].connected = true;
		grid[x1, y1].connectedCells.Add(grid[x2, y2]);
		grid[x2, y2].connectedCells = new ArrayList();
		grid[x2, y2].connectedCells.Add(grid[x1, y1]);
	}
	
	/// <summary>
	/// Returns a unit offset to a random unlinked orthogonal neighbour, or Vector2.zero when there
	/// is none.
	/// </summary>
	Vector2 RandomNeighbour(int x, int y)
	{
		ArrayList positions = new ArrayList();

		if(x > 0 && !grid[x-1, y].connected)
		{
			positions.Add(new Vector2(-1, 0));
		}
		
		if(x < width-1 && !grid[x+1, y].connected)
		{
			positions.Add(new Vector2(1, 0));
		}
		
		if(y > 0 && !grid[x, y-1].connected)
		{
			positions.Add(new Vector2(0, -1));
		}
		
		if(y < height-1 && !grid[x, y+1].connected)
		{
			positions.Add(new Vector2(0, 1));
		}
		
		if(positions.Count == 0)
		{
			Debug.LogWarning("No suitable neighbours available!");
			return Vector2.zero;
		}
		
		return (Vector2)positions[Random.Range(0, positions.Count)];
	}
	
	/// <summary>
	/// Adds one more link between this cell and a random neighbour that is already part of the
	/// dungeon; it does nothing if no such neighbour exists.
	/// </summary>
	void ConnectRandom(GridCell cell)
	{
		ArrayList positions = new ArrayList();
		
		int cx = cell.x; 
		int cy = cell.y;

		if(cx > 0 && grid[cx-1, cy].connected)
		{
			positions.Add(new Vector2(-1, 0));
		}
		
		if(cx < width-1 && grid[cx+1, cy].connected)
		{
			positions.Add(new Vector2(1, 0));
		}
		
		if(cy > 0 && grid[cx, cy-1].connected)
		{
			positions.Add(new Vector2(0, -1));
		}
		
		if(cy < height-1 && grid[cx, cy+1].connected)
		{
			positions.Add(new Vector2(0, 1));
		}
		
		if(positions.Count > 0)
		{
			Vector2 diff = (Vector2)positions[Random.Range(0, positions.Count)];
			int x1 = cx + (int)diff.x;
			int y1 = cy + (int)diff.y;
			
			cell.connectedCells.Add(grid[x1, y1]);
			
			if(grid[x1, y1].connectedCells == null)
			{
				Debug.LogWarning("Connected Cells = null @ " + x1 + ", " + y1);
				grid[x1, y1].connectedCells = new ArrayList();
			}
			
			grid[x1, y1].connectedCells.Add(cell);
		}
	}
	
	/// <summary>
	/// Recursively extends a depth-first branch from cell, numbering each new cell c, c+1, … until
	/// the branch reaches a cell with no unlinked neighbours.
	/// </summary>
	void Connect(GridCell cell, int c)
	{
		if(HasUnconnectedNeighbours(cell.x, cell.y))
		{
			Vector2 p = RandomNeighbour(cell.x, cell.y);
			
			int x = (int)(cell.x + p.x);
			int y = (int)(cell.y + p.y);
			
			Connect(cell.x, cell.y, x, y);
			grid[x, y].index = c;
			Connect(grid[x, y], c+1);
		}
	}
	
	public override void GenerateDungeon (TilemapLogic map, out int[,] tiles, out int[,] doors)
	{
		Debug.Log("Last Len = " + lastLen);
		grid = new GridCell[width, height];

		int x = Random.Range(0, width);
		int y = Random.Range(0, height);
		
		for(int i = 0; i < width; i++)
		{
			for(int j = 0; j < height; j++)
			{
				// Sets every cell's coordinates to -1; cells never linked keep them and trigger
				// the coordinate warning below.
				grid[i, j].x = grid[i, j].y = -1;
			}
		}
		
		grid[x, y].connected = true;
		grid[x, y].x = x;
		grid[x, y].y = y;
		
		int count = 0;
		
		ArrayList allCells = new ArrayList();
		allCells.Add(grid[x, y]);
		
		// The main path walk stops at a dead end or after 1000 steps, so count is its length and
		// the last cell has index count.
		while(HasUnconnectedNeighbours(x, y) && count < 1000)
		{
			count++;
			Vector2 p = RandomNeighbour(x, y);
			
			int dx = (int)p.x;
			int dy = (int)p.y;
			
			if(dx == 0 && dy == 0)
			{
				Debug.LogWarning("same square! C = " + count);
				break;
			}
			
			if(dx != 0 && dy != 0)
			{
				Debug.LogWarning("Diagonal transition! C = " + count);
			}
			
			Connect(x, y, x + dx, y + dy);
			
			x += dx;
			y += dy;
			
			grid[x, y].index = count;
			allCells.Add(grid[x, y]);
		}
		
		Debug.Log("C = " + count);
		
		foreach(GridCell cell in allCells)
		{
			// Branch numbering starts above count, so no branch cell takes the start index 0 or
			// the end index count.
			Connect(cell, count + 1);
		}

		// With width 5 and connectivity 2, Random.Range gives 0..4, so 2 to 6 attempts are made; a
		// picked cell that is not linked is skipped.
		int extraConnect = Random.Range(0, width) + connectivity;
		
		for(int i = 0; i < extraConnect; i++)
		{
			int rx = Random.Range(0, width);
			int ry = Random.Range(0, height);
			
			if(grid[rx, ry].connected)
				ConnectRandom(grid[rx, ry]);
		}
		
		lastLen = count;
		
		Rect[] rooms = new Rect[width*height];
		
		tiles = new int[width*cellSize, height*cellSize];
		doors = new int[width*cellSize, height*cellSize];
		int idx = 0;
		
		for(int i = 0; i < width; i++)
		{
			for(int j = 0; j < height; j++)
			{
				if(grid[i, j].x != i || grid[i, j].y != j)
				{
					Debug.LogWarning("Wrong coordinates in " + i + ", " + j);
				}
			}
		}
		
		Rect start = rooms[0];
		Rect end = rooms[0];
		
		foreach(GridCell gridCell in grid)
		{
			if(!gridCell.connected)
				continue;
			
			int roomWidth = Random.Range(minRoomWidth, maxRoomWidth);
			int roomHeight = Random.Range(minRoomHeight, maxRoomHeight);
			
			// Centres the room in its cell; with cellSize 6 and roomWidth 3, padding is (6-3)/2 =
			// 1.
			int padding = (cellSize - roomWidth)/2;
			int paddingY = (cellSize - roomHeight)/2;

			rooms[idx] = new Rect(gridCell.x * cellSize + padding, gridCell.y * cellSize + paddingY, roomWidth, roomHeight);
			
			if(gridCell.index == 0)
			{
				start = rooms[idx];
			}
			else if(gridCell.index == count)
			{
				end = rooms[idx];
			}
			else if(gridCell.connectedCells.Count > 1 && Random.value < this.onlyCorridorProbability)
			{
				rooms[idx].width = 0;
			}
			
			foreach(GridCell connected in gridCell.connectedCells)
			{
				int xstep = connected.x - gridCell.x == 0 ? 0 : (int)Mathf.Sign(connected.x - gridCell.x);
				int ystep = connected.y - gridCell.y == 0 ? 0 : (int)Mathf.Sign(connected.y - gridCell.y);
				
				// From the centers of the rooms
				int cx = gridCell.x * cellSize + cellSize/2;
				int cy = gridCell.y * cellSize + cellSize/2;
				
				int cx2 = connected.x * cellSize + cellSize/2;
				int cy2 = connected.y * cellSize + cellSize/2;

				// Marks tiles from this cell's centre up to, but not including, the neighbour's
				// centre. From cell (1,2) to (2,2) with cellSize 6, tiles x 9..14 on row 15 are
				// marked.
				while(cx != cx2 || cy != cy2)
				{
					tiles[cx, cy] = 1; // CORRIDOR
					
					cx += xstep;
					cy += ystep;
				}
			}
			
			idx++;
		}
		
		RoomsToTiles(rooms, doors, tiles);
		
		PadMap(tiles);
		
		map.SetLights(CreateLights(rooms));
		CreateEnemies(rooms, start, end);

		foreach(Rect room in rooms)
		{
			if(room != start)
			{
				CreateTreasureInRoom(room, map);
			}
		}
		
		PlaceEntryExit(start, tiles, doors, true);
		PlaceEntryExit(end, tiles, doors, false);
	}
	
	void PrintGrid()
	{
		for(int i = 0; i < width; i++)
		{
			string str = string.Empty;
			
			for(int j = 0; j < height; j++)
			{
				str += grid[i, j].connected ? grid[i, j].index.ToString() + " " : "U ";
			}
			
			Debug.Log(str);
		}
	}
	
	bool HasUnconnectedNeighbours(int x, int y)
	{
		if(x < width-1 && !grid[x+1, y].connected)
			return true;
		
		if(x > 0 && !grid[x-1, y].connected)
			return true;
		
		if(y < height-1 && !grid[x, y+1].connected)
			return true;
		
		if(y > 0 && !grid[x, y-1].connected)
			return true;
		
		return false;
	}
}
