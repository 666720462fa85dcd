/*
 * Reads PlayerLogic's level, paths, experience and gold, and its sheet's values, once per opening.
 * Each value goes into a text element that UIParser finds by name in the layout; nothing refreshes
 * them while the window stays open.
 */
using UnityEngine;

// The character window: the player's level, title, paths, experience, health, mana, gold, dice, power and defenses
public class CharacterUI : WindowBaseUI
{
	public override void OnOpen()
	{
		PlayerLogic player = PlayerLogic.Instance;
		CharacterSheet sheet = player.sheet;
		string dice = "Dice:";
		string power = "Power:";
		// Debuff is left out; each of the three types adds its attack dice (no talent) and its
		// power, giving for example "Dice: Melee 3 Ranged 2 Magic 4".
		foreach (AttackType type in new AttackType[] { AttackType.Melee, AttackType.Ranged, AttackType.Magic })
		{
			dice += " " + type + " " + sheet.GetCombatValue(type, true, null);
			power += " " + type + " " + sheet.GetPower(type, null);
		}
		UIParser.instance.GetText("Character Level").Text = "Level " + player.level + " " + player.GetTitle();
		UIParser.instance.GetText("Character Paths").Text = "Barbarian " + player.warriorLevel + " Assassin " + player.rangerLevel + " Shaman " + player.mageLevel;
		UIParser.instance.GetText("Character XP").Text = "XP " + player.experience + " / " + player.nextLevel;
		UIParser.instance.GetText("Character HP").Text = "HP " + sheet.GetHP() + " / " + sheet.hitpoints + " Mana " + sheet.mana;
		UIParser.instance.GetText("Character Gold").Text = "Gold " + player.gold;
		UIParser.instance.GetText("Character Dice").Text = dice;
		UIParser.instance.GetText("Character Power").Text = power;
		// Armor and toughness are read for melee attacks only.
		UIParser.instance.GetText("Character Defense").Text = "Armor " + sheet.GetArmorValue(AttackType.Melee) + " Toughness " + sheet.GetToughness(AttackType.Melee)
			+ " Deflection " + sheet.GetDeflection() + " Magic Resistance " + sheet.GetMagicResistance();
	}
}
