/*
 * Picks a random Loot entry from an Inspector-assigned array.
 */
using UnityEngine;

public class LootList : MonoBehaviour {
	
	public Loot[] lootList;
	
	public Loot GetRandomLoot() {
		// Integer Random.Range excludes its maximum, so every index is valid.
		return lootList[Random.Range(0, lootList.Length)];
	}

}
