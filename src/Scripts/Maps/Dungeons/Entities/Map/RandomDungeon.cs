/*
 * Builds a random dungeon level from two integer grids and turns them into scene objects. A
 * subclass fills a tile grid and a door-flag grid in GenerateDungeon using the protected helpers
 * here (room and corridor rasterizing, wall padding, entry/exit placement, enemy and treasure
 * spawning). GenerateMap seeds Unity's random generator, runs the subclass, saves both grids as
 * strings on the TilemapLogic, and then calls GenerateGameObjects. LoadMap rebuilds the same scene
 * from saved strings without generating anything. levelStart and levelEnd are shared state:
 * PlaceEntryExit or LoadMap must set them before GenerateGameObjects, which compares every cell
 * against them.
 */
using UnityEngine;
using System.Globalization;

[RequireComponent(typeof(TilemapLogic))]
public abstract class RandomDungeon : MonoBehaviour {

	/// <summary>
	/// Source of monster prefabs; CreateEnemy asks it for a random monster each time it spawns one.
	/// </summary>
	public Bestiary bestiary;

	/// <summary>
	/// Inclusive bounds for the number of enemies CreateEnemies tries to place.
	/// </summary>
	public int minEnemies; 
	public int maxEnemies;

	/// <summary>
	/// Per-room cap, which also caps the level total at (rooms - 1) times this value.
	/// </summary>
	public int maxEnemiesPerRoom;

	/// <summary>
	/// Compared with Random.value, which lies in [0, 1]: 0 never spawns, and 1 or more always does.
	/// </summary>
	public float monsterProbability;
	public float treasureProbability;

	protected int startRoom;
	protected int endRoom;

	/// <summary>
	/// Grid cells of the entry and exit, with x as the first grid index and y as the second.
	/// GenerateGameObjects gives the matching cells stair tiles, spawn points and map events.
	/// </summary>
	protected Vector2 levelStart;
	protected Vector2 levelEnd;

	/// <summary>
	/// Weights for picking suffixed variants of straight wall prefabs, summed cumulatively. A quota
	/// of 0, or a missing entry, means that variant has no limit.
	/// </summary>
	public float[] wallVariationProbabilities;
	public int[] variationQuotas;
	public float doorProbability;
	public float pipeProbability;
	public GameObject door;
	public GameObject treasureChest;

	/// <summary>
	/// When true, the start cell gets "rl_inside_exit" instead of "rl_inside_floorup".
	/// </summary>
	public bool isTopLevel = false;

	public Tileonary tileonary;

	public LootList lootList;

	/// <summary>
	/// Written into spawn points as fromLevel and into the start/end map events as their param.
	/// </summary>
	public string previousLevel;
	public string nextLevel;

	public GameObject spawnPoint;
	public GameObject[] lights;

	/// <summary>
	/// Shared assets: every generated start or end tile refers to the same instance, and its param
	/// is overwritten on each build.
	/// </summary>
	public MapEvent randomLevelEnd;
	public MapEvent randomLevelStart;

	/// <summary>
	/// Counts monsters created since the last GenerateMap, for naming and for the spawn limit in
	/// CreateEnemy.
	/// </summary>
	int enemyCount = 0;

	/// <summary>
	/// 0 means take a seed from the clock. The chosen value stays in this field, so later
	/// GenerateMap calls reuse it and repeat the same level.
	/// </summary>
	public int randomSeed;

	/// <summary>
	/// The base class accepts every level.
	/// </summary>
	public virtual bool isLevelOk
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Edges are inclusive, so rectangles that only touch count as intersecting. For example, r1
	/// spanning x 0..4 and r2 spanning x 4..8 fail every early return and give true.
	/// </summary>
	public static bool RectIntersect(Rect r1, Rect r2)
	{
		if(r1.yMax < r2.yMin) 
			return false;
		if(r1.yMin > r2.yMax)
			return false;
		if(r1.xMax < r2.xMin) 
			return false;
		if(r1.xMin > r2.xMax)
			return false;
		
		return true;
	}
	
	public virtual void GenerateMap(TilemapLogic map)
	{
		enemyCount = 0;
		// The cast keeps only part of the tick count, so the seed can be any int, negative
		// included.
		if(randomSeed == 0)
		{
			randomSeed = (int)System.DateTime.Now.Ticks;
		}

		// Seeding before generation makes every later Random call, including the wall-variation
		// picks in GenerateGameObjects, repeat for the same seed.
		UnityEngine.Random.seed = randomSeed;
		int[,] tiles, doors;
		GenerateDungeon(map, out tiles, out doors);
		// Stored as strings so LoadMap can rebuild the level from map and door data alone.
		map.randomLevelString = Toolbox.MapToString(tiles);
		map.randomLevelDoors = Toolbox.MapToString(doors);
		GenerateGameObjects(tiles, doors, map);
	}

	/// <summary>
	/// Implementations must fill doors at least as large as tiles, since GenerateGameObjects reads
	/// doors[i, j] for every non-empty tile cell.
	/// </summary>
	public abstract void GenerateDungeon(TilemapLogic map, out int[,] tiles, out int[,] doors);

