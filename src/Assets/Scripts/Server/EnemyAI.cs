/*
 * Drives a turn-based enemy on a tile map. Each turn RunTurn calls AITurn, which branches on the
 * AI mode: wandering, waiting, patrolling waypoints or chasing. Chase turns go through
 * FindSuitableAction, which picks a talent, a melee hit, a ranged shot, a rest, a teleport or a
 * single path step. Noticing the player switches the mode to Chase, and the tactic then moves
 * between Chase, Evade and Return based on health and on distance from the spawn tile. Turns
 * finish in EndTurn, which gives a sprinting enemy one extra AITurn, while a save string carries
 * mode, aggro, facing and spawn across loads.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MapEntity))]
public class EnemyAI : EntityController, Savable
{
	public enum AIMode {
		Wander,
		Chase,
		Wait,
		Waypoints
	}
	public enum Tactic {
		Chase,
		Evade,
		Return,
		NeverMove
	}

	public bool neverReturn;
	public enum Direction {
		Right,
		Up,
		Down,
		Left
	}
	/// <summary>
	/// Unit grid steps in the same order as Direction, so (int)lookAt indexes them: Right gives
	/// (1,0), Up (0,1), Down (0,-1) and Left (-1,0).
	/// </summary>
	private Vector2[] positions = new Vector2[]{
		new Vector2(1,0),
		new Vector2(0,1),
		new Vector2(0,-1),
		new Vector2(-1,0)
	};
	public Direction lookAt;
	/// <summary>
	/// Current facing and step; wandering moves by it each turn and waypoint walking rewrites it to
	/// point at the next path tile.
	/// </summary>
	private Vector2 direction;
	private MapEntity _player;
	private bool deathEventWaiting;
	public bool noHealthBars;
	public bool sprint;
	public bool immobile;
	public bool boss;
	public Rect bossPlaqueUV;
	public float evadeThreshold;
	public Tactic myTactic;
	public Transform[] waypoints;
	public Texture2D healthBarBase;
	public AIMode startingMode;

	private BarLogic hpBar;
	private AIMode currentMode;
	private bool firstTalentUsed;
	private int turnsWithoutLOS;
	private bool playerSpotted;
	/// <summary>
	/// Anchor for the leash: IsWithinRange measures from here and Return paths lead back here.
	/// OnStart sets it only for entities not loaded from a save, because loading restores it.
	/// </summary>
	private Vector2 startPosition;
	public Loot myLoot;
	public Item agroItem;
	public int agroLimit;
	public ItemSlot agroItemSlot;
	public string agroString;
	public MapEvent deathEvent;
	public MapEvent noticeEvent;
	public float restProbability;
	public bool healer;
	/// <summary>
	/// Cached tile path shared by waypoint, chase and return movement; stepping starts at pathIndex
	/// 1, so index 0 is treated as the current tile.
	/// </summary>
	private Vector2[] path;
	private int pathIndex;
	public bool dontHitFirst;
	public bool executeDeathEventImmediately;
	public bool rangedOnly;
	public bool aBitDaft;
	public bool useFirstTalentOnlyOnce;
	private bool executeDeathEvent;

	private int agro;
	private int currentWaypoint;
	private bool dead;
	private TalentLogic talents;
	/// <summary>
	/// Cleared at the start of each RunTurn so EndTurn grants at most one extra AITurn per turn
	/// when sprint is set.
	/// </summary>
	private bool sprinted;
	/// <summary>
	/// Chase reuses the cached path only while the player is still on this tile; any player move
	/// forces a re-plan.
	/// </summary>
	private Vector2 lastPlayerPosition;
	public bool summoner;
	public int enemyRange = 6;
	public int xpReward = 5;
	public float useTalentProbability = 1.0f;
	public float useRangedProbability = 1.0f;

	/// <summary>
	/// Caches the player's entity the first time PlayerLogic exists; until then callers get null,
	/// and AITurn and FindSuitableAction check for it.
	/// </summary>
	private MapEntity player {
		get {
			if (_player == null && PlayerLogic.Instance != null) {
				_player = PlayerLogic.Instance.entity;
			}
			return _player;
		}
	}


	protected override void OnAwake() {
		currentWaypoint = 0;
		currentMode = startingMode;
		turnsWithoutLOS = 0;
		agro = 0;
	}

	/// <summary>
	/// Being hit clears dontHitFirst so the enemy will fight back, and forces Chase. If a notice
	/// event exists and its Check returns true, EndTurn is its completion callback; otherwise all
	/// active enemies are alerted directly.
	/// </summary>
	public override void OnHit(MapEntity attacker) {
		dontHitFirst = false;
		NoticePlayer();
		if (noticeEvent == null || !noticeEvent.Check(myEntity, new MapEvent.EventDone(EndTurn))) {
			EntitiesLogic.Instance.NotifyActiveEnemies();
		}
	}

	public override bool UseNeutralIdle() {
		return !(currentMode == AIMode.Chase);
	}

	public void CreateHealthBar() {
		hpBar = GUILogic.instance.CreateHealthBar(myEntity, boss, bossPlaqueUV);
	}

	/// <summary>
	/// Dead entities skip all setup, including the health bar and the pre-turn listener that clears
	/// playerSpotted before each turn.
	/// </summary>
	public override void OnStart() {
		if (!myEntity.isAlive) { return; }
		if (!myEntity.wasLoaded) {
			startPosition = myEntity.Position;
		}
		talents = (TalentLogic)GetComponent(typeof(TalentLogic));
		if (hpBar == null && !noHealthBars) {
			hpBar = GUILogic.instance.CreateHealthBar(myEntity, false, bossPlaqueUV);
		}
		ControlLogic.Instance.AddPreTurnListener(new ControlLogic.PreTurnAction(OnPreTurn));
		direction = positions[(int)lookAt];
		myEntity.TurnTo(direction);
	}

	virtual public void OnSave(System.Collections.Hashtable data) { }
	virtual public void OnLoad(System.Collections.Hashtable data) { }
	/// <summary>
	/// Only the "XP" name is recognised and other pairs are ignored; values must be at least as
	/// long as names, and the XP value must parse as an int.
	/// </summary>
	public void FromArray(string[] names, string[] values) {
		for (int i = 0; i < names.Length; i++) {
			string name = names[i];
			string value = values[i];
			switch (name) {
				case "XP": xpReward = int.Parse(value); break;
			}
		}
	}

	public override void UpdateHP(float amount) {
		// The early return applies only when no bar exists, bars are disabled and the entity is
		// not of type Enemy, so Enemy entities get a bar created on demand even with noHealthBars
		// set.
		if (!myEntity.isAlive || (hpBar == null && noHealthBars && myEntity.type != EntityType.Enemy)) {
			return;
		}
		if (hpBar == null) {
			hpBar = GUILogic.instance.CreateHealthBar(myEntity, boss, bossPlaqueUV);
		}
		hpBar.SetValue(amount);
	}

	public void RemoveHPBar() {
		if (hpBar != null) {
			hpBar.Remove();
		}
	}

	public void OnKilled() {
		Collider col = GetComponent<Collider>();
		if (col != null) {
			GameObject.Destroy(col);
		}
		// The death sound plays only when the character sheet's hitpointThreshold is 0.
		if (myEntity.characterSheet.hitpointThreshold == 0) {
			myEntity.PlaySound("death");
		}
		if (myLoot != null) {
			myLoot.CollectLoot();
		}
		// Summoned entities give no XP.
		if (!myEntity.summoned && xpReward > 0) {
			PlayerLogic.Instance.AwardXP(xpReward);
			Floaters.instance.Create("+" + xpReward + " XP", GUILogic.GetColour(Colours.EXP));
		}
		dead = true;
		// The death event either runs now, with DeathEventDone advancing the global turn, or is
		// deferred to this entity's next AITurn through executeDeathEvent.
		if (deathEvent != null) {
			deathEventWaiting = true;
			if (executeDeathEventImmediately) {
				Debug.Log("running event " + deathEvent);
				deathEvent.Check(myEntity, new MapEvent.EventDone(DeathEventDone));
			} else {
				executeDeathEvent = true;
			}
		}
		// A summoner's death kills every summoned entity returned by GetAll, not only ones it
		// summoned.
		if (summoner) {
			foreach (MapEntity e in EntitiesLogic.Instance.GetAll()) {
				if (e.summoned) {
					e.Die();
				}
			}
		}
		
	}

	/// <summary>
	/// Completion callback for an immediately run death event; it advances the global turn on the
	/// dead enemy's behalf.
	/// </summary>
	public void DeathEventDone() {
		deathEventWaiting = false;
		EntitiesLogic.Instance.NextTurn();
	}

	public void OnPreTurn() {
		if (playerSpotted) {
			playerSpotted = false;
		}	
	}

	/// <summary>
	/// LoadFromString reads these entries back by comparing their text, such as "Right", "Chase",
	/// "False" and "True". startPosition is written as "x, y" for ParseCoords, and OnSave runs last
	/// so an override can add keys.
	/// </summary>
	virtual public string GetSaveString(){
		System.Collections.Hashtable data = new System.Collections.Hashtable();
		data.Add("lookAt", lookAt);
		data.Add("direction", direction);
		data.Add("currentMode", currentMode.ToString());
		data.Add("turnsWithoutLOS", turnsWithoutLOS);
		data.Add("playerSpotted", playerSpotted);
		data.Add("agro", agro);
		data.Add("dontHitFirst", dontHitFirst);
		data.Add("deathEventWaiting", deathEventWaiting.ToString());
		data.Add("currentWaypoint", currentWaypoint);
		data.Add("startPosition", startPosition.x + ", " + startPosition.y);
		OnSave(data);
		return Toolbox.ConvertToString("Component", data);
	}

	public void Aggrevate() {
		currentMode = AIMode.Chase;
		myEntity.GoIdle();
	}

	public void LoadFromString(string saveString){
		System.Collections.Hashtable data = Toolbox.ParseString(saveString, Toolbox.ParseOptions.ParseComponent);
		// The component's data sits under the "EnemyAI" key, the same name GetID returns.
		if (data["EnemyAI"] != null) {
			System.Collections.Hashtable loadedData = Toolbox.ParseString(data["EnemyAI"].ToString(), Toolbox.ParseOptions.ParseComponent);
			turnsWithoutLOS = Toolbox.Parse(loadedData["turnsWithoutLOS"]);
			agro = Toolbox.Parse(loadedData["agro"]);
			string l = loadedData["lookAt"].ToString();
			if (l == "Right") { lookAt = Direction.Right; }
			if (l == "Left") { lookAt = Direction.Left; }
			if (l == "Up") { lookAt = Direction.Up; }
			if (l == "Down") { lookAt = Direction.Down; }
			string md = loadedData["currentMode"].ToString();
			if (md == "Wander") { currentMode = AIMode.Wander; }
			if (md == "Chase") { currentMode = AIMode.Chase; }
			if (md == "Wait") { currentMode = AIMode.Wait; }
			if (md == "Waypoints") { currentMode = AIMode.Waypoints; }
			string ps = loadedData["playerSpotted"].ToString();
			// Any text other than "False" becomes true, and the same holds for dontHitFirst below.
			if (ps == "False") { playerSpotted = false; } else {playerSpotted = true;}
			string df = loadedData["dontHitFirst"].ToString();
			if (df == "False") { dontHitFirst = false;} else {dontHitFirst = true;}

			// Facing is re-applied from the restored lookAt through the positions table.
			myEntity.GoIdle();
			direction = positions[(int)lookAt];
			myEntity.TurnTo(direction);
			// When these keys are absent, currentWaypoint keeps its current value and
			// startPosition falls back to the entity's current position.
			if (loadedData["currentWaypoint"] != null) {
				currentWaypoint = int.Parse(loadedData["currentWaypoint"].ToString());
			}
			if (loadedData["startPosition"] != null) {
				startPosition = Toolbox.ParseCoords(loadedData["startPosition"].ToString());
			} else {
				startPosition = myEntity.Position;
			}
			OnLoad(loadedData);
			// An enemy saved while its death event was still pending is killed on load instead of
			// being restored alive.
			string deathEval = loadedData["deathEventWaiting"].ToString();
			if (deathEval == "True") {
				myEntity.Die();
			}
		}
	}
	public override void SetDirection(Vector2 direction){
		this.direction = direction;
	}

	public string GetID() {
		return ("EnemyAI");
	}


	private void AttackPlayer() {
		myEntity.Attack(player, AttackType.Melee);
	}

	private void ShootPlayer() {
		myEntity.Attack(player, AttackType.Ranged);
	}

	public void NoticePlayer() {
		if (currentMode == AIMode.Chase) {
			return;
		}
		myEntity.ShowNotification(GUILogic.instance.noticePrefab, 4.0f);
		myEntity.PlaySound("enemy");
		playerSpotted = true;
		currentMode = AIMode.Chase;
		turnsWithoutLOS = 0;
		myEntity.GoIdle();
	}

	public override void RunTurn() {
		sprinted = false;
		AITurn();
	}

	protected virtual void AITurn() {
		// The deferred death event runs on this entity's next turn. Destroying the component stops
		// its further AI turns, and the event's completion callback advances the global turn.
		if (executeDeathEvent) {
			Destroy(this);
			deathEvent.Check(myEntity, new MapEvent.EventDone(EntitiesLogic.Instance.NextTurn));
			return;
		}
		if (dead) { EndTurn(); return; }
		if (immobile) {
			EndTurn();
			return;
		}
		myEntity.TurnTo(direction);
		switch (currentMode) {
			case AIMode.Wander:
			case AIMode.Wait:
				// && binds tighter than ||, so adjacency alone triggers a notice. Otherwise the
				// player must be in line of sight, inside a 120-degree cone measured from
				// -direction, and less than 8 units away.
				if (player != null && myEntity.HasLOSTo(player) && myEntity.IsWithinAngle(-direction, 120, player) && Vector2.Distance(myEntity.Position, player.Position) < 8
					|| myEntity.IsAdjacentTo(player)) {
					NoticePlayer();
					EntitiesLogic.Instance.NotifyActiveEnemies();
					if (noticeEvent == null || !noticeEvent.Check(myEntity, new MapEvent.EventDone(EndTurn))) {
						FindSuitableAction();
					}
				} else if (currentMode != AIMode.Wait) {
					// A wanderer keeps walking straight until blocked; Wait mode instead ends the
					// turn in place.
					if (myEntity.CanMoveTo(direction)) {																		
						if (!myEntity.Move(direction)) {
							EndTurn();
						}
					} else {
						// When blocked, it finds the current facing's index and steps through the
						// table in a random sense, wrapping at both ends. For example, Up (1) with
						// delta -1 tries Right (0), Left (3), Down (2), then Up again, so a fully
						// boxed-in enemy keeps its facing.
						int facing = 0;
						for (int i = 0; i < positions.Length; i++) {
							if (direction == positions[i]) {
								facing = i;
								break;
							}
						}
						int delta = 1;
						if (Random.Range(0,2) > 0) {
							delta = -1;
						}
						for (int i = 0; i < positions.Length; i++) {
							facing += delta;
							if (facing >= positions.Length) {
								facing = 0;
							}
							if (facing < 0) {
								facing = positions.Length - 1;
							}
							if (myEntity.CanMoveTo(positions[facing])) {
								break;
							}
						}
						direction = positions[facing];
						if (!myEntity.Move(direction)) {
							EndTurn();
						}
					}
				} else {
					EndTurn();
				}
				break;
			case AIMode.Waypoints:
				// Patrol sight is stricter: a stealthed player is ignored and the cone is 80
				// degrees, with no distance cap. Adjacency still overrides everything, and
				// noticing only ends the turn instead of acting.
				if (player != null && 
					(!player.inStealth &&
					myEntity.HasLOSTo(player) && 
					myEntity.IsWithinAngle(-direction, 80, player))
					|| myEntity.IsAdjacentTo(player)) {
					NoticePlayer();
					EntitiesLogic.Instance.NotifyActiveEnemies();
					if (noticeEvent == null || !noticeEvent.Check(myEntity, new MapEvent.EventDone(EndTurn))) {
						EndTurn();
					}
				} else {
					Tile waypoint = TilemapLogic.Instance.GetTileAt(TilemapLogic.Instance.GetWorldToMapPosition(waypoints[currentWaypoint].position));
					if (path == null) {
						path = TilemapLogic.Instance.FindPath(myEntity.Position, new Vector2(waypoint.x, waypoint.y));
						pathIndex = 1;
					}
					// At the end of the path it advances to the next waypoint, wrapping after the
					// last, and plans afresh from the current tile.
					if (path != null && pathIndex >= path.Length) {
						currentWaypoint++;
						if (currentWaypoint >= waypoints.Length) {
							currentWaypoint = 0;
						}
						waypoint = TilemapLogic.Instance.GetTileAt(TilemapLogic.Instance.GetWorldToMapPosition(waypoints[currentWaypoint].position));
						path = TilemapLogic.Instance.FindPath(myEntity.Position, new Vector2(waypoint.x, waypoint.y));
						pathIndex = 1;
					}
					// pathIndex is post-incremented, so a failed move decrements it back and the
					// same step is retried next turn.
					if (path == null || !myEntity.MoveTo(path[pathIndex++])) {
						pathIndex--;
						Debug.Log("Path was blocked");
						EndTurn();
					} else {
						// Face the following tile so the patrol's view cone points along the
						// route.
						if (pathIndex < path.Length) {
							direction = path[pathIndex] - myEntity.Position;
						}
					}	
				}
				break;
			case AIMode.Chase:
				FindSuitableAction();
				break;
		}
	}

	/// <summary>
	/// Collects the options first, then acts in priority order: a talent (by chance), melee, a
	/// ranged shot, a rest when mana is below 5, a teleport, a path step, and otherwise a rest.
	/// </summary>
	public virtual void FindSuitableAction() {
		if (mySheet.HasState(CharacterState.Stunned)) {
			EndTurn();
			return;
		}
		if (player == null) {
			EndTurn();
			return;
		}

		bool useItem = false;
		ArrayList usableTalents = new ArrayList();
		MapEntity target = null;
		if (talents != null) {
			// Boost talents are skipped. "Healer" targets the monster with the least health,
			// untargeted talents must be usable on self, and targeted ones are offered only if the
			// player lacks a state named after the talent.
			foreach (Talent t in talents) {
				if (t == null) {
					continue;
				}
				if (t.isBoost) {
					continue;
				}
				if (t.name == "Healer") {
					MapEntity me = EntitiesLogic.Instance.FindMonsterWithLeastHealth();
					if (me != null && t.CanBeUsed(me)) {
						target = me;
						usableTalents.Add(t);
					}
				} else {
					if (!t.isTargeted && t.CanBeUsed(myEntity)) {
						usableTalents.Add(t);
					} else if (t.CanBeUsed(player) && !player.characterSheet.HasState(t.name)) {
						usableTalents.Add(t);
					}
				}
			}
			if (usableTalents.Count > 0) {
				useItem = true;
			}
		}
		// This gives hysteresis. With threshold 0.3, Chase at 0.25 HP becomes Evade and stays
		// Evade until HP rises above 0.3. Any non-Chase tactic, Return included, becomes Chase
		// once HP is above the threshold.
		if (evadeThreshold > 0) {
			if (myTactic == Tactic.Chase && mySheet.GetProportionalHP() < evadeThreshold) {
				myTactic = Tactic.Evade;
			} else if (mySheet.GetProportionalHP() > evadeThreshold) {
				myTactic = Tactic.Chase;
			}
		}
		bool evade = (myTactic == Tactic.Evade);

		bool attacked = false;
		bool shoot = false;
		if (myEntity.CanShoot(player)) {
			shoot = true;
		}
		bool move = false;

		bool sprintTeleport = false;
		// A teleport is allowed only when the enemy can move, is more than 2 tiles from the
		// player, and the player is within enemyRange of the spawn tile.
		if (mySheet.CanMove() && TilemapLogic.Instance.DistanceBetween(myEntity.Position, player.Position, true) > 2 && TilemapLogic.Instance.DistanceBetween(startPosition, player.Position, true) < enemyRange) {
			sprintTeleport = true;
		}

		Vector2 target_position = myEntity.Position;
		bool pathStep = false;
		if (myEntity.CanMove()) {
			if (evade) {
				// Evading flees only when the player is closer than 3 units, taking the in-range
				// neighbour tile farthest from the player; on a tie the earlier entry in positions
				// wins.
				if (Vector2.Distance(myEntity.Position, player.Position) < 3) {
					ArrayList possible = new ArrayList();
					foreach (Vector2 V in positions) {
						Vector2 potential = myEntity.Position + V;
						if (myEntity.CanMoveTo(V) && IsWithinRange(potential)) {
							possible.Add(potential);
						}
					}
					if (possible.Count > 0) {
						Vector2 best = (Vector2)possible[0];
						for (int i = 0; i < possible.Count; i++) {
							if (Vector2.Distance((Vector2)possible[i], player.Position) > Vector2.Distance(best, player.Position)) {
								best = (Vector2)possible[i];
							}
						}
						move = true;
						target_position = best;
					}
				}
			} else {
				if (myTactic == Tactic.Return) {
					// Return follows the cached path home; near its end it resumes the chase if
					// the player is back within range, or else falls back to startingMode.
					if (path != null && pathIndex < path.Length && myEntity.CanMoveTo(path[pathIndex] - myEntity.Position)) {
						target_position = path[pathIndex];
						pathStep = true;
						move = true;
					} else {
						if (path != null && pathIndex >= path.Length - 1) {
							if (IsWithinRange(PlayerLogic.Instance.entity.Position)) {
								myTactic = Tactic.Chase;
							} else {
								currentMode = startingMode;
							}
						} else {
							path = TilemapLogic.Instance.FindPath(myEntity.Position, startPosition, true);
							if (path == null) {
								path = TilemapLogic.Instance.FindPath(myEntity.Position, startPosition, false);
							}

							pathIndex = 1;
							if (path != null && path.Length > 1 && myEntity.CanMoveTo(path[pathIndex] - myEntity.Position)) {
								move = true;
								pathStep = true;
								target_position = path[pathIndex];
							}
						}
					}
				} else if (myTactic == Tactic.Chase) {
					// The cached path is reused only if the player has not moved and the next tile
					// is free and within range. Otherwise the path is re-planned, first with the
					// true flag and then with false if that gives null.
					if (path != null && player.Position == lastPlayerPosition && pathIndex < path.Length && myEntity.CanMoveTo(path[pathIndex] - myEntity.Position) && IsWithinRange(path[pathIndex])) {
						Debug.Log(name + ": Moving with path");
						target_position = path[pathIndex];
						pathStep = true;
						move = true;
					} else {
						path = TilemapLogic.Instance.FindPath(myEntity.Position, PlayerLogic.Instance.entity.Position, true);
						if (path == null) {
							Debug.Log("Path == null");
							path = TilemapLogic.Instance.FindPath(myEntity.Position, PlayerLogic.Instance.entity.Position, false);
						}

						pathIndex = 1;
						lastPlayerPosition = player.Position;
						if (path != null && myEntity.CanMoveTo(path[pathIndex] - myEntity.Position) && IsWithinRange(path[pathIndex])) {
							move = true;
							pathStep = true;
							target_position = path[pathIndex];
						}
					}
				}
			}
		}

		// Leash: with nothing to shoot or cast and the player out of range of the spawn tile, the
		// chase stops. The tactic becomes Return unless neverReturn is set, and dropping the path
		// makes Return plan toward startPosition.
		if (!shoot && !useItem && !IsWithinRange(PlayerLogic.Instance.entity.Position) && myTactic == Tactic.Chase) {
			if (!neverReturn) {
				myTactic = Tactic.Return;
			}
			path = null;
			move = false;
		}

		bool evading = false;
		if (move && evade) {
			evading = true;
		}

		bool useMelee = false;
		// Melee needs adjacency, a positive melee combat value, and no evading move this turn.
		if (myEntity.CanAttack() && myEntity.IsAdjacentTo(player) && !evading && mySheet.GetCombatValue(AttackType.Melee, true, null) > 0) {
			useMelee = true;
		}

		// A talent without dontEndTurn ends the method here and leaves ending the turn to the
		// talent; with dontEndTurn set, the enemy still takes another action below.
		if (useItem && Random.value < useTalentProbability) {
			Talent talent = (Talent)usableTalents[Random.Range(0, usableTalents.Count)];
			if (!talent.isTargeted) {
				target = myEntity;
			} else if (talent.name != "Healer") {
				target = PlayerLogic.Instance.entity;
			}
			talent.Activate(target);
			if (!talent.dontEndTurn) {
				return;
			}
		}
		if (useMelee && myEntity.CanAttack() && !rangedOnly) {
			// With dontHitFirst set, an adjacent enemy only waits, until OnHit clears the flag.
			if (dontHitFirst) {
				EndTurn();
			} else {
				AttackPlayer();
			}
		} else if (shoot && myEntity.CanShoot(player) && Random.value < useRangedProbability) {
			ShootPlayer();
		} else if (mySheet.mana < 5 && Random.value < restProbability) {
			mySheet.Rest(false);
			EndTurn();
		} else {
			if (sprintTeleport && Random.value < teleportProbability) {
				StartCoroutine(Teleport());
			} else if (move) {
				// A path step advances pathIndex and drops the path once it has been used up.
				myEntity.MoveTo(target_position);
				if (pathStep) {
					pathIndex++;
					if (pathIndex == path.Length) {
						path = null;
					}
				}
			} else {
				mySheet.Rest(false);
				EndTurn();
			}
		}
	}

	/// <summary>
	/// Straight-line distance from the spawn tile, strictly less than enemyRange. With range 6 and
	/// spawn (0,0), (3,5) is about 5.83 away and counts as in range, while (6,0) does not.
	/// </summary>
	public bool IsWithinRange(Vector2 position) {
		return Vector2.Distance(startPosition, position) < enemyRange;
	}

	public float teleportProbability;
	public ParticleEmitter teleportParticles;
	
	/// <summary>
	/// Picks a walkable, unoccupied tile next to the player, and the last qualifying entry in
	/// positions wins. It shows particles for a second, hides the entity while sliding it over
	/// about a second, reappears, waits another second, then commits the map position. EndTurn runs
	/// even when no tile was found.
	/// </summary>
	public IEnumerator Teleport() {
		Vector2 targetPoint = Vector2.zero;
		bool foundPos = false;
		foreach (Vector2 dir in positions) {
			Vector2 pos = dir + PlayerLogic.Instance.entity.Position;
			if (TilemapLogic.Instance.IsWalkable(pos) && EntitiesLogic.Instance.IsFree(pos) && TilemapLogic.Instance.DistanceBetween(myEntity.Position, pos, true) != -1) {
				targetPoint = pos;
				foundPos = true;
			}
		}
		if (foundPos && TilemapLogic.Instance.DistanceBetween(myEntity.Position, targetPoint, true) != -1) {
				Vector3 start = transform.position;
				// The half-unit lift applies only during the slide; y is zeroed on landing.
				Vector3 end = TilemapLogic.Instance.GetWorldPosition(targetPoint) + new Vector3(0f, 0.5f, 0f);

				ParticleEmitter emitter = (ParticleEmitter)GameObject.Instantiate(teleportParticles, transform.position + new Vector3(0,0.5f,0), Quaternion.identity);
			emitter.emit = true;
			yield return new WaitForSeconds(1);
			myEntity.SetVisibleRecursively(false);
			float t = 0;
			while (t < 1) {
				emitter.transform.position = Vector3.Lerp(start, end, t);
				transform.position = Vector3.Lerp(start, end, t);
				yield return null;
				t += Time.deltaTime;
			}
			end.y = 0;
			transform.position = end;
			emitter.transform.position = transform.position;
			myEntity.SetVisibleRecursively(true);
			emitter.emit = false;
			yield return new WaitForSeconds(1);
			GameObject.Destroy(emitter.gameObject);
			myEntity.SetPosition(targetPoint);
		}
		EndTurn();
	}

	/// <summary>
	/// Vector2.zero is the result when the given tile is not walkable or not free.
	/// </summary>
	public Vector2 FindFreePositionAround(Vector2 orig, Vector2 position) {
		Vector2 p1 = position;
		if (TilemapLogic.Instance.IsWalkable(p1) && EntitiesLogic.Instance.IsFree(p1)) {
			return p1;
		}
		return Vector2.zero;
	}

	/// <summary>
	/// With sprint set, the first EndTurn in a turn runs another AITurn instead of passing control,
	/// and the second EndTurn passes to the base.
	/// </summary>
	protected override void EndTurn() {
		if (sprint && !sprinted) {
			sprinted = true;
			AITurn();
		} else {
			base.EndTurn();
		}
	}
}
