/*
 * Lists five effect kinds, ColorChange to GameObjectInPivot, as ordinals 0 to 4.
 */
using UnityEngine;

public enum BuffEffectType
{
	ColorChange,
	Billboard,
	TextureChange,
	GameObject,
	GameObjectInPivot
}
