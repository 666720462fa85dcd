using UnityEngine;

// The tile prefabs of a random dungeon, looked up by name
public class Tileonary : MonoBehaviour
{
	public GameObject[] tiles;

	public GameObject GetTile(string name)
	{
		foreach (GameObject tile in tiles)
		{
			if (tile.name == name)
			{
				return tile;
			}
		}
		return null;
	}
}
