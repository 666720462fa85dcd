/*
 * Condition that scans Meta's unlocked city list for the level name, trimming whitespace on both
 * sides; invert flips the answer.
 */
using UnityEngine;

[AddComponentMenu("Conditions/Is Unlocked")]
public class IsUnlocked : MapCondition
{
	public string level;
	public bool invert;
	
	public override bool Check (MapEntity entity)
	{
		string[] unlocked = Meta.GetUnlockedCities();
		
		foreach(string s in unlocked)
		{
			if(s.Trim() == level.Trim())
			{
				return !invert;
			}
		}
		
		return invert;
	}
}
