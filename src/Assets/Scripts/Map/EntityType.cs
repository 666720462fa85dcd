using UnityEngine;

// The hostile entity is one value under the names the code uses for it; it is saved and shown as "Monster"
public enum EntityType
{
	Player,
	Friendly,
	Monster,
	Hostile = Monster,
	Enemy = Monster,
	Interactive
}
