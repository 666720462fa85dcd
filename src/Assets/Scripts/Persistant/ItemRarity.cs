using UnityEngine;

// Indexes the item colours of GUILogic
public enum ItemRarity
{
	Common,
	Uncommon,
	Rate,
	Legendary
}
