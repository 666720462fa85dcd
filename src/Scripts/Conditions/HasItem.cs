/*
 * Condition on whether the player's character sheet holds an item that Create loads from
 * Resources, with an optional inversion.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Has Item")]
public class HasItem : MapCondition
{
	public Item item;
	public bool invert;
	
	public override void Create (string[] arguments)
	{
		// arguments[0] and arguments[1] form the path "Items/<a>/<b>", and the loaded prefab must
		// carry an Item component.
		string path = "Items/" + arguments[0] + "/" + arguments[1];
		item = ((GameObject)Resources.Load(path)).GetComponent<Item>();

		// A third argument, if present, must parse as a bool such as "true" and sets invert.
		if(arguments.Length > 2)
		{
			invert = bool.Parse(arguments[2]);
		}
	}
	
	public override bool Check (MapEntity entity)
	{
		CharacterSheet sheet = PlayerLogic.Instance.sheet;

		// The result is HasItem XOR invert: holding the item with invert set gives false.
		if(sheet.HasItem(item))
		{
			if(invert)
			{
				return false;
			}
			
			return true;
		}
		else
		{
			if(invert)
			{
				return true;
			}
			
			return false;
		}
	}
}
