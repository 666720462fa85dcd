/*
 * Builds a random dungeon by binary space partitioning. The map rectangle is split recursively
 * into 2^(BSPLevels+1) cells, each cell gets a room at its origin, and some rooms are blanked.
 * ConnectRooms then links the rooms with corridors and sets startRoom and endRoom. GenerateDungeon
 * uses those to place enemies, treasure, tiles, lights, entry and exit. The noRooms array is
 * shared state: GenerateDungeon fills it before ConnectRooms reads it.
 */
using UnityEngine;
using System.Collections;

public class BSPDungeon : RandomDungeon
{
	/// <summary>
	/// Split depth below the root; the default 2 gives three rounds of splitting and 8 room cells.
	/// </summary>
	public int BSPLevels = 2;
	public int minWidth = 20;
	public int maxWidth = 30;
	public int minHeight = 20;
	public int maxHeight = 30;
	/// <summary>
	/// Marks room slots left empty, indexed like allRooms.
	/// </summary>
	private bool[] noRooms;
	
	public override void GenerateDungeon (TilemapLogic map, out int[,] tiles, out int[,] doors)
	{
		// Int Random.Range excludes its upper bound, so the +1 lets maxWidth and maxHeight occur.
		int mapWidth = Random.Range(minWidth, maxWidth+1);
		int mapHeight = Random.Range(minHeight, maxHeight+1);
		
		DungeonNode root = new DungeonNode(new Rect(0, 0, mapWidth, mapHeight));
		// Two rooms per leaf: 2^BSPLevels leaves times 2, which is 8 with the default.
		int nrOfRooms = (int)Mathf.Pow(2, BSPLevels+1);
		Rect[] allRooms = new Rect[nrOfRooms];
		noRooms = new bool[nrOfRooms];
		ArrayList leaves = SplitNode(root, allRooms, 0, BSPLevels, 0);
		
		int i = 0;
		int empty = 0;
		// At most a third of the slots can be emptied; 8/3 gives 2 with integer division.
		int emptyLimit = nrOfRooms/3;
		
		// Leaves come back in left-to-right order, so leaf i owns slots i*2 and i*2+1, the same
		// indices SplitNode wrote.
		foreach(DungeonNode node in leaves)
		{
			for(int j = 0; j < node.children.Length; j++)
			{
				// One less than the cell size, which keeps a tile free at the far edge.
				int actualWidth = (int)node.children[j].rect.width-1;
				int actualHeight = (int)node.children[j].rect.height-1;
				
				// The int overload excludes actualWidth, and Mathf.Min below caps the size at the
				// cell limit.
				int roomWidth = Random.Range(minRoomWidth, actualWidth);
				int roomHeight = Random.Range(minRoomHeight, actualHeight);
	
				roomWidth = Mathf.Min(roomWidth, actualWidth);
				roomHeight = Mathf.Min(roomHeight, actualHeight);
				
				Debug.Log("width: " + roomWidth + "(" + (node.children[j].rect.width-1) + ")");
				Debug.Log("height: " + roomHeight + "(" + (node.children[j].rect.height-1) + ")");

				int roomX = (int)node.children[j].rect.x;
				int roomY = (int)node.children[j].rect.y;
	
				// The room keeps the cell's origin; only its size shrinks.
				node.children[j].rect = new Rect(roomX, roomY, roomWidth, roomHeight);
	
				allRooms[i*2 + j] = node.children[j].rect;
				
				// Each room has a 20% chance of being blanked until the limit is reached. A blank
				// room keeps its position but gets zero width.
				if(Random.value < 0.2f && empty < emptyLimit)
				{
					empty++;
					noRooms[i*2 + j] = true;
					allRooms[i*2 + j].width = 0;
				}
			}
			
			i++;
		}
		
		i = 0;
		ArrayList corridors2;
		
		// Also sets startRoom and endRoom, which are read just below.
		corridors2 = ConnectRooms(allRooms);
		
		Corridor[] corridors = new Corridor[corridors2.Count];
		
		foreach(Corridor c in corridors2)
		{
			corridors[i++] = c;
		}
		
		Rect start = allRooms[startRoom];
		Rect end = allRooms[endRoom];
		
		int count = 0;
		foreach(Rect room in allRooms)
		{
			// Rooms are compared by Rect value, so the start room gets no enemy or treasure; blank
			// rooms are skipped too.
			if(room != start && !noRooms[count])
			{
				CreateEnemyInRoom(room);
				CreateTreasureInRoom(room, map);
			}
			count++;
		}
		
		tiles = new int[mapWidth, mapHeight];
		doors = new int[mapWidth, mapHeight];

		CorridorsToTiles(allRooms, corridors, doors, tiles);
		RoomsToTiles(allRooms, doors, tiles);
		map.SetLights(CreateLights(allRooms));
		PadMap(tiles);
		
		PlaceEntryExit(start, tiles, doors, true);
		PlaceEntryExit(end, tiles, doors, false);
	}
	
