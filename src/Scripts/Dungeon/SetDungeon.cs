/*
 * Builds a level from prefab "sets" placed on an integer grid instead of single tiles. GenerateMap
 * seeds the random generator and retries GenerateMapLayout up to 100 times. Each attempt lays a
 * random main path of pathLength sets whose edges match their neighbours, then uses FillEnds to
 * attach sets to every open exit: extraIterations free passes, then one closing pass.
 * InstantiateSets spawns the chosen prefabs, and CreateSet fills the shared fields with bounds,
 * light records, enemy positions and exit state. LoadMap rebuilds the same sets from the saved
 * string of origin and prefab indices.
 */
using UnityEngine;
using System.Collections;

public class SetDungeon : RandomDungeon {
	public DungeonSet mySet;
	/// <summary>
	/// World units per grid cell; a set at cell (x, y) is placed at (x * gridSize, 0, y *
	/// gridSize).
	/// </summary>
	public int gridSize = 6;
	public int width = 5;
	public int height = 5;
	/// <summary>
	/// Number of sets on the main path, including the start set and the end set.
	/// </summary>
	public int pathLength = 5;
	public int extraIterations = 1;


	/// <summary>
	/// Tells GetRandomSet which filter to use: 0 while laying the main path, 1 during the free
	/// FillEnds passes, 2 during the closing pass.
	/// </summary>
	private int phase;
	/// <summary>
	/// Accumulates "lightIndex = x, z;" for each placed light, and is handed to map.SetLights once
	/// generation finishes.
	/// </summary>
	private string myLights;
	private int xMin, yMin;
	private int xMax, yMax;
	public bool finalLevel;
	private bool hasExit;
	private bool requestRedo;

	public override bool isLevelOk {
		get {
			// True only when CreateSet placed an end set containing an Exit action and requestRedo
			// has not been set.
			return hasExit && !requestRedo;
		}
	}

	/// <summary>
	/// Holds the light objects instantiated by CreateSet; otherObjects and enemyLocations are
	/// recreated at the start of each layout attempt.
	/// </summary>
	private ArrayList otherObjects;
	private ArrayList enemyLocations;

	/// <summary>
	/// Spawns each chosen set at its grid position; used and descs are parallel lists, so entry i
	/// of each describes the same set.
	/// </summary>
	private void InstantiateSets(TilemapLogic map, ArrayList used, ArrayList descs, ArrayList ids) {
		for (int i = 0; i < used.Count; i++) {
			Vector2 pos = (Vector2)used[i];
			int x = (int)pos.x;
			int y = (int)pos.y;
			SetDescriptor desc = (SetDescriptor)descs[i];
			CreateSet(map, x, y, desc);
		}   	
	}

	/// <summary>
	/// Fills the three parallel lists with a complete layout, or returns false if this attempt
	/// reached a dead end. It first resets all per-attempt state, so a retry starts clean.
	/// </summary>
	private bool GenerateMapLayout(ArrayList used, ArrayList descs, ArrayList ids) {
		int x = 0, y = 0;
		int prevx = 0, prevy = 0;
		int i = 0;

		otherObjects = new ArrayList();
		enemyLocations = new ArrayList();
		xMin = yMin = xMax = yMax = 0;
		
		used.Clear();
		descs.Clear();
		ids.Clear();
		
		phase = 0;
		hasExit = false;
		requestRedo = false;

		int secCount = 0;
		// Main path: set 0 is a start set, set pathLength-1 is an end set, and each set in between
		// steps one cell in a random free exit direction. The secCount guard stops the attempt
		// after 101 iterations, whether they advanced or backtracked.
		while (i < pathLength) {
			if (secCount++ > 100)
				return false;
			int id;
			GameObject set = GetRandomSet(i == 0, i == pathLength - 1, i == pathLength - 2, x, y, used, descs, out id);
			if (set != null) {
				SetDescriptor desc = (SetDescriptor)set.GetComponent(typeof(SetDescriptor));
				used.Add(new Vector2(x, y));
				descs.Add(desc);
				ids.Add(id);
				if (i < pathLength - 1) {
					int dx, dy;
					int dir = GetRandomDir(desc, x, y, used);
					// The placed set has no exit into a free cell, so step back to the previous
					// coordinates and index and drop one entry from each list. Only one previous
					// position is remembered.
					if (dir == -1) {
						Debug.LogError("No possible directions! Length = " + i);
						i--;
						if (i < 0)
						    return false;
						x = prevx;
						y = prevy;
						used.RemoveAt(i);
						descs.RemoveAt(i);
						ids.RemoveAt(i);
					}
					else {
						ParseDir(dir, out dx, out dy);
						prevx = x;
						prevy = y;
						x += dx;
						y += dy;
						i++;
					}
				}
				else
					i++;
			}
			else if (i > 0) {
				x = prevx;
				y = prevy;
				i--;
				used.RemoveAt(i);
				descs.RemoveAt(i);
				ids.RemoveAt(i);

			}
			else
				return false;
		}

		phase = 1;
		// Each free pass extends only the sets that existed when the pass began, so every extra
		// iteration grows the layout by one more ring.
		for(int iter = 0; iter < extraIterations; iter++) {
			if (!FillEnds(used, descs, ids))
				return false;
		}
	
		phase = 2;
		// In phase 2, GetRandomSet accepts only sets whose exit count equals the exits pointing at
		// the cell, which closes off every remaining open end.
		if (!FillEnds(used, descs, ids))
			return false;
		return true;
	}

