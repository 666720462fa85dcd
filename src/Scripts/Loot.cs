using UnityEngine;

// The contents of a chest or of a monster's pockets, given to the player
public class Loot : MonoBehaviour
{
	public Item[] items;
	public int gold;

	public void CollectLoot()
	{
		CollectLoot(false);
	}

	// showFloaters: name each find above the player
	public void CollectLoot(bool showFloaters)
	{
		PlayerLogic player = PlayerLogic.Instance;
		foreach (Item item in items)
		{
			player.sheet.AddToInventory(item);
			Debug.Log("Loot: " + item.name);
			if (showFloaters)
			{
				Floaters.instance.Create(item.name, item.colour);
			}
		}
		if (gold > 0)
		{
			player.gold += gold;
			Debug.Log("Loot: " + gold + " gold");
			if (showFloaters)
			{
				Floaters.instance.Create("+" + gold + " gold", Color.yellow);
			}
		}
	}
}
