/*
 * Finds a monster by exact name or picks one at random; either way it returns null when none fits.
 */
using UnityEngine;

// The monsters of a random dungeon
public class Bestiary : MonoBehaviour
{
	public MapEntity[] monsters;

	public MapEntity GetMonster(string name)
	{
		foreach (MapEntity monster in monsters)
		{
			if (monster.name == name)
			{
				return monster;
			}
		}
		return null;
	}

	public MapEntity GetRandomMonster()
	{
		if (monsters.Length == 0)
		{
			return null;
		}
		// The upper bound is exclusive for ints.
		return monsters[Random.Range(0, monsters.Length)];
	}
}