	/// <summary>
	/// Picks a random prefab from mySet that can sit at (x, y) and returns its index through id, or
	/// returns null with id -1. It gathers the up to four orthogonal neighbours, then filters
	/// candidates on the start/end flags, matching edges and the room rules.
	/// </summary>
	private GameObject GetRandomSet(bool start, bool end, bool nextIsEnd, int x, int y, ArrayList used, ArrayList descs, out int id) {
		ArrayList valid = new ArrayList();
		SetDescriptor[] neighbours = new SetDescriptor[4];
		ArrayList ids = new ArrayList();

		for (int i = 0; i < used.Count; i++) {
			Vector2 pos = (Vector2)used[i];
			if (pos.x == x && pos.y == y)
				continue;
			// Only cells sharing an edge count; the two checks together exclude diagonal cells.
			if (Mathf.Abs(x - pos.x) <= 1 && Mathf.Abs(y - pos.y) <= 1) {
				if (x - pos.x == 0 || y - pos.y == 0) {
					neighbours[GetDir(x, y, (int)pos.x, (int)pos.y)] = (SetDescriptor)descs[i];
				}
			}
				
		}

		int prefabIndex = 0;
		foreach (GameObject go in mySet.setPrefabs) {
			SetDescriptor desc = (SetDescriptor)go.GetComponent(typeof(SetDescriptor));
			if (desc.start == start && desc.end == end) {
				bool isValid = true;
				// The set just before the end may not be a room, and two rooms may never touch
				// unless the candidate is an end set.
				if (nextIsEnd && desc.room)
					isValid = false;
				for (int j = 0; j < 4; j++) {
					if (neighbours[j] != null && !Fits(neighbours[j], desc, j))
						isValid = false;
					else if (!end && neighbours[j] != null && neighbours[j].room && desc.room) {
						isValid = false;
					}
 				}
				if (isValid) {
					if (phase == 0 && !end && !start) {
						// On the main path, middle sets need at least two exits and a free
						// direction to continue in; otherwise the path would stop early.
						if (GetExitCount(desc) > 1 && GetRandomDir(desc, x, y, used) != -1) {
							ids.Add(prefabIndex);
							valid.Add(go);
						}
					}
					else if (phase == 2) {
						// Counts the neighbours with an exit facing this cell. For example, if a
						// neighbour on the left has an exit pointing here and no other neighbour
						// does, the candidate must have exactly one exit.
						int connectorsNeeded = 0;
						for (int k = 0; k < 4; k++) {
							if (neighbours[k] != null) {
								if (neighbours[k].HasExit(GetOppositeDir(k)))
									connectorsNeeded++;
							}
						}
						if (GetExitCount(desc) == connectorsNeeded) {
							ids.Add(prefabIndex);
							valid.Add(go);
						}
					}
					else {
						ids.Add(prefabIndex);
						valid.Add(go);
					}
				}
			}
			prefabIndex++;
		}
		if (valid.Count == 0) {
				id = -1;
			Debug.LogWarning("No applicable tiles!");
			return null;
		}

		int which = Random.Range(0, valid.Count);
		id = (int)ids[which];

		return (GameObject)valid[which];
	}

