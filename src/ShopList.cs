/*
 * Wraps an Item array in a serializable class so Unity can serialize it.
 */
using UnityEngine;

[System.Serializable]
public class ShopList {
	public Item[] items;
}
