using UnityEngine;

// In the order of PlayerLogic.advantageDescriptions
public enum Advantages
{
	None,
	MeleeDice,
	RangedDice,
	MagicDice,
	BaseDamage,
	BaseArmor,
	MagicResistance,
	Talent,
	HitPoints,
	Engineering,
	RangedPower,
	MagicPower
}
