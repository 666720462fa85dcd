/*
 * Finds a GameObject by the target name and equips the configured item through its CharacterSheet.
 */
using UnityEngine;

[AddComponentMenu("Actions/Equip Item")]
public class EquipItem : MapAction
{
	public Item item;
	public string target;
	
	public override bool OnRun ()
	{
		CharacterSheet target = (CharacterSheet)GameObject.Find(this.target).GetComponent(typeof(CharacterSheet));
		target.Equip(item);
		
		return true;
	}
}
