// The story part of the levels: the NPCs of dungeon-1 with their events, and the quest prefabs.
using UnityEngine;

public static partial class Levels
{
	static void PlaceStory(char c, GameObject map, GameObject events, Tile tile, int x, int z)
	{
	}

	static void StoryPrefabs()
	{
	}
}