	/// <summary>
	/// Returns the side of (x1, y1) on which (x2, y2) lies: 0 if x2 is larger, 1 if smaller, 3 if
	/// y2 is larger, 2 if y2 is smaller. It returns -1 when the cells are equal or not in line.
	/// </summary>
	private int GetDir(int x1, int y1, int x2, int y2) {
		if (x1 == x2) {
			if (y1 < y2) {
				return 3;
			}
			if (y1 > y2) {
				return 2;
			}
		}
		if (y1 == y2) {
			if (x1 < x2) {
				return 0;
			}
			if (x1 > x2) {
				return 1;
			}
		}
		return -1;
	}

	/// <summary>
	/// Turns a direction into a one-cell step: 0 gives +x, 1 gives -x, 2 gives +y, 3 gives -y. Any
	/// other value gives no step.
	/// </summary>
	private void ParseDir(int dir, out int x, out int y) {
		x = y = 0;
		if (dir == 0)
			x = 1;
		if (dir == 1)
			x = -1;
		if (dir == 2)
			y = 1;
		if (dir == 3)
			y = -1;
	}

	/// <summary>
	/// Swaps 0 and 1 only; 2, 3 and any other value come back unchanged. GetRandomSet uses it to
	/// pick which exit of a neighbour to test.
	/// </summary>
	private int GetOppositeDir(int dir) {
		if (dir == 0)
			return 1;
		if (dir == 1)
			return 0;
		return dir;
	}

	/// <summary>
	/// Returns a random direction in ParseDir numbering for which the set has an exit (value not
	/// -1) and the cell it leads to is unused, or -1 if none exists.
	/// </summary>
	private int GetRandomDir(SetDescriptor set, int x, int y, ArrayList used) {
		ArrayList possible = new ArrayList();
		if (set.up != -1)
			possible.Add(2);
		if (set.down != -1)
			possible.Add(3);
		if (set.left != -1)
			possible.Add(1);
		if (set.right != -1)
			possible.Add(0);

		ArrayList valid = new ArrayList();
		foreach (int dir in possible) {
			int dx, dy;
			ParseDir(dir, out dx, out dy);

			if (!used.Contains(new Vector2(x + dx, y +  dy)))
				valid.Add(dir);
		}
		if (valid.Count == 0)
			return -1;
		possible = valid;
		return (int)possible[Random.Range(0, possible.Count)];
	}

	/// <summary>
	/// Counts the sides whose value is not -1, so the result is between 0 and 4.
	/// </summary>
	private int GetExitCount(SetDescriptor set) {
		int count = 0;
		if (set.up != -1)
			count++;
		if (set.down != -1)
			count++;
		if (set.left != -1)
			count++;
		if (set.right != -1)
			count++;
		return count;
	}

	/// <summary>
	/// The facing sides of the two sets must have equal values, so a closed side (-1) must face a
	/// closed side. For example, with dir 0, a neighbour whose left is 2 needs a candidate whose
	/// right is 2.
	/// </summary>
	private bool Fits(SetDescriptor prev, SetDescriptor next, int dir) {
		if (dir == -1 || prev == null) {
			Debug.LogWarning("Start or error!");
			return true;
		}
		
		bool valid = false;
		if (dir == 1 && prev.right == next.left)
			valid = true;
		if (dir == 0 && prev.left == next.right)
			valid = true;
		if (dir == 2 && prev.up == next.down)
			valid = true;
		if (dir == 3 && prev.down == next.up)
			valid = true;
		return valid;
	}

	/// <summary>
	/// Chooses a fitting prefab for the cell and instantiates it in one step. It returns null when
	/// no prefab fits.
	/// </summary>
	private SetDescriptor CreateSet(TilemapLogic map, int x, int y, bool start, bool end, bool nextIsEnd, ArrayList used, ArrayList descs, out int id) {
		GameObject set = GetRandomSet(start, end, nextIsEnd, x, y, used, descs, out id);
		if (set != null) {
			SetDescriptor desc = (SetDescriptor)set.GetComponent(typeof(SetDescriptor));
			return CreateSet(map, x, y, desc);
		}
		else
			return null;
	}
	
