/*
 * Maps game values to colours set on the component: item rarities and attack types index their own
 * arrays, and the integer constants below index colours built from the named fields.
 * GetColour(int) builds that array on first use, in the constants' order, and keeps it, so changes
 * to the named fields after that call are not seen. Ids outside 0 to 11 return white.
 */
using UnityEngine;

public class Colours : MonoBehaviour
{
    /// <summary>
    /// Each constant is an index into the array built in GetColour(int), so it must match the order
    /// of the fields listed there.
    /// </summary>
    public const int EXP = 0;
    public const int LEVEL_UP = 1;
    public const int QUEST = 2;
    public const int DAMAGE = 3;
    public const int BLUEPRINT = 4;
    public const int GOLD = 5;
    public const int MANA = 6;
    public const int RESOURCES = 7;
    public const int HEAL = 8;
    public const int LOCATION = 9;
    public const int BOSS = 10;
    public const int CRITICAL = 11;

    private int maxColours = 12;

    public Color experience, levelUp, quest, damage, blueprint, gold, mana, resources, heal, location, boss, critical;
    public Color[] itemColours;
    public Color[] attackTypeColours;

    private Color[] colours;

    public Color[] terms;

    void Start()
    {

    }

    void Update()
    {

    }

    public Color GetColour(Item item)
    {
        // The rarity's integer value indexes itemColours directly, so the array needs one entry
        // per rarity in enum order; there is no bounds check, unlike GetColour(int).
        return itemColours[(int)item.rarity];
    }

    public Color GetColour(AttackType attackType)
    {
        return attackTypeColours[(int)attackType];
    }

    public Color GetColour(int id)
    {
        if(colours == null || colours.Length < maxColours)
        {
            colours = new Color[]{
                experience,
                levelUp,
                quest,
                damage,
                blueprint,
                gold,
                mana,
                resources,
                heal,
                location,
                boss,
                critical
            };
        }

        // For example, an id of 12 or -1 returns white instead of throwing.
        if (id < 0 || id >= maxColours)
            return Color.white;

        return colours[id];
    }
}