	/// <summary>
	/// Splits parent in two and recurses until maxDepth. Each child passes (count+i)*2 down, so
	/// depth-2 nodes carry counts 0, 2, 4 and 6 and their child cells fill allRooms slots 0 to 7.
	/// Returns the nodes at maxDepth, whose children are the room cells.
	/// </summary>
	ArrayList SplitNode(DungeonNode parent, Rect[] allRooms, int currentDepth, int maxDepth, int count)
	{
		int CHILDREN = 2;
		
		parent.children = new DungeonNode[CHILDREN];
		
		for(int i = 0; i < CHILDREN; i++)
		{
			parent.children[i] = new DungeonNode();
		}
		
		// Horizontal = 0, Vertical = 1
		int splitDir = Random.Range(0, 2);
		
		// Splits across the longer side: a wider cell splits by width, a taller one by height.
		// Only a square cell keeps the random choice.
		if(parent.rect.width > parent.rect.height)
		{
			splitDir = 1;
		}
		else if(parent.rect.width < parent.rect.height)
		{
			splitDir = 0;
		}
		
		if(splitDir == 0)
		{
			// Leaves a one-tile gap between the halves; a height of 25 gives rows 0-11 and 13-24,
			// each 12 tall.
			int height = (int)parent.rect.height/2;
			parent.children[0].rect = new Rect(parent.rect.xMin, parent.rect.yMin, parent.rect.width, height);
			parent.children[1].rect = new Rect(parent.rect.xMin, parent.rect.yMin+height+1, parent.rect.width, parent.rect.height-height-1);
		}
		else
		{
			int width = (int)parent.rect.width/2;	
			parent.children[0].rect = new Rect(parent.rect.xMin, parent.rect.yMin, width, parent.rect.height);
			parent.children[1].rect = new Rect(parent.rect.xMin+width+1, parent.rect.yMin, parent.rect.width-width-1, parent.rect.height);
		}
		
		parent.splitDir = splitDir;
		
		ArrayList leaves = new ArrayList();
		
		for(int i = 0; i < CHILDREN; i++)
		{
			parent.children[i].parent = parent;
			// Children inherit the split direction; any child split further overwrites it in its
			// own call.
			parent.children[i].splitDir = splitDir;
			
			if(currentDepth < maxDepth)
			{
				leaves.AddRange(SplitNode(parent.children[i], allRooms, currentDepth+1, maxDepth, (count+i)*CHILDREN));
			}
			else
			{
				allRooms[count+i] = parent.children[i].rect;
			}
		}
		
		// Only the deepest split nodes are reported as leaves.
		if(currentDepth == maxDepth)
		{
			leaves.Add(parent);
		}

		return leaves;
	}

	/// <summary>
	/// Gives each non-empty room at most one corridor to a nearby room and records it in edges.
	/// Then it picks a random non-empty startRoom, and as endRoom the room that AreConnected
	/// reports with the largest depth from it.
	/// </summary>
	ArrayList ConnectRooms(Rect[] rooms)
	{
		ArrayList corridors = new ArrayList();
		
		// connected[j] marks rooms that already made their own corridor, so they are no longer
		// picked as targets.
		bool[] connected = new bool[rooms.Length];
		
		int[] edges = new int[rooms.Length];
		
		for(int i = 0; i < rooms.Length; i++)
		{
			edges[i] = -1;
		}
		
		for(int i = 0; i < rooms.Length; i++)
		{
			if(noRooms[i])
				continue;
			
			Vector2 start = GetCenterOfRoom(rooms[i]);
			
			int closest = -1;
			float dist = 1000;
			
			for(int j = 0; j < rooms.Length; j++)
			{
				// Random.Range(0, 5) adds 0 to 4 of slack, so a slightly farther room can replace
				// the closest so far; the pick is near, not always nearest.
				if(noRooms[j] || j == i || connected[j] || Vector2.Distance(start, GetCenterOfRoom(rooms[j])) >= dist + Random.Range(0, 5))
					continue;
				
				closest = j;

				dist = Vector2.Distance(start, GetCenterOfRoom(rooms[j]));
			}
			
			if(closest != -1)
			{
				Corridor corridor = new Corridor();
				corridor.start = start;
				corridor.end = GetCenterOfRoom(rooms[closest]);
				corridors.Add(corridor);
				
				connected[i] = true;
				// edges[i] holds room i's one neighbour, or -1 when none was found.
				edges[i] = closest;
			}
		}
		
		// Draws until a non-empty slot comes up; at least one room must not be blank.
		do
		{
			startRoom = Random.Range(0, rooms.Length);
		}
		while(noRooms[startRoom]);
		
		int end = -1;
		int maxDepth = 0;
		
		for(int i = 0; i < rooms.Length; i++)
		{
			int depth = 0;
			
			bool found = AreConnected(startRoom, i, edges, ref depth);
			
			// Strictly greater, so among equal depths the lowest index wins.
			if(found && depth > maxDepth)
			{
				maxDepth = depth;
				end = i;
			}
		}
		
		Debug.Log("end room: " + end);
		endRoom = end;
		
		Debug.Log("Created " + corridors.Count + " corridors");

		return corridors;
	}

	// For node connection
	protected class DungeonNode
	{
		public DungeonNode parent;
		public int splitDir; // 0 = horizontal, 1 = vertical
		public Rect rect;
		public DungeonNode[] children;
		public bool connected;
		
		/// <summary>
		/// Leaves rect, children and splitDir at their defaults; SplitNode assigns rect afterwards.
		/// </summary>
		public DungeonNode()
		{
		}
		
		public DungeonNode(Rect r)
		{
			rect = r;
			children = null;
			splitDir = 0;
			connected = false;
		}
	}
}
