using UnityEngine;

public class TileData : Object {
    // data variables for the tile
    public int x, y;
    public GameObject gameObject;
}
