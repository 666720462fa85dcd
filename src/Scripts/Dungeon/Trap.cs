using UnityEngine;

// A trap under a tile: while active it hurts whoever ends a turn on it. Traps not active outside combat are switched by the tile as combat starts and ends
public class Trap : MonoBehaviour
{
	public string trapId = "";
	public bool disabled;
	public bool activeOutsideCombat;
	public int damage = 10;
	public int togglePeriod;	// rounds between switches in combat, 0 for none

	private int rounds;

	public void Launch(MapEntity entity)
	{
		if (disabled)
		{
			return;
		}
		Debug.Log("Trap " + trapId + " hits " + entity.name);
		entity.characterSheet.OnAttack(null, AttackType.Melee, 0, damage, 0, null);
	}

	public void RoundStart()
	{
		if (togglePeriod > 0 && ++rounds % togglePeriod == 0)
		{
			Toggle();
		}
	}

	public void SetActive(bool active)
	{
		disabled = !active;
		Debug.Log("Trap " + trapId + (active ? " on" : " off"));
	}

	public void Toggle()
	{
		SetActive(disabled);
	}
}