	/// <summary>
	/// Places one randomly chosen light prefab at the centre of each room, at height 1. Returns
	/// "index = x, z;" per room; a room at (2, 3) of size 4x6 with light 1 gives "1 = 4, 6;". The
	/// invariant culture keeps '.' as the decimal mark so LoadLights can parse it in any locale.
	/// </summary>
	public string CreateLights(Rect[] rooms)
	{
		if(lights == null || lights.Length == 0)
		{
			return string.Empty;
		}

		string lightsString = string.Empty;
		foreach(Rect room in rooms)
		{
			Vector3 pos = new Vector3(room.x + room.width / 2f, 1f, room.y + room.height / 2f);
			
			// The int overload of Range excludes its upper bound, so index is always a valid light
			// slot.
			int index = UnityEngine.Random.Range(0, lights.Length);
			lightsString += index + " = " + pos.x.ToString(CultureInfo.InvariantCulture) + ", " + pos.z.ToString(CultureInfo.InvariantCulture) + ";";
			GameObject.Instantiate(lights[index], pos, Quaternion.identity);
		}

		return lightsString;
	}

	/// <summary>
	/// Reverses CreateLights. It relies on the lights array having the same order as when the
	/// string was made, because only indices are stored.
	/// </summary>
	public void LoadLights(string lightsString)
	{
		string[] sep = lightsString.Split(';');
		foreach(string ls in sep)
		{
			// The text after the final ';' is empty and is skipped here.
			if(ls.Trim() == string.Empty)
				continue;

			string[] eq = ls.Trim().Split('=');
			int index = int.Parse(eq[0].Trim());
			string[] coords = eq[1].Trim().Split (',');
			float x = float.Parse(coords[0].Trim(), CultureInfo.InvariantCulture);
			// The second number is the z coordinate; it goes back into the z component below.
			float y = float.Parse(coords[1].Trim(), CultureInfo.InvariantCulture);
			Vector3 pos = new Vector3(x, 1f, y);
			
			GameObject.Instantiate(lights[index], pos, Quaternion.identity);
		}
	}

	/// <summary>
	/// Inclusive size bounds used by RandomRoom.
	/// </summary>
	public int minRoomWidth = 4;
	public int minRoomHeight = 4;
	
	public int maxRoomWidth = 8;
	public int maxRoomHeight = 8;