	/// <summary>
	/// Instantiates one set and sorts out its children. Spawn points and lights are detached,
	/// marked enemies become recorded positions, chests are kept with probability
	/// treasureProbability, and every other child is moved under the map. It also updates the grid
	/// bounds and marks any exit tiles.
	/// </summary>
	private SetDescriptor CreateSet(TilemapLogic map, int x, int y, SetDescriptor desc) {
			GameObject go = (GameObject)Instantiate(desc.gameObject, new Vector3(x * gridSize, 0, y * gridSize), Quaternion.AngleAxis(0, Vector3.up));
			ArrayList children = new ArrayList();
			bool start = desc.start;
			bool end = desc.end;
			
			// The children are copied first because the loop below reparents or destroys them, and
			// that would disturb iteration over go.transform.
			foreach (Transform child in go.transform) {
				children.Add(child);
			}
			if (lights != null && lights.Length > 0) {
				Vector3 lightPos = new Vector3(x * gridSize, 1, y * gridSize);
				int lightIndex = Random.Range(0, lights.Length);
				myLights += lightIndex + " = " + lightPos.x + ", " + lightPos.z + ";";
				otherObjects.Add((GameObject)Instantiate(lights[lightIndex], lightPos, Quaternion.identity));
			}
			
			if (x < xMin)
				xMin = x;
			if (y < yMin)
				yMin = y;
			if (x > xMax)
				xMax = x;
			if (y > yMax)
				yMax = y;
			
			ArrayList exitTiles = new ArrayList();
			foreach (Transform child in children) {	
				if (child.GetComponent(typeof(SpawnPoint)) != null) {
					child.parent = null;
					SpawnPoint spawn = (SpawnPoint)child.GetComponent(typeof(SpawnPoint));
	
					if (start) {
						spawn.fromLevel = previousLevel;
					}
					if (end) {
						spawn.fromLevel = nextLevel;
					}
	
				}
				else if (child.name == "Enemy") {
					enemyLocations.Add(child.position);
	
					// Unity defers Destroy until the end of the frame, so the Tile check further
					// down still runs on this child.
					Destroy(child.gameObject);
				}
				else if (child.GetComponent(typeof(Light)) != null) {
					child.parent = null;
				}
				else if (child.GetComponent(typeof(Treasure)) != null) {
					if (Random.value < treasureProbability) {
						Treasure treasure = (Treasure)child.GetComponent(typeof(Treasure));
						treasure.treasure = GetLoot(child.gameObject);
						child.parent = map.transform;
					}
					else {
						Destroy(child.gameObject);
					}

				}
				else {
					child.parent = map.transform;
				}
				
				Tile tile = (Tile)child.GetComponent(typeof(Tile));
				if (tile != null) {
					MapEvent evt = tile.mapEvent;
					if (evt != null) {
						foreach (MapAction action in evt.actions) {
							// Only the first action whose name contains "Exit" is changed. In an
							// end set it also sets hasExit, which isLevelOk depends on.
							if (action.name.IndexOf("Exit") != -1) {
								if (start) {
									evt.param = previousLevel;
								}
								if (end) {
									((ExitLevel)action).addToSolved = finalLevel;
									evt.param = nextLevel;
									exitTiles.Add(tile);
									hasExit = true;
								}
								break;
								}
						}
						
					}
				}
			}
	
			foreach (Tile tile in exitTiles) {
				GameObject go2 = (GameObject)Instantiate(GUILogic.instance.exitMarker, tile.transform.position, Quaternion.identity);
				go2.transform.parent = transform;
			}
			return desc;
	}
	
	
	/// <summary>
	/// The tile and door grids come back empty; the level is built by GenerateMap.
	/// </summary>
	public override void GenerateDungeon(TilemapLogic map, out int[,] tiles, out int[,] doors) { tiles = doors = new int[0, 0]; } // sets, not tiles: see GenerateMap
	public override void GenerateMap(TilemapLogic map) {
		// A seed of 0 is replaced with the current tick count truncated to int. Setting
		// Random.seed makes the same seed reproduce the same layout.
		if (randomSeed == 0)
			randomSeed = (int)System.DateTime.Now.Ticks;
		Random.seed = randomSeed;
		ArrayList used = new ArrayList();
		ArrayList descs = new ArrayList();
		ArrayList ids = new ArrayList();
		
		// Stops at the first layout that succeeds; the lists are then instantiated as they stand.
		for (int i = 0; i < 100; i++) {
			if (GenerateMapLayout(used, descs, ids))
				break;
		}

		InstantiateSets(map, used, descs, ids);
		
		if (enemyLocations.Count > 0) {
			foreach (Vector3 position in enemyLocations) {
				if (Random.value < monsterProbability)
					CreateEnemy(position);
			}
		}
		// Bounds are inclusive cell coordinates. For example, sets spanning x from -2 to 1 give
		// wide = 4, and column 0 stands for x = -2.
		int wide = xMax - xMin + 1;
		int high = yMax - yMin + 1;

		// Each cell holds the prefab index placed there, or -1 if empty. This is the form LoadMap
		// reads back.
		int[,] tileIndeces = new int[wide, high];
		for (int i = 0; i < wide; i++) {
			for (int j = 0; j < high; j++) {
				tileIndeces[i, j] = -1;
				for (int k = 0; k < used.Count; k++) {
					Vector2 v = (Vector2)used[k];
					if (v.x == i + xMin && v.y == j + yMin)
						tileIndeces[i, j] = (int)ids[k];
				
				}
			}
		}
		// Saved as "xMin, yMin;" followed by the grid, so LoadMap can place column 0 at the right
		// origin.
		map.randomLevelString = "" + xMin + ", " + yMin + ";" + Toolbox.MapToString(tileIndeces);
		map.SetLights(myLights);
	}

