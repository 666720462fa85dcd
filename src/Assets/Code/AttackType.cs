using UnityEngine;

// Indexes CharacterSheet.equipped, DiceHolder.diceObjects and the attack colours; lower-cased into animation names
public enum AttackType
{
	Melee,
	Ranged,
	Magic,
	Debuff
}
