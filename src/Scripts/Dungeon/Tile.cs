/*
 * Holds a dungeon grid tile's state: position, passability flags, an optional map event and a
 * child trap. Until Create looks the trap up, trap calls do nothing. Round, turn and combat calls
 * are forwarded to the trap. RunEvent stores the entity so EventDone can end its turn.
 */
using UnityEngine;

public class Tile : MonoBehaviour {
	public int id;
	private int _x;
	public int x {
		get { return _x; }
	}
	private int _y;
	public int y {
		get { return _y; }
	}

	public bool seeThrough = true;

	public bool shootThrough = true;
	public bool walkable;
	public MapEvent mapEvent;
	
	public bool hasDoor;
	public bool eventDisposed;
	private MapEntity eventEntity;
	public bool hasExit;
	public float height;

	private Trap trap;
	public bool HasTrap() {
		return trap != null;
	}

	public Trap GetTrap() {
		return trap;
	}

	public bool IsTrapActive() {
		if (trap != null && !trap.disabled)
			return true;
		return false;
	}

	public string flag;

	public void SetPosition(int x, int y) {
		_x = x;
		_y = y;
	}

	public void EventDone() {
		if (mapEvent.disposable)
			eventDisposed = true;
		eventEntity.EndTurn();
	}

	public void RoundStart() {
		if (trap != null) {
			trap.RoundStart();
		}
	}
	public void EnterCombat() {
		// Traps active outside combat keep their state; others are switched on only during combat.
		if (trap != null && !trap.activeOutsideCombat)
			trap.SetActive(true);
	}

	public void EndCombat() {
		if (trap != null && !trap.activeOutsideCombat)
			trap.SetActive(false);
	}

	public void Create() {
		trap = (Trap)GetComponentInChildren(typeof(Trap));
	}

	public void TurnStart(MapEntity entity) {
		if (trap != null)
			trap.Launch(entity);
	}

	public bool RunEvent(MapEntity entity) {
		// Disposable events are skipped after they complete once.
		if (mapEvent == null || eventDisposed)
			return false;
		eventEntity = entity;
		return mapEvent.Check(entity, EventDone);
	}

}
