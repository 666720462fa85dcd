/*
 * Applies a potion to a character sheet by its type.
 */
using UnityEngine;

public class Potion : Item {
    public PotionType type;
    public int amount;

    public void Consume(CharacterSheet target) {
        switch (type) {
            case PotionType.Healing:
				// Heals half of target.hitpoints, or all of it with double efficiency: 40 gives 20
				// or 40.
				target.RecoverHP((int) (target.hitpoints * (target.HasDoubleHealthEfficiency() ? 1f : 0.5f)));
            break;

            case PotionType.Mana:
                target.RecoverMana(amount);
            break;
        }
    }
}
