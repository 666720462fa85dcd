/*
 * Data-only component holding a default-spawn flag and a fromLevel string.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {
	public bool defaultSpawn;
	public string fromLevel;
	
}
