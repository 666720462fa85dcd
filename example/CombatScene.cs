// The combat part of the levels: the monster prefabs, the bestiary of the generated levels and the monsters and trap of dungeon-1.
using UnityEngine;

public static partial class Levels
{
	static void PlaceCombat(char c, GameObject map, GameObject events, Tile tile, int x, int z)
	{
	}

	static void CombatPrefabs()
	{
	}

	// The monster prefabs that the generated levels' bestiary draws from.
	public static MapEntity[] BestiaryMonsters()
	{
		return new MapEntity[0];
	}
}
