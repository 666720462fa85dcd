using UnityEngine;

// A trap under a tile: while active it hurts whoever ends a turn on it; the tile switches those not active outside combat
public class Trap : MonoBehaviour
{
	public string trapId = "";
	public bool disabled;
	public bool activeOutsideCombat;
	public int damage = 10;

	public void Launch(MapEntity entity)
	{
		if (disabled)
		{
			return;
		}
		Debug.Log("Trap " + trapId + " hits " + entity.name);
		entity.characterSheet.OnAttack(null, AttackType.Melee, 0, damage, 0, null);
	}

	// The tile calls it every combat round; a trap acts on turns (Launch), not rounds
	public void RoundStart()
	{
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