	/// <summary>
	/// Rebuilds the sets from the saved origin and index grid, applying the same child handling as
	/// CreateSet. Marked enemies are removed, not recorded. Chests stay only where doorData has the
	/// CHEST bit set.
	/// </summary>
	public override void LoadMap(TilemapLogic map, string mapData, string doorData, string start, string end) {
		// Everything before the first ';' is the origin written by GenerateMap, and the rest is
		// the index grid.
		string mapStart = mapData.Substring(0, mapData.IndexOf(";"));
		string mapArray = mapData.Substring(mapData.IndexOf(";") + 1);


		
		int[,] tileIndeces = Toolbox.ParseMap(mapArray);
		int[,] doorInfo = Toolbox.ParseMap(doorData);

		Vector2 pos = Toolbox.ParseCoords(mapStart);
		
		ArrayList items = new ArrayList();
		
		// These locals hide the fields. They start at 0, so they only move when a child's world
		// position is negative.
		int xMin = 0, yMin = 0;
		hasExit = false;
		ArrayList exitTiles = new ArrayList();
		
		for(int x = 0; x < tileIndeces.GetLength(0); x++) {
			for (int y = 0; y < tileIndeces.GetLength(1); y++) {
				if (tileIndeces[x, y] == -1)
					continue;
				GameObject go = (GameObject)Instantiate(mySet.setPrefabs[tileIndeces[x, y]], new Vector3((x + pos.x) * gridSize, 0, (y + pos.y) * gridSize), Quaternion.AngleAxis(0, Vector3.up));
				ArrayList children = new ArrayList();
				
				foreach (Transform child in go.transform) {
					children.Add(child);
				}
				foreach (Transform child in children) {
					if (child.position.x < xMin) {
						xMin = (int)child.position.x;
					}
					if (child.position.z < yMin) {
						yMin = (int)child.position.z;
					}
					bool isStart = ((SetDescriptor)mySet.setPrefabs[tileIndeces[x, y]].GetComponent(typeof(SetDescriptor))).start;
					bool isEnd = ((SetDescriptor)mySet.setPrefabs[tileIndeces[x, y]].GetComponent(typeof(SetDescriptor))).end;
					if (child.GetComponent(typeof(SpawnPoint)) != null) {
						child.parent = null;
						SpawnPoint spawn = (SpawnPoint)child.GetComponent(typeof(SpawnPoint));
	
						if (isStart) {
							spawn.fromLevel = previousLevel;
						}
						if (isEnd) {
							spawn.fromLevel = nextLevel;
						}
	
					}
					else if (child.name == "Enemy") {
						Destroy(child.gameObject);
					}
					else if (child.GetComponent(typeof(Light)) != null) {
						child.parent = null;
					}
					else {
						if (child.GetComponent(typeof(Treasure)) != null) {
							items.Add(child.gameObject);
						}
						child.parent = map.transform;
					}
					Tile tile = (Tile)child.GetComponent(typeof(Tile));
					if (tile != null) {
						MapEvent evt = tile.mapEvent;
						if (evt != null) {
							foreach (MapAction action in evt.actions) {
								if (action.name.IndexOf("Exit") != -1) {
									if (isStart) {
										evt.param = previousLevel;
									}
									if (isEnd) {
										exitTiles.Add(tile);
										hasExit = true;
										evt.param = nextLevel;
									}
									break;
								}
							}
						}
					}
				}
			}
			
	
		}
		foreach (Tile tile in exitTiles) {
			GameObject go2 = (GameObject)Instantiate(GUILogic.instance.exitMarker, tile.transform.position, Quaternion.identity);
			go2.transform.parent = transform;
		}
		foreach (GameObject next in items) {
			// A chest's world position, shifted by the smallest child coordinates seen, is used as
			// its index into doorInfo.
			int x = (int)next.transform.position.x - xMin;
			int y = (int)next.transform.position.z - yMin;
			if ((doorInfo[x, y] & TilemapLogic.CHEST) == TilemapLogic.CHEST) {
				Treasure treasure = (Treasure)next.GetComponent(typeof(Treasure));
				treasure.treasure = GetLoot(next);
			}
			else
				Destroy(next);
		}
		// Without an exit the saved copy of this scene is dropped and the scene is reloaded, so
		// the level is generated again.
		if (!hasExit) {
			Meta.RemoveFromSaved(Application.loadedLevelName);
			Application.LoadLevel(Application.loadedLevelName);
			return;
		}
	}

