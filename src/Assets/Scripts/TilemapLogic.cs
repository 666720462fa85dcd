/*
 * Holds the level grid built from this object's children: tiles, interactive entities and other
 * props each go into a width-by-height array, after world coordinates are shifted so the smallest
 * rounded x and z become zero. Awake restores saved door, prop and removable strings, lets a
 * RandomDungeon build or reload the map when one is attached, then runs GenerateMap and spawns the
 * player; Start applies the saved entity states afterwards. Visibility is a flood fill through
 * see-through tiles that switches child objects on or off, and the line checks walk tile by tile
 * testing seeThrough or shootThrough. Entity and door state is packed into a per-cell bit-mask
 * string for saving and unpacked again on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random=UnityEngine.Random;

/// <summary>
/// TilemapLogic class. This is the data holder of the level and also the logic for the map. 
/// A PathFinder is used for generating the paths. Visibility is also calculated. 
/// Exits are loaded and generated here.
/// </summary>
// Controls the map of the game and keeps track of what is visible
public class TilemapLogic : MonoBehaviour
{
    
    public int tileSize = 1;
    /// <summary>
    /// When false, UnveilAt returns at once, so visibleTiles stays null and IsVisible treats every
    /// in-bounds cell as visible.
    /// </summary>
    public bool generateVisibility = true; 
    public GameObject[] tileObjects;
    /// <summary>
    /// Per-cell bit flags written by CreateInteractiveEntitiesString and read by
    /// UpdateInteractiveObjectStates. Each is a distinct power of two, so adding them never
    /// carries: a locked door that has been used is 1 + 2 + 128 = 131.
    /// </summary>
    public const int DOOR = 1;
    public const int USED_ENTITY = 2;
    public const int CHEST = 4;
    public const int EVENT_DISPOSED = 64;
    public const int LOCKED = 128;
    
    
    /// <summary>
    /// Indexed by map coordinates, that is rounded world x and z minus minX and minY. Cells with no
    /// tile child stay null.
    /// </summary>
    private Tile[,] tiles;

    [HideInInspector]
    public string lastUsedTileSet;
    private int width;
    private int height;
    /// <summary>
    /// Newline-separated "name: x, y" lines restored in Awake and replayed by CreateLoadableProps
    /// on saved levels.
    /// </summary>
    private string loadablePropsString;
    
    /// <summary>
    /// Objects created at runtime, such as exit markers, which GetPropString serialises. The list
    /// is created on first use.
    /// </summary>
    List<GameObject> loadableProps;
    /// <summary>
    /// Names listed here are destroyed by RemoveRemovables on the next load and are written out
    /// again by GetRemovables.
    /// </summary>
    List<string> removables; // tiles and stuff that are marked to be removed.

    /// <summary>
    /// Set in Awake and cleared by CleanUp; it is the object returned by Instance.
    /// </summary>
    static TilemapLogic instance;
    /// <summary>
    /// Smallest rounded world x and z among the tiles. They start at 0, so they are never positive.
    /// Subtracting them makes indices start at zero: tiles spanning x = -3..4 give minX = -3 and
    /// width 8.
    /// </summary>
    private int minX = 0;
    private int minY = 0;

    /// <summary>
    /// Built at the end of GenerateMap, so FindPath needs Awake to have run first.
    /// </summary>
    PathFinder pathFinder;

    public string playerId;

        // visibility
        bool[,] visitedTiles;
        /// <summary>
        /// visitedTiles marks cells the flood fill has expanded from. visibleTiles marks cells
        /// shown to the player, which includes opaque tiles next to seen cells. Both are allocated
        /// on the first UnveilAt and kept, so later unveils only add to them.
        /// </summary>
        bool[,] visibleTiles;

    public bool resetEnemiesOnEnter;
    public bool resetVaultOnCompletion;
    public bool startWithFade;
    public string[] resetVaults;


    // The objects in the scene should be adapted to the generated map. 
    InteractiveEntity[,] objectMap;

    /// <summary>
    /// Holds children that are neither tiles nor InteractiveEntity, plus runtime props. The flood
    /// fill uses it so that props next to seen cells are activated too.
    /// </summary>
    GameObject[,] propMap;
    
    
    /// <summary>
    /// Set in Awake when a RandomDungeon component sits on the same object.
    /// </summary>
    private bool _isRandom;
    
    /// <summary>
    /// Packed per-cell state string built by CreateInteractiveEntitiesString and decoded by
    /// UpdateInteractiveObjectStates.
    /// </summary>
    public string randomLevelDoors
    {
        get
        {
            return _randomLevelDoors;
        }
        set
        {
            _randomLevelDoors = value;
        }
    }
    
    private string _randomLevelDoors;
    
    private string _randomLevelString;
    
    /// <summary>
    /// Map string handed to RandomDungeon.LoadMap on saved random levels and written back by the
    /// save methods.
    /// </summary>
    public string randomLevelString 
    {
        get
        {
            return _randomLevelString;
        }
        set
        {
            _randomLevelString = value;
        }
    }
    
    public AudioClip walkclip;
    public AudioClip walkclip2;

    public string levelName;
    public string vaultName;
    
    public bool isRandom
    {
        get
        {
            return _isRandom;
        }
    }
    
    public static TilemapLogic Instance
    {
        get
        {
            return instance;
        }
    }
    
    public Vector2[] FindPath(Vector2 start, Vector2 end)
    {
        return FindPath(start, end, false);
    }
    /// <summary>
    /// checkEntities is passed through to the PathFinder. The single-argument overload always
    /// passes false.
    /// </summary>
    public Vector2[] FindPath(Vector2 start, Vector2 end, bool checkEntities)
    {
        return pathFinder.FindPath(start, end, checkEntities);
        
    }
    
    
    /// <summary>
    /// Samples the line every half tile along the unit direction and fails on the first tile that
    /// is not see-through; null cells do not block. The loop ends once the rounded sample equals
    /// end, so end must lie on whole coordinates. Example: (0,0) to (2,0) samples 0.5, 1 and 1.5,
    /// checking tiles 0, 1 and 2 after rounding. Mathf.Round(1.5) is 2, which stops the loop.
    /// </summary>
    public bool IsLOS(Vector2 start, Vector2 end){

        
        Vector2 dir = end-start;
        dir = dir.normalized;
        
        DebugUtils.instance.ClearGizmos();
        while(Mathf.Round(start.x) != end.x || Mathf.Round(start.y) != end.y){
            
            start += dir/2;
            Tile tile = GetTileAt(start);
            if(tile == null) {
                continue;
                }
            if(!tile.seeThrough) {
                return false;}
            }
        return true;
    }
    
    static Dictionary<string, int> dc;
    public void DisposeEvent()
    {
        
    }
    
    /// <summary>
    /// Walks cell by cell from the truncated start to the truncated end with an integer error term
    /// and counts every cell entered. It returns -1 at the first tile that blocks sight, or shots
    /// when compareShoot is true. The start cell is never tested, the end cell is. Null cells do
    /// not block. w and h are doubled deltas, so p can start at h - w/2 without fractions.
    /// </summary>
    public int DistanceBetween(Vector2 start, Vector2 end, bool compareShoot)
    {
        Vector2 from = start;
        int tiles = 0;
        if(compareShoot)
            DebugUtils.instance.ClearGizmos();
        
        int startX = (int)start.x;
        int startY = (int)start.y;
        
        int endX = (int)end.x;
        int endY = (int)end.y;
         
        int baseX;
        int baseY;
        int w;
        if(endX > startX)
        {
            baseX = 1;
            w = (endX - startX) * 2;
        }
        else
        {
            baseX = -1;
            w = (startX - endX) * 2;
        }
        
        int h;
        if(endY > startY)
        {
            baseY = 1;
            h = (endY - startY) * 2;
        }
        else
        {
            baseY = -1;
            h = (startY - endY) * 2;
        }
        
        // x is the major axis here. The loop runs until x reaches endX, stepping y whenever the
        // error p allows.
        if (w >= h)
        {
            // Worked example from (0,0) to (2,1): w = 4, h = 2, p = 0. In sight mode the cells are
            // (0,1), (1,1), (2,1), giving 3. With compareShoot, x also steps on the first pass,
            // giving (1,1), (2,1) and a result of 2.
            int p = h - w / 2;
            
            
            while(startX != endX)
            {
                bool stepped = false;
                if( p >= 0)
                {
                    // When p is exactly 0, a minor-axis step is taken only when moving in the
                    // positive direction. The tie therefore breaks according to the walk's
                    // direction.
                    if(p != 0 || baseX > 0)
                    {
                        startY += baseY;
                        p -= w;
                        stepped = true;    
                    }
                }
                // In sight mode a minor-axis step replaces the major step for that pass, so the
                // walk is 4-connected and a diagonal move costs two cells. In shoot mode both axes
                // move, giving diagonal steps.
                if(!stepped || compareShoot)
                {
                    startX += baseX;
                    p += h;
                }
                from = new Vector2(startX, startY);
                

                Tile tile = GetTileAt(from);
                if(tile != null)
                {
                    
                    if(compareShoot)
                    {
                        if(!tile.shootThrough)
                        {
                            return -1;
                        }

                    }
                    else
                    {
                        if(!tile.seeThrough)
                        {
                            return -1;
                        }
                    }
                }
                
                // Counted only after the cell has been checked, so the end cell is included in the
                // result.
                tiles++;
                
                
            }// While there are x's left.                    
        }
        else
        {
            // Mirror of the branch above with the axes swapped. y is the major axis and x steps
            // when p allows.
            int p = w - h / 2;
            
            
            while(startY != endY)
            {
                bool stepped = false;
                if( p >= 0)
                {
                    if(p != 0 || baseY > 0)
                    {
                        startX += baseX;
                        p -= h;
                        stepped = true;
                    }
                }
                if(!stepped || compareShoot)
                {
                    startY += baseY;
                    p += w;
                }
                from = new Vector2(startX, startY);
                
                Tile tile = GetTileAt(from);
                if(tile != null)
                {
                    
                    if(compareShoot)
                    {
                        if(!tile.shootThrough)
                        {
                            return -1;
                        }

                    }
                    else
                    {
                        if(!tile.seeThrough)
                        {
                            return -1;
                        }
                    }
                }
               
                tiles++;
                
                
            } // while there are y's left
                  
            
        }
        // Equals 0 when both points truncate to the same cell, because w = h = 0 and the loop
        // never runs.
        return tiles;
    }
    
    public bool IsShootThrough(Vector2 position)
    {
        Tile tile = GetTileAt(position);
        
        // Cells outside the map or without a tile never block shots.
        return tile == null || tile.shootThrough;
    }
    
    /// <summary>
    /// A position counts as in cover if any of its four orthogonal neighbours blocks shots.
    /// Diagonal neighbours are not checked.
    /// </summary>
    public bool InCover(Vector2 position)
    {
        if(!IsShootThrough(position + new Vector2(1, 0)))
        {
            return true;   
        }
         if(!IsShootThrough(position + new Vector2(-1, 0)))
        {
            return true;   
        }
         if(!IsShootThrough(position + new Vector2(0, -1)))
        {
            return true;   
        }
         if(!IsShootThrough(position + new Vector2(0, 1)))
        {
            return true;   
        }
        return false;
    }
    
    
    public void OpenDoor(InteractiveEntity door)
    {
        // Expects the door's position to be a map cell that holds a tile.
        Tile tile = GetTileAt(door.position);
        tile.shootThrough = true;
        tile.seeThrough = true;        
        // Door tiles are opaque, so the flood fill only marked them visible and never visited
        // them. Once the tile is see-through, the fill can spread from it into the room behind.
        // hide is false, so nothing that is already shown gets deactivated.
        UnveilAt(door.position, false);
        EntitiesLogic.Instance.ActivateVisibleObjects();
    }
    
    /// <summary>
    /// Set in GenerateMap when any tile has a trap. It lets the trap methods skip the full grid
    /// scan on maps without traps.
    /// </summary>
    bool hasTraps = false;
    public void RoundStart()
    {
        
        if(!hasTraps) return;
        
        // Only tiles whose game object is active, meaning currently revealed, get the round
        // callback. The same holds for EnterCombat and EndCombat below.
        foreach(Tile t in tiles)
            if(t != null && t.gameObject.active) 
                t.RoundStart();    
        
   
    }
    
    public void EnterCombat()
    {
        
        if(!hasTraps) return;
        
        foreach(Tile t in tiles)
            if(t != null && t.gameObject.active) 
                t.EnterCombat();    
        
   
    }
    
    public void EndCombat()
    {
        
        if(!hasTraps) return;
        
        foreach(Tile t in tiles)
            if(t != null && t.gameObject.active) 
                t.EndCombat();    
        
   
    }
    
    // Closes a specific door.
    public void CloseDoor(InteractiveEntity door)
    {
        // Restores the blocking flags only. Visibility arrays and active objects are left as they
        // are, so areas already seen stay shown.
        Tile tile = GetTileAt(door.position);
        tile.shootThrough = false;
        tile.seeThrough = false;
        
    }
    
    /// <summary>
    /// Maps each tile's non-blank flag string to its tile and is rebuilt in GenerateMap.
    /// Hashtable.Add throws if two tiles share a flag.
    /// </summary>
    Hashtable flags;
    
    public Tile FindTile(string flag)
    {
        // The Hashtable indexer returns null for an unknown flag. Without a map, the method also
        // returns null.
        if(flags != null)
            return (Tile)flags[flag];
        
        return null;   
        
    }
    
    
    // Convert the tiles into a iteratable map 
    // grid. 
    private void GenerateMap()
    {
        int i  = 0;
        
        // The first pass over the children finds the bounds; the second shifts each child into the
        // arrays. The bounds must be known before the arrays can be sized.
        minX = 0;
        minY = 0;
        int maxX = 0;
        int maxY = 0;
        
        flags = new Hashtable();
        hasTraps = false;

        foreach (Transform child in transform)
        {
            i++;
            Tile tile = (Tile)child.GetComponent(typeof(Tile));
            if(tile != null)
            {
                // World z becomes map y. Positions are rounded to whole cells.
                tile.SetPosition((int)Mathf.Round(child.position.x),(int) Mathf.Round(child.position.z));
                
                if(tile.x < minX) minX = tile.x;
                if(tile.y < minY) minY = tile.y;
                           
                if(tile.x > maxX) maxX = tile.x;
                if(tile.y > maxY) maxY = tile.y;
                

                // Create runs while the tile still holds its rounded world coordinates. The shift
                // to array indices happens in the second pass.
                tile.Create();
                
                if(tile.flag != null && tile.flag.Trim() != string.Empty)
                    flags.Add(tile.flag, tile);
                    
                
                if(tile.HasTrap())
                    hasTraps = true;
            }
        }
        
        // Inclusive span: maxX = 5 and minX = -2 give width 8.
        width = maxX-minX+1;
        height = maxY-minY+1;

        tiles = new Tile[width,height];
        objectMap = new InteractiveEntity[width, height];
        propMap = new GameObject[width, height];
        
        ArrayList exits = new ArrayList();
        
        // Non-tile children use the same shift, so they must lie inside the tile bounds to be
        // indexed. InteractiveEntity children go to objectMap with their position set to map
        // coordinates; anything else goes to propMap.
        foreach (Transform child in transform)
        {
            Tile tile = (Tile)child.GetComponent(typeof(Tile));
            if(tile != null)
            {   
                int newX = tile.x - minX;
                int newY = tile.y - minY;
                
                tile.SetPosition(newX, newY);
                
                tiles[newX,newY] = tile;
                if(tile.hasExit) exits.Add(tile);
            }
            else
            {
                InteractiveEntity entity = (InteractiveEntity)child.GetComponent(typeof(InteractiveEntity));
                int x = (int)Mathf.Round(child.position.x);
                int y = (int)Mathf.Round(child.position.z);
                
                int newX = x - minX;
                int newY = y - minY;
                if(entity != null)
                {
                    
                    
                    entity.position = new Vector2(newX, newY);
                    
                    objectMap[newX, newY] = entity;
                }
                else
                    propMap[newX, newY] = child.gameObject;
            }
            
            

        }
        
        // On a fresh level, exit markers are built from tiles with hasExit. On a saved level they
        // come back through the prop string, so they are not created twice.
        if(!Meta.IsSavedLevel())
        {
            
            foreach(Tile t in exits)
            {
                CreateExit(t);
            }
        }
        else
        {
            // Load props that where placed interactively here
            CreateLoadableProps(loadablePropsString);
        }
                
        
        pathFinder = new PathFinder(tiles);
        
    }
    
    
    public Vector2[] FindPathNextTo(Vector2 fromPosition, Vector2 targetPosition)
    {
        // Path to the target cell with entities checked. The last point, the target itself, is
        // dropped so the mover stops beside it: a 4-point path returns its first 3 points.
        Vector2[] path = Instance.FindPath(fromPosition, targetPosition, true);
        if(path == null) return null;
        Vector2[] returnPath = new Vector2[path.Length-1];
        
        for(int i = 0; i < returnPath.Length; i++)
        {
            returnPath[i] = path[i];
        }
        return returnPath;
    }
    
    /// <summary>
    /// Places the exit marker at the tile's world position and parents it under this object, so
    /// UnveilAt's show and hide logic reaches it. It is also recorded as a loadable prop so saves
    /// can recreate it.
    /// </summary>
    public void CreateExit(Tile tile)
    {
        GameObject anim = (GameObject) GameObject.Instantiate(GUILogic.instance.exitMarker, tile.transform.position, Quaternion.identity);
        // The name matters: GetPropString writes it as the command, and CreateLoadableProps
        // recognises exactly "Exit Marker".
        anim.name = "Exit Marker";
        anim.transform.parent = this.transform;
        
        AddLoadableProp(tile.x, tile.y, anim);
    }
    
    /// <summary>
    /// Records a runtime prop both for saving and in propMap at the given map cell, so the flood
    /// fill can reveal it.
    /// </summary>
    void AddLoadableProp(int x, int y, GameObject prop)
    {
        if(loadableProps == null)
            loadableProps = new List<GameObject>();
        
        loadableProps.Add(prop);
        
        
        propMap[x,y] = prop;
    }
    

    
    /// <summary>
    /// Linear scan over every cell. It returns the first entity whose name matches, or null, and
    /// logs each name it passes.
    /// </summary>
    public InteractiveEntity FindInteractiveEntity(string tname)
    {
        Debug.Log("Searching " + tname);
        foreach(InteractiveEntity ent in objectMap)
        {
            if(ent != null)  Debug.Log(ent.name);
            if(ent != null && ent.name == tname)
            {
                return ent;
            }
        }
        return null;
    }
    
    public void RemoveMapObject(MapEntity entity)
    {
        // Clears the cell at the truncated position. The entity object itself is left alone.
        int x = (int)entity.Position.x;
        int y = (int)entity.Position.y;
        objectMap[x, y] = null;
        
        
    }

    /// <summary>
    /// Truncates the position and returns null outside objectMap's bounds rather than throwing.
    /// </summary>
    public InteractiveEntity EntityAt(Vector2 pos)
    {
        int x = (int)pos.x;
        int y = (int)pos.y;
        
        if(x < 0 || y < 0 || x >= objectMap.GetLength(0) || y >= objectMap.GetLength(1))
            return null;
        
        return objectMap[x, y];
        
        
    }
    
    /// <summary>
    /// Recursive flood fill. It adds the cell's tile and any activatable entity to visibleList. It
    /// then looks at all eight neighbours: see-through tiles are recursed into, and opaque
    /// unvisited tiles are marked visible and added without expanding, so walls bordering a seen
    /// area show up. It returns false only when there is no array or the cell was already visited.
    /// Recursion depth grows with the size of the open area.
    /// </summary>
    private bool AddToVisible(int x1, int y1, ArrayList visibleList, bool[,] visitedTiles)
    // since visibility spreads, this need to be recursive 
    {
        
        
        if(visitedTiles == null) return false;
        
        if(visitedTiles[x1, y1]) return false;
        
        
        // The starting cell must hold a tile. Recursive calls only reach cells whose tile is
        // non-null.
        visibleList.Add(tiles[x1, y1].gameObject);
        
        // The current cell's entity is added only if CanBeActivated. Entities on opaque neighbours
        // are added without that test.
        if(objectMap[x1,y1] != null && objectMap[x1, y1].CanBeActivated())
            visibleList.Add(objectMap[x1,y1].gameObject);
                
        visitedTiles[x1, y1] = true; // this tile is now visited.
        // mark as visible
        
        // start with the tile specified.
        visibleTiles[x1, y1] = true;
        // Includes diagonals, so the fill can pass between two opaque tiles that touch only at a
        // corner.
        for(int i = -1; i <2; i++)
        {
            for(int j = -1; j < 2; j++)
            {
                if(i == 0 && j == 0)continue; // don't check yourself.
                
                
                // check that we are not out of bounds. 
                
                if( i + x1 >= width 
                || i + x1 < 0
                || j + y1 >= height
                || j + y1 < 0)
                    continue;
                
                Tile tile = tiles[i + x1, j + y1];
                
                
                
                if(tile == null)
                    continue;
                
                if(tile.seeThrough)
                {
                    // sicne this is see-throug: mark as a "visited tile", and
                    // recursivly look around it as well
                    AddToVisible( i + x1,  j + y1, visibleList, visitedTiles);
                    
                }
                else
                if(visitedTiles[i + x1, j + y1] == false)
                {
                    // An opaque neighbour is marked visible but not visited. It can be added again
                    // from another side and can later be expanded from if it becomes see-through.
                    visibleTiles[i + x1, j + y1] = true;    
                    visibleList.Add(tile.gameObject);
                    if(objectMap[i + x1,j + y1] != null)
                        visibleList.Add(objectMap[i + x1,j + y1].gameObject);
                }
                    
                
                // Props are added for every neighbour, see-through or not, and may be added more
                // than once. Duplicates only repeat activation.
                if(propMap[i + x1, j + y1] != null)
                {
                    // We need to check for props, these could be other stuff (doors and drops) 
                    Debug.Log("Adding prop: "+propMap[i + x1, j + y1].name+" to visibles");

                        visibleList.Add(propMap[i + x1, j + y1]); // add the prop to the visibleList
                        
                }
                    
            }
            
            
        }
        return true;
        
        
    }
    
    private void UpdateMapObjectVisibility()
    //this will go through all interactive objects and set it's mesh to
    // "non visible" if it's not see-through
    // I've abandoned this, since the performance gain is small, and the 
    // objects will be selectable. Even if you can't see them. 
    {
    }
    
    /*
    This will generate the visiblitily of the map.
    */
    
    private void GenerateVisibility()
    {
        // Converts the Player-tagged object's world position to map coordinates. It then unveils
        // with hide set, so everything outside the reached area is deactivated.
        Debug.Log("Generating visibility");
         
         GameObject player = GameObject.FindWithTag("Player");
         Vector2 pp = GetWorldToMapPosition(player.transform.position);
         
         UnveilAt(pp, true);
         
         
         
    
        }
    
       
    // Check if the X and Y are free on the internal map.
    public bool IsFree(int x, int y, bool checkEntities) 
    {
        Vector2 pos = new Vector2(x, y);
        // With checkEntities, an active trap rules the cell out before anything else. The tile at
        // (x, y) is dereferenced, so the cell must be inside the map and hold a tile.
        if(checkEntities && GetTileAt(pos).IsTrapActive())
        {
            Debug.LogWarning("It's a trap");
            return false;
        
        }
        
        // Also requires no active map entity and a walkable tile. With checkEntities,
        // EntitiesLogic must report the cell free as well.
        return (!Occupied(pos) && GetTileAt(pos).walkable && (checkEntities? EntitiesLogic.Instance.IsFree(pos) : true));
    }
    
    // check internal grid
    public bool Occupied(Vector2 pos)
    {
        
        // Only active map entities count. A used, deactivated entity leaves its cell unoccupied.
        if(EntityAt(pos) != null && EntityAt(pos).isActive)
        {
            
            return true;
        }
        
        return false;
        
    }
    
    public Trap FindTrap(string id)
    {
        if(!hasTraps) return null;
        
        // Returns the first trap whose id matches, scanning the whole grid. It returns null when
        // no tile has a trap.
        foreach(Tile t in tiles)
            if(t != null)
            if(t.GetTrap() != null)
            {
                if(t.GetTrap().trapId == id)
                    return t.GetTrap();
            }
        return null;
        
    }
    
    public bool IsWalkable(Vector2 pos)
    {
        // Cells outside the map are not walkable, nor are unrevealed ones, so movement stays
        // within the unveiled area.
        if(GetTileAt(pos) == null) return false;
        if(!IsVisible(pos)) return false;
        
        return GetTileAt(pos).walkable && !Occupied(pos);
    }
    
    public bool IsOkToSpawn(Vector2 pos)
    {
        Tile t = GetTileAt(pos);
        if(t == null) return false;
        // A non-walkable cell passes only if a map entity sits on it. Walkable cells pass even
        // when occupied.
        if(!t.walkable && objectMap[t.x, t.y] == null) return false;
        
        return true;
        
    }

    // This is not quite the same as IsWalkable
    public bool IsVisible(Vector2 pos)
    {
        
        if(pos.x < 0 || pos.y < 0 || pos.x >= width || pos.y >= height)
        {
            return false;
        }

        // Before the first UnveilAt, and whenever visibility generation is off, every in-bounds
        // cell counts as visible.
        if(visibleTiles == null) return true; // not yet calculated visibility
        
        return visibleTiles[(int)pos.x, (int)pos.y];
    }
    
    // this is a hard remove
    public void RemoveMapObject(InteractiveEntity entity)
    {
        // Same as the MapEntity overload, but it reads the entity's position field.
        int x = (int)entity.position.x;
        int y = (int)entity.position.y;
        objectMap[x, y] = null;
        
        
    }
    
    public void UnveilAt(Vector2 ppos, bool hide)
    {
        
        
        // Reveals the area connected to ppos. With hide, each direct child of this object that the
        // fill did not reach is deactivated and reached ones are reactivated. Without hide,
        // reached objects are only activated.
        if(!generateVisibility)  return;
        
        ArrayList visibleList = new ArrayList();
        
        // We need visitedTiles for visibility.
        
        if(visitedTiles == null)
        {
            // Sized to the map when first needed and kept afterwards, so every fill from any
            // caller shares one visited set.
            visitedTiles = new bool[width, height];
            visibleTiles = new bool[width, height];
        }
            
        AddToVisible((int)ppos.x, (int)ppos.y, visibleList, visitedTiles);
        // add the spot the player is standing on and see what around is visible
        // We are using a flood-fill method to do this. The algorithm looks something like this:
        // 1. if the tile has been visited before, terminate the thread. 
        // 2. Mark tile as visited
        // 3. add tile to the visibility list.
        // 4. Unveil the tile, for visibilitywise calculation.
        // 5. if the tile is see-through, otherwise continue
        // 6. look around it for more squares and perform step 1 - 4/6
        
        
        
        int totalObjects = 0;
        if(hide) // the hiding way
        {
            
    
                
                foreach(Transform t in transform)
                {
                    // Only direct children are compared. Contains is a linear search, so the cost
                    // grows with list size times child count.
                    if(!visibleList.Contains(t.gameObject) && t.gameObject.active)
                    {
                    totalObjects++;
                        t.gameObject.SetActiveRecursively(false); // set to inactive  
                    }
                    else if(visibleList.Contains(t.gameObject) && !t.gameObject.active)
                    {
                        t.gameObject.SetActiveRecursively(true);    
                    }
                }
            
            }
        
        else // or the other.. uhm.. way
        {
            // Nothing is deactivated here, so areas revealed earlier stay shown.
            foreach(GameObject go in visibleList)
            {
                totalObjects++;
                go.SetActiveRecursively(true);   
                
            }
        }
        
        UpdateMapObjectVisibility();
        
        
    }
    
    private void UpdateInteractiveObjectStates()
    {
        // Decodes the saved bit string onto the built map. The grid it parses is indexed straight
        // into objectMap and tiles, so it must match the map's size.
        if(_randomLevelDoors == string.Empty) return;
        
        int[,] data = Toolbox.ParseMap(_randomLevelDoors);
        
        
        for(int x = 0; x < data.GetLength(0); x++)
        {
            for(int y = 0; y < data.GetLength(1); y++)
            {
                // A used entity is deactivated. If it is also a door, its tile becomes see-through
                // and shoot-through, restoring an opened door: a value of 3 is DOOR plus
                // USED_ENTITY.
                if((data[x, y] & TilemapLogic.USED_ENTITY) == TilemapLogic.USED_ENTITY && objectMap[x,y] != null)
                {
                    objectMap[x, y].Deactivate(); 
                    if((data[x,y] & TilemapLogic.DOOR) == TilemapLogic.DOOR)
                    {
                        tiles[x, y].seeThrough = true;
                        tiles[x, y].shootThrough = true;
                    }
                }
                // The locked bit casts the cell's entity to Door.
                if((data[x,y] & TilemapLogic.LOCKED) == TilemapLogic.LOCKED && objectMap[x,y] != null)
                {
                    ((Door)objectMap[x, y]).locked = true;
                }
                // Set independently of the entity bits, so a tile's event can be marked disposed
                // whether or not an entity sits there.
                if((data[x,y] & TilemapLogic.EVENT_DISPOSED) == TilemapLogic.EVENT_DISPOSED && tiles[x, y] != null)
                {
                    // In addition to a tile being already used, it can also have been already disposed. 
                    // meaning that on a tile with say: a boulder event, that'll also run.
                    tiles[x, y].eventDisposed = true;
                }
            }
        }
    }
    
    
    public static void CleanUp()
    {
        // Clears the static reference, so Instance returns null until the next Awake.
        instance = null;
        
    }
    
    /*
    Iterate through the renderers materials, and check if there's a HD texture for it in Textures/Environment
    And then in turn loads it for use.
    */
    private void CheckHDTexture()
    {
        
        // Gathers the distinct shared materials of all child renderers. It then looks in Resources
        // for a texture named after each material's main texture plus "_HD". Shared materials are
        // changed, so every renderer using one picks up the new texture.
        if(Settings.HD)
        {
            Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
            ArrayList materials = new ArrayList();
            
            foreach(Renderer r in renderers)
            {
                if(r.sharedMaterials == null) continue;
                
                foreach(Material m in r.sharedMaterials)
                {
                    if(!materials.Contains(m))
                        materials.Add(m);
                }
                
            }
            
            foreach(Material m in materials)
            {
                
                Texture2D hd = (Texture2D)Resources.Load("Textures/Environment/" + m.mainTexture.name + "_HD", typeof(Texture2D));
                if(hd != null && !Application.isEditor)
                // Editor: don't do this, since it's mane and pita to watch for the thing all the time
                {
                        m.mainTexture = hd;
                }
                    
                
            }

        }        
        
    }

    protected void Awake()
    {
        
        // Set first, since the dungeon generator and later steps may go through Instance.
        instance = this;

        RandomDungeon dungeon = (RandomDungeon)GetComponent(typeof(RandomDungeon));
        // A restart takes priority and reads the temporary save. A saved level reads the level
        // save. Otherwise nothing is restored.
        if(Meta.restarted)
        {
            _randomLevelDoors = Meta.GetLevelTempSave("doors");
            this.loadablePropsString = Meta.GetLevelTempSave("props");
            // Removables are destroyed before GenerateMap scans the children, and each name is
            // re-added so it is saved again later.
            RemoveRemovables(Meta.GetLevelTempSave("removables"));
        }
        else if(Meta.IsSavedLevel())
        {
            this._randomLevelDoors = Meta.GetLevelSave("levelDoors");
            this.loadablePropsString = Meta.GetLevelSave("props");
            RemoveRemovables(Meta.GetLevelSave("removables"));
            
        }
        Debug.Log("Loadable props: " + loadablePropsString);
        if(dungeon != null)
        {
            _isRandom = true;
            if(Meta.IsSavedLevel())
            {
                _randomLevelString = Meta.GetLevelSave("levelMap");
                string startPos = Meta.GetLevelSave("levelStart");
                string endPos = Meta.GetLevelSave("levelEnd");
                // A blank stored map string falls back to generating a new dungeon.
                if(_randomLevelString.Trim() != string.Empty)
                {
                    dungeon.LoadMap(this, _randomLevelString, randomLevelDoors, startPos, endPos);
                    // need to call this anyway, since we're loading.. kind of.
                    lightsString = Meta.GetLevelSave("lights");
                    dungeon.LoadLights(lightsString);
                }
                
                else
                    dungeon.GenerateMap(this);
            }
            else
                dungeon.GenerateMap(this);
            
            
        }
        
        // Runs after the dungeon has created its tiles as children, because GenerateMap builds the
        // grids from whatever children exist.
        GenerateMap();
        
        
        // Runs after the grids exist, so the spawn point search and the player's arrival see a
        // built map.
        SpawnPlayer();
        if(startWithFade)
        {
            Overlay.Create(Color.black, true);
        }
        
        
    }
    
    private void CreateLoadableProps(string propString)
    {
        Debug.Log("Create Loadable props");
        // Replays lines written by GetPropString, such as "Exit Marker: 3, 7". The first two
        // parameters are taken as map x and y, and unknown commands are ignored.
        if(!string.IsNullOrEmpty(propString))
        {
            Debug.Log(propString);
            string[] lines = propString.Split('\n'); // create each command
            Debug.Log("Lines: " + lines.Length);
            foreach(string line in lines)
            {
                if(string.IsNullOrEmpty(line)) continue;
                string command;
                string[] parameters;
                
                UIParser.ParseIntoCommand(line, out command, out parameters, false);
                
                int x = int.Parse(parameters[0]);
                int y = int.Parse(parameters[1]);
                
                Tile t = GetTileAt(new Vector2(x, y));
                
                Debug.Log(command);
                switch(command)
                {
                
                    case "Exit Marker":
                        CreateExit(t);
                        break;
                
                    default:
                        break;
                }
                
            }    
        }
    }
    
    private SpawnPoint[] spawnPoints;
    
    public SpawnPoint[] GetSpawnPoints()
    {
        // Cached on first call: every Respawn-tagged object except one named "Debug Spawn", read
        // as a SpawnPoint.
        if(spawnPoints == null)
        {
            GameObject[] o = GameObject.FindGameObjectsWithTag("Respawn");
            ArrayList l = new ArrayList();
            for(int i = 0; i < o.Length; i++)
            {
                if(o[i].name != "Debug Spawn")
                    l.Add(((SpawnPoint)o[i].GetComponent(typeof(SpawnPoint))));
            }
            
            spawnPoints = (SpawnPoint[])l.ToArray(typeof(SpawnPoint));
        }
        return spawnPoints;
    }
    
    
    /// <summary>
    /// Compares each spawn point's map position with pos for exact equality.
    /// </summary>
    public bool IsSpawnPosition(Vector2 pos)
    {
        foreach(SpawnPoint spawn in GetSpawnPoints())
        {
            Vector2 sp = GetWorldToMapPosition(spawn.transform.position);
            if(sp == pos)
                return true;
        }
        return false;
    }
    
    private void SpawnPlayer()
    {
        // Falls back to this object when there are no spawn points. Each later step overrides the
        // earlier one: the first default spawn, then the first spawn whose fromLevel matches the
        // level just left.
        GameObject spawn = GetSpawnPoints().Length > 0 ? GetSpawnPoints()[0].gameObject : gameObject;
        
        foreach(SpawnPoint el in GetSpawnPoints()) if (el.defaultSpawn)
        {
            spawn = el.gameObject;
            break;
        }
                
        foreach(SpawnPoint el in GetSpawnPoints()) if (el.fromLevel == Meta.previousLevel)
        {
            spawn = el.gameObject;
            break;
        }
        
        // In the editor, when no save game is loaded, a "Debug Spawn" object overrides every other
        // choice.
        if(Application.isEditor && !Meta.saveGame && GameObject.Find("Debug Spawn") != null)
        {
                spawn = GameObject.Find("Debug Spawn");
        }
       
        PlayerLogic.LoadPlayer(spawn.transform.position, spawn.transform.rotation);
        
    }
    
    public void SaveLevel()
    {
        // Rebuilds the state string first, so the saved doors reflect the current entities.
        CreateInteractiveEntitiesString();
        Meta.SetLevelSave("levelDoors", this.randomLevelDoors);
        Meta.SetLevelSave("props", this.GetPropString());
        Meta.SetLevelSave("removables", this.GetRemovables());
        // Random levels also store the map, lights and the generator's start and end, which Awake
        // passes back into RandomDungeon.LoadMap and LoadLights.
        if(this.isRandom)
        {

            Meta.SetLevelSave("levelMap", this.randomLevelString);
            Meta.SetLevelSave("lights", this.lightsString);
            
            RandomDungeon dungeon = (RandomDungeon)GetComponent(typeof(RandomDungeon));
        
            Meta.SetLevelSave("levelStart", dungeon.GetLevelStart());
            Meta.SetLevelSave("levelEnd", dungeon.GetLevelEnd());
        }
    }
    
    /// <summary>
    /// Set through SetLights or restored in Awake, and saved only for random levels.
    /// </summary>
    string lightsString;
    public void SetLights(string s)
    {
        lightsString = s;
    }
        
        
    /// <summary>
    /// Each name is looked up with GameObject.Find on a later load. The list is created on first
    /// use and does not filter duplicates.
    /// </summary>
    public void AddToRemovables(string removable)
    {
        if(removables == null)
            removables = new List<string>();
            
            
        removables.Add(removable);
        
    }
    
    // Remove and mark as removable (this will only remove once. )
    private void RemoveRemovables(string removablesString)
    {
        
        
        // Names that no longer match an object are still kept in the list, so they stay removed
        // across later saves.
        string[] rems = Toolbox.ParseList(removablesString);
        
        foreach(string removable in rems)
        {
            GameObject o = GameObject.Find(removable);
            
            if(o != null)
            {
                Destroy(o);
            }
            AddToRemovables(removable);
            
        }
        
        
        
    }
    
    public void SaveLevelTemp()
    {
        // Same order as SaveLevel, but it writes to the temporary save that Awake reads when the
        // level is restarted.
        CreateInteractiveEntitiesString();
        Meta.SetLevelTempSave("doors", this.randomLevelDoors);
        Meta.SetLevelTempSave("props", this.GetPropString());
        Meta.SetLevelTempSave("removables", this.GetRemovables());
        if(this.isRandom)
        {
        
        Meta.SetLevelTempSave("map", this.randomLevelString);
        Meta.SetLevelTempSave("lights", this.lightsString);

        
            RandomDungeon dungeon = (RandomDungeon)GetComponent(typeof(RandomDungeon));
        
            Meta.SetLevelTempSave("levelStart", dungeon.GetLevelStart());
            Meta.SetLevelTempSave("levelEnd", dungeon.GetLevelEnd());
        }
    }
    
    private string GetPropString()
    {
        string s = string.Empty;
        // Writes one "name: x, y" line per surviving prop, using map coordinates found through the
        // tile under the prop. Props that have been destroyed are skipped.
        if(loadableProps != null)
        {
            foreach(GameObject o in loadableProps)
            {
                if(o != null)
                {
                    Tile t = GetTileAt(GetWorldToMapPosition(o.transform.position));

                    s += o.name + ": " + t.x + ", " + t.y + "\n";
                }
            }
        }
        Debug.Log("Props: " + s);
        return s;
        
    }
    public void SaveLevelDoorsTemp()
    // Sometimes we need to save only the doors. 
    // such as a door beeing opened through a script.
    {
        CreateInteractiveEntitiesString();
        Meta.SetLevelTempSave("doors", this.randomLevelDoors);
    }
    
    private string GetRemovables()
    {
        
        // Packs the names with Toolbox.CreateList; RemoveRemovables reads them back with
        // Toolbox.ParseList.
        if(removables != null)
        return Toolbox.CreateList(removables.ToArray());
        
        return string.Empty;
        
    }
    
    
    public Tile GetRandomWalkableTile(Vector3 around)
    {
        ArrayList list = new ArrayList();
        
        
        foreach(Tile t in tiles)
        {
            // Candidates are walkable tiles that EntitiesLogic reports free and that lie less than
            // 4 world units from around.
            if(t != null && EntitiesLogic.Instance.IsFree(new Vector2(t.x, t.y)) && t.walkable && Vector3.Distance(t.transform.position, around) < 4)
            {
                list.Add(t);
            }
        }
        
        // Random.Range with int bounds excludes the upper bound, so any candidate can be picked.
        // Returns null when there are none.
        return list.Count > 0 ? (Tile)list[Random.Range(0, list.Count)] : null;
        
    }
    
    protected void OnApplicationQuit()
    {
        // Entity and player state are saved before the level and before SaveGame.Save writes
        // everything out.
        EntitiesLogic.Instance.SaveOnQuit();
        PlayerLogic.Instance.SaveOnQuit();
        this.SaveLevel();
        SaveGame.Save();
        
    }
    
    public void OnApplicationPause(bool paused)
    {
        
        // Saves the level when the application is paused, outside the editor only.
        if(paused && !Application.isEditor)
        {
            this.SaveLevel();
        }
    }
    
    private void CreateInteractiveEntitiesString()
    {
        
        // Sized from objectMap, and the same bounds index tiles. Flags are added per cell: an
        // unused chest is 4, and a used locked door is 1 + 128 + 2 = 131.
        int[,] doorMap = new int[objectMap.GetLength(0), objectMap.GetLength(1)];
        for(int x = 0; x < doorMap.GetLength(0); x++)
        {
            for(int y = 0; y < doorMap.GetLength(1); y++)
            {
                
                if(objectMap[x,y] != null)
                {
                    if(objectMap[x,y].type == "door")
                    {
                        doorMap[x, y] +=  DOOR;
                        Door door = (Door)objectMap[x, y];
                        if(door.locked)
                            doorMap[x, y] +=  LOCKED;
                    }
                    else if(objectMap[x,y].type == "treasure")
                    {
                        doorMap[x, y] += CHEST;
                    }
                    
                    if(!objectMap[x,y].isActive)
                        doorMap[x, y] +=  USED_ENTITY;
                    
                }
                
                // Only a true value is written, so a disposed event stays disposed across saves.
                if(tiles[x, y] != null && tiles[x, y].eventDisposed)
                {
                    // There's no way to force an event disposed = false.
                    // if it's true, then it's true.
                    doorMap[x, y] +=  EVENT_DISPOSED;
                    
                }
                
                 
                
            }
            
        }
        this.randomLevelDoors = Toolbox.MapToString(doorMap);
    }
    
    public void Clear()
    {
        // The children are copied first, so the loop does not walk the child list while objects
        // are being destroyed.
        Transform[] childs = new Transform[transform.childCount];
        for(int i = 0; i < transform.childCount; i++)
            childs[i] = transform.GetChild(i);
        
        foreach(Transform t in childs)
        {
            if(t != null)
                Destroy(t.gameObject);
        }
        
    }
    
    public IEnumerator Start()
    {
        CheckHDTexture();
        // Saved random levels recreate their entities from the generator's bestiary before the
        // saved states are applied.
        if(isRandom && Meta.IsSavedLevel())
        {
            RandomDungeon randomGenerator = (RandomDungeon)GetComponent(typeof(RandomDungeon));
            EntitiesLogic.Instance.CreateLoadedEntities(randomGenerator.bestiary);
        }
        if(Meta.IsSavedLevel())
        {
            UpdateInteractiveObjectStates();
        }
        // Waits one frame before the boss music check and object activation run.
        yield return null;
        if(Meta.GetVariable("BossBattle") == "Yes")
            AudioController.instance.FadeTo(BattleHandler.instance.bossBattleMusic);
        EntitiesLogic.Instance.ActivateVisibleObjects();
        
        // The level name appears only after the loading screen is gone.
        StartCoroutine(LevelNameFloater());
    }
    
    private IEnumerator LevelNameFloater()
    {
        
        
        while(Meta.loadingScreenVisible)
        yield return null;
        
        // After the loading screen closes, a further 1.5 seconds pass before the level name
        // appears in the location colour.
        yield return new WaitForSeconds(1.5f);
        Floaters.instance.CreateStatic(levelName, GUILogic.GetColour(Colours.LOCATION));
    }
    
    public Vector2 GetWorldToMapPosition(Vector3 pos)
    {
        // Reverses GenerateMap's shift: world (-1.2, 0, 4.6) with minX = -3 and minY = 0 maps to
        // (2, 5).
        float x = Mathf.Round(pos.x) - minX;
        float y = Mathf.Round(pos.z) - minY;
        return new Vector2(x,y);        
    }
    
    public Vector3 GetWorldPosition(Vector2 pos)
    {
        // Returns the tile's own world position. Without a tile, the raw map coordinates are used
        // and the min offsets are not added back.
        if(GetTileAt(pos) != null)
            return GetTileAt(pos).transform.position;
        return new Vector3(pos.x, 0, pos.y);
        
        
    }
    
    public Tile GetTileAt(Vector2 pos)
    {
        // Returns null outside the map. Inside it, coordinates are rounded to the nearest cell,
        // and the cell may itself be null.
        if(pos.x < 0 || pos.y < 0 || pos.x >= width || pos.y >= height)
        {
            return null;
        }
        
        return tiles[Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y)];
        
    }

    public int Width { get { return width; } }
    public int Height { get { return height; } }
    
    
    public void Resize(int width, int height)
    {
        // Copies the overlap of the old and new sizes. New cells start null, and cells beyond a
        // smaller size are dropped.
        Tile[,] map = new Tile[width, height];
        InteractiveEntity[,] objects = new InteractiveEntity[width, height];
        GameObject[,] props = new GameObject[width, height];
        for(int x = 0; x < width && x < this.width; x++)
        {
            for(int y = 0; y < height && y < this.height; y++)
            {
                map[x, y] = this.tiles[x, y];
                objects[x, y] = objectMap[x, y];
                props[x, y] = propMap[x, y];
            }
        }
        tiles = map;
        objectMap = objects;
        propMap = props;
        this.width = width;
        this.height = height;
    }
    
    public bool IsBlocked(Vector2 pos)
    {
        // Treats any non-walkable tile as blocked. pos must hold a tile, because the result of
        // GetTileAt is dereferenced.
        return !GetTileAt(pos).walkable;
    }
}
