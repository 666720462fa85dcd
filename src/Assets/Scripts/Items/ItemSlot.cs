/// <summary>
/// Enumerates six item categories, from Melee through Other, as named constants.
/// </summary>
public enum ItemSlot {
	Melee,
	Ranged,
	Armor,
	Accessory,
	Potion,
	Other
}
