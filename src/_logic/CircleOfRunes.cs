/*
 * Halves magic attack values, rounded; other attack types get the base result, which is zero.
 */
using UnityEngine;

public class CircleOfRunes: MagicCircle {
	public override int GetAttackPower (AttackType type, int value) {
		if (type == AttackType.Magic) {
			return Mathf.RoundToInt(value * 0.5f);
		}
		return base.GetAttackPower (type, value);
	}
}
