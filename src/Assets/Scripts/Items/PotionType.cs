/*
 * Potion kinds; an unset PotionType defaults to Healing, value zero.
 */
using UnityEngine;


    public enum PotionType {
        Healing,
        Mana
    }
