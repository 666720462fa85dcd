/*
 * Component that only holds a serialized array of prefabs for a dungeon set.
 */
using UnityEngine;

public class DungeonSet : MonoBehaviour
{
	public GameObject[] setPrefabs;
}