	/// <summary>
	/// Chooses loot from the chest's name: "A" gives the first entry, "B" the second (or the first
	/// if only one exists), "C" the last, and anything else a random entry. The checks are
	/// case-sensitive and run in that order.
	/// </summary>
	private Loot GetLoot(GameObject chest) {
		if (chest.name.IndexOf("A") != -1)
			return lootList.lootList[0];
		if (chest.name.IndexOf("B") != -1) {
			if (lootList.lootList.Length >= 2)
				return lootList.lootList[1];
			return lootList.lootList[0];
		}
		if (chest.name.IndexOf("C") != -1)
			return lootList.lootList[lootList.lootList.Length - 1];
		return lootList.GetRandomLoot();
	}

	/// <summary>
	/// Puts a set in each empty cell reached by an exit of an existing set. Any exit with no
	/// fitting prefab fails the whole layout.
	/// </summary>
	private bool FillEnds(ArrayList used, ArrayList descs, ArrayList ids) {
		// j is taken before the loop, so sets added during this pass are not extended until the
		// next pass.
		for(int j = used.Count, i = 0; i < j; i++) {
			SetDescriptor desc = (SetDescriptor)descs[i];
			for (int exit = 0; exit < 4; exit++) {
				if (desc.HasExit(exit)) {
					int dx, dy;
					ParseDir(exit, out dx, out dy);
					int newx = (int)((Vector2)used[i]).x + dx;
					int newy = (int)((Vector2)used[i]).y + dy;

					// Cells filled earlier in this same pass are already in used, so two exits
					// leading to one cell produce only one set.
					if (!used.Contains(new Vector2(newx, newy))) {
						int id;
						GameObject go = GetRandomSet(false, false, false, newx, newy, used, descs, out id);
						if (go != null) {
							SetDescriptor newDesc = (SetDescriptor)go.GetComponent(typeof(SetDescriptor));
							used.Add(new Vector2(newx, newy));
							descs.Add(newDesc);
							ids.Add(id);
						}
						else {
							return false;
						}
					}
				}
			}
		}
		return true;
	}
}