	/// <summary>
	/// Maps a name to the prefab at the same index in tileonary.tiles, or returns null when the
	/// name is absent.
	/// </summary>
	private GameObject GetTile(string[] names, string name)
	{
		for(int i = 0; i < names.Length; i++)
		{
			if(names[i] == name)
			{
				return tileonary.tiles[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Picks a target count, caps it by room capacity, then makes up to 100 random room picks, one
	/// spawn attempt each. Fewer enemies than the target may result.
	/// </summary>
	protected void CreateEnemies(Rect[] rooms, Rect firstRoom, Rect lastRom)
	{
		//Create N Enemies
		
		int needEnemies = UnityEngine.Random.Range(minEnemies, maxEnemies + 1);
		
		Debug.Log("Enemies: " + needEnemies);
		
		int hasEnemies = 0;

		// One room is left out of the capacity. For example, 5 rooms with 3 per room cap the total
		// at 12.
		if(needEnemies > (rooms.Length - 1) * maxEnemiesPerRoom)
		{
			needEnemies = (rooms.Length - 1) * maxEnemiesPerRoom;
			Debug.Log("Room count = " + rooms.Length + " capping enemies to " + needEnemies);
		}
		
		int[] enemiesInRoomCount = new int[rooms.Length];
		int tries = 0;
		do
		{
			tries++;
			int roomIndex = UnityEngine.Random.Range(0, rooms.Length);
			// Rects compare by value, so any room equal to firstRoom is skipped. CreateEnemyInRoom
			// runs only if the first two tests pass, and it makes its own probability roll; a
			// failed roll still uses up a try.
			if(rooms[roomIndex] != firstRoom && enemiesInRoomCount[roomIndex] < maxEnemiesPerRoom && CreateEnemyInRoom(rooms[roomIndex]))
			{
				enemiesInRoomCount[roomIndex]++;
				hasEnemies++;
			}
		} while(hasEnemies < needEnemies && tries < 100);
		
		Debug.Log ("C = " + tries);
	}

	/// <summary>
	/// Walks the chain start -&gt; connections[start] -&gt; ... looking for end, incrementing steps
	/// once per call. A self-link stops with false, and -1 marks a chain's end. Example:
	/// connections {-1, 0, 1}, start 2, end 0: the first call recurses to 1, whose link is 0, so
	/// the result is true with steps 2.
	/// </summary>
	protected bool AreConnected(int start, int end, int[] connections, ref int steps)
	{
		steps++;

		if(connections[start] == start)
		{
			return false;
		}

		if(connections[start] == end || connections[end] == start || start == end)
		{
			return true;
		}
		
		if(connections[start] == -1)
		{
			return false;
		}

		return AreConnected(connections[start], end, connections, ref steps);
	}

	protected Vector2 GetCenterOfRoom(Rect room)
	{
		// Uses float division, so odd sizes give half-cell centres; room (0, 0, 5, 4) gives (2.5,
		// 2).
		return new Vector2(room.x + room.width / 2f, room.y + room.height / 2f);
	}

	public string GetLevelStart()
	{
		// Truncated to whole cells, so (7, 3) becomes "7, 3".
		int x = (int)levelStart.x;
		int z = (int)levelStart.y;
		return x + ", " + z;
	}

	public string GetLevelEnd()
	{
		int x = (int)levelEnd.x;
		int z = (int)levelEnd.y;
		return x + ", " + z;
	}

	/// <summary>
	/// Restores start and end before building, because GenerateGameObjects compares every cell with
	/// them.
	/// </summary>
	public virtual void LoadMap(TilemapLogic map, string mapData, string doorData, string start, string end)
	{
		int[,] tiles = Toolbox.ParseMap(mapData);
		int[,] doors = Toolbox.ParseMap(doorData);
		levelStart = Toolbox.ParseCoords(start);
		levelEnd = Toolbox.ParseCoords(end);
		GenerateGameObjects(tiles, doors, map);
	}
	
	/// <summary>
	/// Rolls monsterProbability, then picks an integer cell strictly inside the room's x and y
	/// bounds. For xMin 2 and width 5 (xMax 7), x falls in 3..6, which keeps off the edge walls
	/// RoomsToTiles draws at xMin and xMax.
	/// </summary>
	protected bool CreateEnemyInRoom(Rect room)
	{
		if(room.width > 0 && UnityEngine.Random.value < monsterProbability)
		{
			bool validPosition = false;
			do
			{
				float x = UnityEngine.Random.Range((int)room.xMin + 1, (int)room.xMax);
				float z = UnityEngine.Random.Range((int)room.yMin + 1, (int)room.yMax);
				Vector3 pos = new Vector3(x, 0, z);
				CreateEnemy(pos);
				validPosition = true;
			} while(!validPosition);
			
			return true;
		}
		
		return false;
	}
	
	protected GameObject CreateEnemy(Vector3 pos)
	{
		// The check runs before the increment, so at most 31 monsters are created per map build.
		if(enemyCount > 30)
		{
			return null;
		}

		MapEntity monsterPrefab = bestiary.GetRandomMonster();
		
		if(monsterPrefab != null)
		{
			GameObject monster = (GameObject)Instantiate(monsterPrefab.gameObject, pos, Quaternion.identity);
			// The suffix uses the running count, giving names such as "Prefab#0" and "Prefab#1".
			monster.name = monsterPrefab.name + "#" + enemyCount;
			enemyCount++;
			
			EnemyAI ai = (EnemyAI)monster.GetComponent(typeof(EnemyAI));
			ai.startingMode = EnemyAI.AIMode.Chase;
			
			return monster;
		}
		
		return null;
	}

	/// <summary>
	/// Turns every empty (0) cell in the 3x3 block around each floor (1) cell into wall (2),
	/// enclosing floors with walls. The loops skip the outer row and column, so k and l stay in
	/// bounds, but floor on the grid edge is not padded.
	/// </summary>
	protected void PadMap(int[,] tiles)
	{
		for(int i = 1; i < tiles.GetLength(0) - 1; i++)
		{
			for(int j = 1; j < tiles.GetLength(1) - 1; j++)
			{
				if(tiles[i, j] == 1)
				{
					for(int k = i - 1; k <= i + 1; k++)
					{
						for(int l = j - 1; l <= j + 1; l++)
						{
							if(tiles[k, l] == 0)
							{
								tiles[k, l] = 2;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Treats cells outside the grid the same as empty cells, so neighbour checks need no separate
	/// bounds tests.
	/// </summary>
	public bool IsBorder(int x, int y, int[,] tiles)
	{
		int width = tiles.GetLength(0);
		int height = tiles.GetLength(1);
		
		if(x < 0 || y < 0 || x >= width || y >= height || tiles[x, y] == 0)
			return true;
		
		return false;
	}

	/// <summary>
	/// True if the cell itself or any of its eight neighbours is empty or outside the grid.
	/// </summary>
	public bool OnBorder(int x, int y, int[,] tiles)
	{
		for(int i = -1; i < 2; i++)
		{
			for(int j = -1; j < 2; j++)
			{
				if(IsBorder(x + i, y + j, tiles))
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Cells outside the grid never match.
	/// </summary>
	public bool IsSame(int x, int y, int tile, int[,] tiles)
	{
		int width = tiles.GetLength(0);
		int height = tiles.GetLength(1);
		
		if(x < 0 || y < 0 || x >= width || y >= height || tiles[x, y] != tile)
			return false;
		
		return true;
	}

	/// <summary>
	/// For each non-empty cell, chooses a prefab and a rotation from the values of its neighbours.
	/// It then applies door, chest and entry/exit overrides and wall variants, instantiates the
	/// tile under the map, and sets the Tile's position, visibility and event.
	/// </summary>
	private void GenerateGameObjects(int[,] tiles, int[,] doors, TilemapLogic map)
	{
		GameObject floor = tileonary.GetTile("rl_inside_floortile");
		GameObject tee = tileonary.GetTile("rl_inside_wallstraight");
		
		GameObject outsideWallTee = tileonary.GetTile ("rl_inside_outsidewallstraight");
		
		GameObject outsideWallCorner = 
			tileonary.GetTile("rl_inside_outsidewallcorner");
		GameObject outsideWallCornerB = 
			tileonary.GetTile("rl_inside_outsidewallcornerB");
		
		GameObject outsideWallTCross =
			tileonary.GetTile("rl_inside_outsidewalltcross");
		 
		int width = tiles.GetLength(0);
		int height = tiles.GetLength(1);

		int doorCounter = 0;
		// Counts how often each variant is used; it is allocated only when quotas exist.
		int[] variations = null;
		if(variationQuotas != null && variationQuotas.Length > 0)
		{
			variations = new int[variationQuotas.Length];
		}

		for(int i = 0; i < width; i++)
		{
			for(int j = 0; j < height; j++)
			{
				if(tiles[i, j] == 0)
					continue;
				
				GameObject cur = null;
				Quaternion rot = Quaternion.identity;
				
				Vector3 p = new Vector3(i, 0, j);
				
				int t = tiles[i, j];
				
				// Values 1, 4 and 5 get fixed prefabs in their own rotation; every other non-zero
				// value is treated as a wall.
				if(t == 1)
				{
					cur = floor;
					rot = cur.transform.rotation;
				}
				else if (t == 4)
				{
					cur = tileonary.GetTile("rl_inside_gaspipe");
					rot = cur.transform.rotation;
				}
				else if (t == 5)
				{
					cur = tileonary.GetTile("rl_inside_gassealed");
					rot = cur.transform.rotation;
				}
				else
				if(OnBorder(i, j, tiles))
				{
					// This is an outer wall touching empty space or the grid edge. Its shape is
					// decided first by the same-valued neighbours along i, then along j.
					if(IsSame(i + 1, j, t, tiles) && IsSame(i - 1, j, t, tiles))
					{
						// A four-way cross; the empty diagonal sets the rotation.
						if(IsSame(i, j + 1, t, tiles) && IsSame(i, j - 1, t, tiles))
						{
							cur = tileonary.GetTile("rl_inside_outsidewallxcross");
							if(IsBorder(i + 1, j - 1, tiles))
								rot = cur.transform.rotation;
							else if(IsBorder(i - 1, j - 1, tiles))
								rot = Quaternion.Euler(270, 90, 0);
							else if(IsBorder(i - 1, j + 1, tiles))
								rot = Quaternion.Euler(270, 180, 0);
							else
								rot = Quaternion.Euler(270, -90, 0);
						}
						else
						if(!IsSame(i, j + 1, t, tiles) && !IsSame(i, j - 1, t, tiles))
						{
							// A straight run along i, turned 180 degrees when the empty side is at
							// j + 1.
							cur = outsideWallTee;
							rot = cur.transform.rotation;
							if(IsBorder(i, j + 1, tiles))
							{
								rot = Quaternion.Euler(270, 180, 0);
							}
						}
						else
						if(OnBorder(i + 1, j, tiles) && OnBorder(i - 1, j, tiles))
						{
							// Both run neighbours also touch the outside, so this is a T. It
							// becomes a transition piece when a floor diagonal sits next to an
							// empty one.
							cur = outsideWallTCross;
							rot = cur.transform.rotation;
							
							if(!IsBorder(i - 1, j - 1, tiles) && tiles[i - 1, j - 1] == 1 
								&& IsBorder (i + 1, j - 1, tiles))
							{
								cur = tileonary.GetTile("rl_inside_outsidewalltransitionleft");
								rot = Quaternion.Euler(270, 0, 0);
							}
							else
							if(!IsBorder(i, j - 1, tiles) && tiles[i, j - 1] == 1 && IsBorder (i - 1, j + 1, tiles))
							{
								cur = tileonary.GetTile("rl_inside_outsidewalltransitionleft");
								rot = Quaternion.Euler(270, 180, 0);
							}
							else if(IsSame(i, j - 1, t, tiles))
							{
								rot = Quaternion.Euler(270, 180, 0);
							}
						}
						else
						{
							// Exactly one of j + 1 and j - 1 matches here, because both and
							// neither were handled above. Only one of these two blocks sets the
							// prefab, and the left or right transition depends on whether i - 1
							// touches the outside.
							if(tiles[i, j + 1] == t)
							{
								if(OnBorder(i - 1, j, tiles))
								{
									cur = tileonary.GetTile("rl_inside_outsidewalltransitionleft");
								}
								else
								{
									cur = tileonary.GetTile("rl_inside_outsidewalltransitionright");
								}
								rot = Quaternion.Euler (270, 180, 0);
							}
							
							if(tiles[i, j - 1] == t)
							{
								if(OnBorder(i - 1, j, tiles))
								{
									cur = tileonary.GetTile("rl_inside_outsidewalltransitionright");
								}
								else
								{
									cur = tileonary.GetTile("rl_inside_outsidewalltransitionleft");
								}
								rot = Quaternion.Euler(270, 0, 0);
							}
						}
					}
					else
					if(IsSame(i, j + 1, t, tiles) && IsSame(i, j - 1, t, tiles))
					{
						// Mirrors the run along i for a run along j, with every rotation turned 90
						// degrees.
						if(!IsSame(i + 1, j, t, tiles) && !IsSame(i - 1, j, t, tiles))
						{
							cur = outsideWallTee;
							rot = Quaternion.Euler(270, -90, 0);
							if(IsBorder(i - 1, j, tiles))
							{
								rot = Quaternion.Euler(270, 90, 0);
							}
						}
						else
						if(OnBorder(i, j + 1, tiles) && OnBorder(i, j - 1, tiles))
						{
							cur = outsideWallTCross;
							rot = cur.transform.rotation;
							
							if(!IsBorder(i - 1, j + 1, tiles) && tiles[i - 1, j + 1] == 1 && IsBorder(i - 1, j - 1, tiles))
							{
								cur = tileonary.GetTile("rl_inside_outsidewalltransitionleft");
								rot = Quaternion.Euler(270, 90, 0);
							}
							else
							if(!IsBorder(i - 1, j, tiles) && tiles[i - 1, j] == 1 && IsBorder(i + 1, j + 1, tiles))
							{
								cur = tileonary.GetTile("rl_inside_outsidewalltransitionleft");
								rot = Quaternion.Euler(270, -90, 0);
							}
							else
							if(!IsBorder(i + 1, j + 1, tiles) && IsBorder(i + 1, j - 1, tiles))
							{
								cur = tileonary.GetTile("rl_inside_outsidewalltransitionright");
								rot = Quaternion.Euler(270, 270, 0);
							}
							else
							if(!IsBorder(i + 1, j + 1, tiles) && IsBorder(i - 1, j + 1, tiles) && !OnBorder(i, j - 1, tiles))
							{
								cur = tileonary.GetTile("rl_inside_outsidewalltransitionright");
								rot = Quaternion.Euler(270, 90, 0);
							}
							else if(IsSame(i + 1, j, t, tiles))
							{
								rot = Quaternion.Euler(270, 90, 0);
							}
							else
							{
								rot = Quaternion.Euler(270, -90, 0);
							}
						}
						else
						{
							// Not both i neighbours match (outer test) and not neither (first
							// branch), so exactly one does, and only one of these blocks applies.
							if(tiles[i - 1, j] == t)
							{
								if(OnBorder(i, j - 1, tiles))
								{
									cur = tileonary.GetTile("rl_inside_outsidewalltransitionleft");
								}
								else
								{
									cur = tileonary.GetTile("rl_inside_outsidewalltransitionright");
								}
								rot = Quaternion.Euler (270, 90, 0);
							}
							
							if(tiles[i + 1, j] == t)
							{
								if(OnBorder(i, j - 1, tiles))
								{
									cur = tileonary.GetTile("rl_inside_outsidewalltransitionright");
								}
								else
								{
									cur = tileonary.GetTile("rl_inside_outsidewalltransitionleft");
								}
								rot = Quaternion.Euler(270, -90, 0);
							}
						}
					}
					else
					{
						// Neither axis has a matching pair, so this is a corner. An outer corner
						// is oriented by which two orthogonal neighbours are empty.
						cur = outsideWallCorner;
						rot = Quaternion.Euler(270, 0, 0);
						
						if(IsBorder(i + 1, j, tiles) && IsBorder(i, j + 1, tiles))
						{
							rot = Quaternion.Euler(270, -90, 0);
						}
						else
						if(IsBorder(i - 1, j, tiles) && IsBorder(i, j - 1, tiles))
						{
							rot = Quaternion.Euler(270, 90, 0);
						}
						else
						if(IsBorder(i - 1, j, tiles) && IsBorder(i, j + 1, tiles))
						{
							rot = Quaternion.Euler(270, 180, 0);
						}
						else
						if(IsBorder(i + 1, j, tiles) && IsBorder(i, j - 1, tiles))
						{
							rot = Quaternion.Euler(270, 0, 0);
						}
						else
						{
							// No two orthogonal sides are both empty, so this is an inner corner.
							// It is oriented by which pair of neighbours differs in value; if no
							// pair fits, the rotation stays (270, 0, 0).
							cur = outsideWallCornerB;
							if(tiles[i - 1, j] != t && tiles[i, j - 1] != t)
							{
								rot = Quaternion.Euler(270, -90, 0);
							}
							else
							if(!IsSame(i + 1, j, t, tiles) && !IsSame(i, j - 1, t, tiles))
							{
								rot = Quaternion.Euler(270, 180, 0);
							}
							else
							if(!IsSame(i + 1, j, t, tiles) && !IsSame(i, j + 1, t, tiles))
							{
								rot = Quaternion.Euler(270, 90, 0);
							}
							else
							if(!IsSame(i - 1, j, t, tiles) && !IsSame(i, j + 1, t, tiles))
							{
								rot = Quaternion.Euler(270, 0, 0);
							}
						}
					}
				}
				else
				if(tiles[i, j - 1] == t && tiles[i, j + 1] == t)
				{
					// The cell is not on the border, so all eight neighbours exist and are
					// non-empty, and ±1 indexing is safe; only the ±2 checks need IsSame. This is
					// an inner wall running along j, and a cross when both i sides are also wall.
					if(tiles[i - 1, j] == t && tiles[i + 1, j] == t)
					{
						cur = tileonary.GetTile("rl_inside_wallxcross");
						rot = cur.transform.rotation;
					}
					else
					if(tiles[i - 1, j] != t && tiles[i + 1, j] != t)
					{
						cur = tee;
						rot = Quaternion.Euler(270, 90, 0);
					}
					else
					if(tiles[i - 1, j] == t && tiles[i - 1, j - 1] == t && tiles[i - 1, j + 1] == t
						 && !IsSame(i - 2, j, t, tiles))
					{
						// When a three-cell wall column lies at i - 1 and i - 2 is not wall, the
						// cell is still drawn straight instead of as a T.
						cur = tee;
						rot = Quaternion.Euler(270, 90, 0);
					}
					else
					if(tiles[i + 1, j] == t && tiles[i + 1, j - 1] == t && tiles[i + 1, j + 1] == t
						 && !IsSame(i + 2, j, t, tiles))
					{
						cur = tee;
						rot = Quaternion.Euler(270, 90, 0);
					}
					else
					if(tiles[i - 1, j] == t)
					{
						// Only one i side joins, so a T faces that side.
						cur = tileonary.GetTile("rl_inside_walltcross");
						rot = Quaternion.Euler(270, -90, 0);
					}
					else
					if(tiles[i + 1, j] == t)
					{
						cur = tileonary.GetTile("rl_inside_walltcross");
						rot = Quaternion.Euler(270, 90, 0);
					}
				}
				else 
				if(tiles[i - 1, j] == t && tiles[i + 1, j] == t)
				{
					// An inner wall running along i, with the same straight-versus-T rules turned
					// 90 degrees.
					if(tiles[i, j + 1] != t && tiles[i, j - 1] != t)
					{
						cur = tee;
						rot = cur.transform.rotation;
					}
					else
					if(tiles[i, j + 1] == t && tiles[i - 1, j + 1] == t && tiles[i + 1, j + 1] == t
						 && !IsSame(i, j + 2, t, tiles))
					{
						cur = tee;
						rot = cur.transform.rotation;
					}
					else
					if(tiles[i, j - 1] == t && tiles[i - 1, j - 1] == t && tiles[i + 1, j - 1] == t
						 && !IsSame(i, j - 2, t, tiles))
					{
						cur = tee;
						rot = cur.transform.rotation;
					}
					else
					{
						cur = tileonary.GetTile("rl_inside_walltcross");
						
						if(tiles[i, j - 1] == t)
						{
							rot = Quaternion.Euler(270, 180, 0);
						}
						else
						{
							rot = cur.transform.rotation;
						}
					}
				}
				else
				{
					// The rotation comes from which two orthogonal neighbours are wall; the
					// remaining pair (i - 1 and j + 1) keeps the prefab's own rotation.
					cur = tileonary.GetTile("rl_inside_wallcorner");
					if(tiles[i + 1, j] == t && tiles[i, j + 1] == t)
					{
						rot = Quaternion.Euler(270, 90, 0);
					}
					else
					if(tiles[i, j - 1] == t && tiles[i + 1, j] == t)
					{
						rot = Quaternion.Euler(270, 180, 0);
					}
					else
					if(tiles[i, j - 1] == t && tiles[i - 1, j] == t)
					{
						rot = Quaternion.Euler(270, -90, 0);
					}
					else
					{
						rot = cur.transform.rotation;
					}
				}
				
				if(cur != null)
				{
					Vector2 pv2 = new Vector2(i, j);
					// Door flags count only away from the outside, and a door appears only when
					// walls (2) flank the cell on opposite sides. Otherwise the cell becomes plain
					// floor.
					if((doors[i, j] & TilemapLogic.DOOR) != 0 && !OnBorder(i, j, tiles))
					{
						if(IsSame(i, j - 1, 2, tiles) && IsSame(i, j + 1, 2, tiles)
							|| IsSame(i - 1, j, 2, tiles) && IsSame(i + 1, j, 2, tiles))
						{
							cur = tileonary.GetTile("rl_inside_door");
							
							// Only the yaw is kept, so the door object stands upright whatever
							// tilt the wall rotation has.
							float rotation = rot.eulerAngles.y;
							
							GameObject thisDoor = (GameObject)Instantiate(door, p, Quaternion.Euler(0, rotation, 0));
							thisDoor.name = "Door #" + (doorCounter++);
							thisDoor.transform.parent = map.transform;
							InteractiveEntity ie = (InteractiveEntity)thisDoor.GetComponent(typeof(InteractiveEntity));
							ie.position = new Vector2(i, j);
						}
						else
						{
							cur = floor;
						}
					}
					else
					if((doors[i, j] & TilemapLogic.CHEST) != 0)
					{
						PlaceChest(i, j, map);
					}
					else
					if(levelStart == pv2 || levelEnd == pv2)
					{
						// The start cell gets the top-level exit or an up stair, and the end cell
						// gets a down stair.
						string exitTile = levelStart == pv2 ? isTopLevel ? "rl_inside_exit" : "rl_inside_floorup" : "rl_inside_floordown";
						
						cur = tileonary.GetTile(exitTile);

						// Only the end cell also gets a door object; it has no running number in
						// its name.
						if(levelEnd == pv2)
						{
							float rotation = rot.eulerAngles.y;
							
							GameObject thisDoor = (GameObject)Instantiate(door, p, Quaternion.Euler(0, rotation, 0));
							thisDoor.transform.parent = map.transform;
							InteractiveEntity ie = (InteractiveEntity)thisDoor.GetComponent(typeof(InteractiveEntity));
							ie.position = new Vector2(i, j);
						}
					}
					else
					if(cur.name.EndsWith("straight"))
					{
						float rand = UnityEngine.Random.value;
						
						float sum = 0;
						for(int index = 0; index < wallVariationProbabilities.Length; index++)
						{
							sum += wallVariationProbabilities[index];
							
							if(rand < sum)
							{
								if(variationQuotas == null || index >= variationQuotas.Length || variationQuotas[index] == 0 || 
									variations[index] < variationQuotas[index])
								{
									if(variations != null && index < variations.Length)
									{
										variations[index]++;
									}
									char variationID = (char)('A' + index);
									cur = tileonary.GetTile(cur.name + variationID);
									break;
								}
							}
						}
					}
					
					GameObject tile = (GameObject)Instantiate(cur, p, rot);
					
					
					if(levelStart == pv2 || levelEnd == pv2)
					{
						// The offset is along the placed tile's own up vector, so it follows the
						// tile's rotation.
						Vector3 sPos = tile.transform.position - tile.transform.up;

						SpawnPoint sp = ((GameObject)Instantiate(spawnPoint, sPos, Quaternion.identity)).GetComponent<SpawnPoint>();
						if(levelStart == pv2)
						{
							// The entry spawn is the default one for arriving in this level.
							sp.defaultSpawn = true;

							sp.fromLevel = previousLevel;
						}
						else
						{
							sp.fromLevel = nextLevel;
						}
					}
					
					tile.transform.parent = map.transform;
					
					Tile tileScript = (Tile)tile.GetComponent(typeof(Tile));
					tileScript.SetPosition(i, j);

					// The exact comparison blocks sight and shots only for cells whose value is
					// plain DOOR. The next check reopens a DOOR cell that also carries
					// USED_ENTITY.
					if(doors[i, j] == TilemapLogic.DOOR && !OnBorder(i, j, tiles))
					{
						tileScript.seeThrough = false;
						tileScript.shootThrough = false;
					}

					if(((doors[i, j] & TilemapLogic.DOOR) != 0) && ((doors[i, j] & TilemapLogic.USED_ENTITY) != 0))
					{
						tileScript.seeThrough = true;
						tileScript.shootThrough = true;
					}

					// Both stair cells must stay walkable so the player can step onto them and
					// trigger the event.
					if(levelEnd == pv2)
					{
						randomLevelEnd.param = nextLevel;
						tileScript.mapEvent = randomLevelEnd;
						tileScript.walkable = true;
					}
					
					if(levelStart == pv2)
					{
						randomLevelStart.param = previousLevel;
						tileScript.mapEvent = randomLevelStart;
						tileScript.walkable = true;
					}
				}
			}
		}
	}

	protected void SetTile(Vector2 v, int[,] tiles, int tile)
	{
		// The coordinates are truncated to ints before indexing.
		tiles[(int)v.x, (int)v.y] = tile;
	}

	/// <summary>
	/// Writes floor (1) cells for each corridor, skipping zero-length ones. A straight corridor
	/// covers the half-open range from the smaller to the larger coordinate: (2, 5) to (6, 5) fills
	/// x 2..5. A bent corridor fills a horizontal leg at start.y and a vertical leg at end.x, both
	/// inclusive, meeting at (end.x, start.y).
	/// </summary>
	protected void CorridorsToTiles(Rect[] allRooms, Corridor[] corridors, int[,] doors, int[,] map)
	{
		foreach(Corridor corridor in corridors)
		{
			if(corridor.start == corridor.end)
			{
				continue;
			}
			
			if(corridor.straight)
			{
				if(corridor.start.y == corridor.end.y)
				{
					bool sx = corridor.start.x < corridor.end.x ? true : false;
					
					float step = 1f;
					
					float a = sx ? corridor.start.x : corridor.end.x;
					while(a < (sx ? corridor.end.x : corridor.start.x))
					{
						float b = corridor.start.y;
						
						Debug.Log(a + ", " + b);
						
						map[(int)a, (int)b] = 1;
						
						a += step;
					}
				}
				else
				{
					bool sy = corridor.start.y < corridor.end.y ? true : false;
					
					float step = 1f;
					
					float b = sy ? corridor.start.y : corridor.end.y;
					while(b < (sy ? corridor.end.y : corridor.start.y))
					{
						float a = corridor.start.x;

						Debug.Log(a + ", " + b);
						
						map[(int)a, (int)b] = 1;
						
						b += step;
					}
				} 
			}
			else
			{
				int minX = (int)(corridor.start.x < corridor.end.x ? corridor.start.x : corridor.end.x);
				int maxX = (int)(corridor.start.x > corridor.end.x ? corridor.start.x : corridor.end.x);
				
				int minY = (int)(corridor.start.y < corridor.end.y ? corridor.start.y : corridor.end.y);
				int maxY = (int)(corridor.start.y > corridor.end.y ? corridor.start.y : corridor.end.y);

				for(int i = minX; i <= maxX; i++)
				{
					map[i, (int)corridor.start.y] = 1;
				}
				
				for(int i = minY; i <= maxY; i++)
				{
					map[(int)corridor.end.x, i] = 1;
				}
			}
		}
	}

	/// <summary>
	/// Rasterizes each room, including its xMax and yMax edges, so a room at x 2 with width 4
	/// covers i 2..6. Cells already at 2 stay walls. Edge cells become openings only if they are
	/// already floor, so corridors must be written before this runs. Interior cells of rooms at
	/// least 4x4 may become pipes (4 or 5).
	/// </summary>
	protected void RoomsToTiles(Rect[] rooms, int[,] doors, int[,] map)
	{
		foreach(Rect room in rooms)
		{
			Debug.Log(room);
			
			if(room.width == 0 || room.height == 0)
				continue;
			
			for(int i = (int)room.xMin; i <= room.xMax; i++)
			{
				for(int j = (int)room.yMin; j <= room.yMax; j++)
				{
					if(i >= 0 && i < map.GetLength(0) && j >= 0 && j < map.GetLength(1))
					{
						int type = 0;
						if(map[i, j] == 2)
						{
							type = 2;
						}
						else if(i == room.xMin || i == room.xMax || j == room.yMin || j == room.yMax)
						{
							if(map[i, j] == 1)
							{
								bool doorMandatory = false;
								
								// The floor cell continues in only one direction, so it is a
								// passage crossing the edge and may become a door: wall value 2
								// plus the DOOR flag.
								if((!IsSame(i + 1, j, 1, map) && !IsSame(i - 1, j, 1, map)) || (!IsSame (i, j + 1, 1, map) && !IsSame(i, j - 1, 1, map)))
								{
									if(UnityEngine.Random.value <= doorProbability || doorMandatory)
									{
										type = 2;
										doors[i, j] = TilemapLogic.DOOR;
									}
									else
									{
										type = 1;
									}
								}
								else
								{
									type = 1;
								}
							}
							else
							{
								type = 2;
							}
						}
						else
						if(room.width >= 4 && room.height >= 4)
						{
							// This test leaves out a two-cell margin next to the edge, so pipes
							// never touch the room's walls.
							if(i > room.xMin + 1 && i < room.xMax - 1 && j > room.yMin + 1 && j < room.yMax - 1)
							{
								if(UnityEngine.Random.value < pipeProbability)
								{
									Debug.Log("Pipe");
									// Range(0, 2) returns 0 or 1, so the type is 4 or 5.
									type = 4 + UnityEngine.Random.Range(0, 2);
								}
								else
								{
									type = 1;
								}
							}
							else
							{
								type = 1;
							}
						}
						else
						{
							type = 1;
						}
						
						map[i, j] = type;
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts the up to eight neighbours equal to tileId, ignoring cells outside the grid; a grid
	/// corner has at most 3.
	/// </summary>
	protected int SurroundTilesCount(int x1, int y1, int tileId, int[,] tiles)
	{
		int count = 0;
		for(int i = x1 - 1; i <= x1 + 1; i++)
		{
			for(int j = y1 - 1; j <= y1 + 1; j++)
			{
				if(i == x1 && j == y1)
				{
					continue;
				}

				if(i >= 0 && j >= 0 && i < tiles.GetLength(0) && j < tiles.GetLength(1) && tiles[i, j] == tileId)
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Makes up to 300 random picks of a cell on one of the room's edges that has empty or outside
	/// space directly beyond it. On success it sets levelStart or levelEnd; if every pick fails,
	/// the previous value stays.
	/// </summary>
	protected void PlaceEntryExit(Rect room, int[,] tiles, int[,] doors, bool entry)
	{
		bool placed = false;

		int tries = 0;

		while(!placed && tries++ < 300)
		{			
			// Both walls are picked each time, but only one is used, depending on the orientation
			// chosen below.
			int wallX = (int)(UnityEngine.Random.Range(0, 2) == 1 ? room.xMin : room.xMax);
			int wallY = (int)(UnityEngine.Random.Range(0, 2) == 1 ? room.yMin : room.yMax);
			
			int exitX = 0;
			int exitY = 0;
			
			if(UnityEngine.Random.Range(0, 2) == 1)
			{
				//vertical wall
				exitX = wallX;
				// The exclusive upper bound gives yMin+1..yMax-2; for y 3..9 that is 4..7.
				exitY = UnityEngine.Random.Range((int)room.yMin + 1, (int)room.yMax - 1);
				if(IsBorder(exitX + 1, exitY, tiles) || IsBorder(exitX - 1, exitY, tiles))
				{
					placed = true;
				}
			}
			else
			{
				//horizontal wall
				
				exitX = UnityEngine.Random.Range((int)room.xMin + 1, (int)room.xMax - 1);
				exitY = wallY;
				if(IsBorder (exitX, exitY + 1, tiles) || IsBorder (exitX, exitY - 1, tiles))
				{
					placed = true;
				}
			}

			if(placed)
			{
				Vector2 v = new Vector2(exitX, exitY);
				if(entry)
				{
					levelStart = v;
				}
				else
				{
					levelEnd = v;
				}
			}
		}
	}

	protected Rect RandomRoom(int x, int y)
	{
		// The given point is the room's minimum corner, and both sizes are inclusive random picks.
		Rect r = new Rect(x, y, UnityEngine.Random.Range(minRoomWidth, maxRoomWidth + 1), UnityEngine.Random.Range(minRoomHeight, maxRoomHeight + 1));
		
		return r;
	}

	protected void CreateTreasureInRoom(Rect rect, TilemapLogic map)
	{
		// Like enemy placement, the chest goes on an integer cell strictly inside the room's
		// bounds.
		if(rect.width > 0 && UnityEngine.Random.value < treasureProbability)
		{
			bool validPosition = false;
			do
			{
				int x = UnityEngine.Random.Range((int)rect.xMin + 1, (int)rect.xMax);
				int z = UnityEngine.Random.Range((int)rect.yMin + 1, (int)rect.yMax);
				
				validPosition = true;
				
				if(validPosition)
				{
					PlaceChest(x, z, map);
				}
			} while(!validPosition);
		}
	}

	/// <summary>
	/// Parents the chest under the map, records its grid cell and assigns a random loot entry.
	/// </summary>
	protected void PlaceChest(int x, int y, TilemapLogic map)
	{		
		Vector3 pos = new Vector3(x, 0, y);
		GameObject chest = (GameObject)Instantiate(treasureChest, pos, Quaternion.identity);
		chest.transform.parent = map.transform;
		Treasure t = (Treasure)chest.GetComponent(typeof(Treasure));
		t.position = new Vector2(x, y);
		t.treasure = lootList.GetRandomLoot();
	}

	/// <summary>
	/// The constructor marks a corridor straight; a default-constructed struct has straight false.
	/// IsEqual depends on direction, so a reversed corridor is not equal.
	/// </summary>
	protected struct Corridor
	{
		public bool straight;
		public Vector2 start;
		public Vector2 end;
		
		public Corridor(Vector2 start, Vector2 end)
		{
			this.start = start;
			this.end = end;
			this.straight = true;
		}
		
		public bool IsEqual(Corridor other)
		{
			if(other.start == start && other.end == end)
				return true;
			
			return false;
		}
	}
}
