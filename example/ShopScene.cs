// The items part of the levels: the item prefabs, the character windows and the shop keeper of dungeon-1.
using System.Collections.Generic;
using UnityEngine;

public static partial class Levels
{
	static void PlaceShop(char c, GameObject map, GameObject events, Tile tile, int x, int z)
	{
	}

	static void ShopPrefabs()
	{
	}

	// The character windows, each on an object of its name among IngameUI's alternate receivers.
	static void AddWindows(GameObject ui, List<MonoBehaviour> windows)
	{
	}
}
