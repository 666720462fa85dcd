using UnityEngine;

// On a shop keeper: what it sells at each shop level (Meta.GetShopLevel)
public class Shop : MonoBehaviour
{
	public ShopList[] stock;

	public Item[] GetItems()
	{
		return stock[Mathf.Clamp(Meta.GetShopLevel(), 0, stock.Length - 1)].items;
	}
}
