/*
 * Builds a dungeon layout by random-walking over a coarse grid, where each visited cell yields a
 * room rectangle. It then shifts the rooms so the smallest corner sits at the origin and sizes the
 * tile and door arrays to the resulting bounds. Rooms are linked by straight corridors in the
 * order they were placed, and the first and last placed rooms get the entry and exit. Enemies,
 * treasure, lights, padding and the final tile fill come from helper calls.
 */
using UnityEngine;

public class PathDungeon: RandomDungeon {
	public int additionalRooms = 0;
	public int minRooms = 4, maxRooms = 8;
	
	public int minMargin = 4, maxMargin = 8;
	public float compoundRoomProbability = 0.5f;

	public float turnProbability = 0.6f;
	public int deadends = 3;
	public int gridSize = 10;

	public Vector2[] dirs = {new Vector2(0, -1), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(1, 0)};

	public override void GenerateDungeon(TilemapLogic map, out int[,] tiles, out int[,] doors) {
		int roomCount = Random.Range(minRooms, maxRooms+1);
		
		// Slots beyond roomCount stay as default zero-size rectangles, which ConnectRooms skips.
		Rect[] rooms = new Rect[roomCount + additionalRooms];

		bool[,] roomGrid = new bool[10, 10];

		int count = 0;
		// The walk starts in the middle of the 10×10 occupancy grid, and count ends as the number
		// of rooms actually placed.
		Burrow(roomGrid, 5, 5, 0, ref count, roomCount, rooms);

		int maxX = 0, maxY = 0, minX = 1000, minY = 1000;
		for (int i=0; i<roomCount; i++) {
			// The bounds take one extra tile on the max side, so a room at x=50 with width 6 has
			// xMax 56 and gives maxX 57.
			if (rooms[i].xMax+1 > maxX) maxX = (int)rooms[i].xMax+1;
			if (rooms[i].yMax+1 > maxY) maxY = (int)rooms[i].yMax+1;
			if (rooms[i].xMin   < minX) minX = (int)(rooms[i].xMin);
			if (rooms[i].yMin   < minY) minY = (int)(rooms[i].yMin);
		}

		for (int i=0; i<roomCount; i++) {
			rooms[i].x -= minX;
			rooms[i].y -= minY;
		}

		maxX -= minX;
		maxY -= minY;
		
		// After the shift, both arrays run from 0 to the far edges found above.
		tiles = new int[maxX, maxY];
		doors = new int[maxX, maxY];

		Rect firstRoom = rooms[0];
		// count, not roomCount, picks the last placed room as the exit room.
		Rect lastRoom = rooms[count-1];

		CreateEnemies(rooms, firstRoom, lastRoom);

		foreach(Rect room in rooms) {
			if (room != firstRoom) {
				CreateTreasureInRoom(room, map);
			}
		}

		ConnectRooms(rooms, tiles, doors);
		RoomsToTiles(rooms, doors, tiles);

		map.SetLights(CreateLights(rooms));
		PadMap(tiles);
		PlaceEntryExit(firstRoom, tiles, doors, true);
		PlaceEntryExit(lastRoom, tiles, doors, false);
	}

	/// <summary>
	/// Depth-first random walk: it marks the cell, may turn one step either way, and stores a room
	/// whose corner is the cell scaled by gridSize, so cell (5,5) with gridSize 10 gives (50,50).
	/// It then recurses forward, moving to the next entry in dirs after each failed step. Once
	/// count reaches maxCount every call fails at once, so the chain unwinds returning false.
	/// </summary>
	private bool Burrow(bool[,] grid, int x, int y, int dir, ref int count, int maxCount, Rect[] rooms) {
		if (x >= grid.GetLength(0) || x<0 || y<0 || y>=grid.GetLength(1) || count >= maxCount || grid[x,y])
			return false;
		grid[x,y] = true;

		if (Random.value < turnProbability) {
			int inc = Random.value > 0.5f? 1:-1;
			dir += inc;
			// Wrapping keeps dir a valid index into the four entries of dirs.
			if (dir < 0) dir = 3;
			if (dir > 3) dir = 0;
		}

		int width = Random.Range(minRoomWidth, maxRoomWidth+1);
		int height = Random.Range(minRoomHeight, maxRoomHeight+1);

		rooms[count] = new Rect(x*gridSize, y*gridSize, width, height);

		count ++;

		int dx = (int)(dirs[dir].x);
		int dy = (int)(dirs[dir].y);
		int f = 0;
		while(!Burrow(grid, x+dx, y+dy, dir, ref count, maxCount, rooms)) {
			dir++;
			if (dir == 4) dir = 0;
			// Gives up after twelve failed steps from this cell.
			if (f++ > 10) return false;
		}

		return true;
	}

	/// <summary>
	/// Joins each room to the next array entry with an L-shaped run of floor tiles between their
	/// centres, horizontal leg first. For centres (2,3) and (5,1) it sets
	/// (2,3),(3,3),(4,3),(5,3),(5,2), and the end cell itself is left to the room. The 100-step cap
	/// bounds each corridor.
	/// </summary>
	private void ConnectRooms(Rect[] rooms, int[,] tiles, int[,] doors) {
		for (int i=0; i<rooms.Length-1; i++) {
			if (rooms[i].width == 0 || rooms[i].height == 0 || rooms[i+1].width == 0 || rooms[i+1].height == 0) continue;

			int x0 = (int)(rooms[i].x + rooms[i].width / 2f), y0 = (int)(rooms[i].y + rooms[i].height / 2f);
			int x1 = (int)(rooms[i+1].x + rooms[i+1].width / 2f), y1 = (int)(rooms[i+1].y + rooms[i+1].height / 2f);

			int dx = x0>x1? -1:1;
			int dy = y0>y1? -1:1;

			Vector2 pos = new Vector2(x0, y0);
			Vector2 end = new Vector2(x1, y1);

			int f = 0;
			while(pos != end && f++ < 100)
			{
				tiles[(int)pos.x, (int)pos.y] = 1;

				if (pos.x != end.x) {
	                pos.x += dx;
				} else if (pos.y != end.y) {
	                pos.y += dy;
				}
			}
		}
	}
}
