/*
 * Runs one grid-based actor in a turn-based Unity scene: its map position, turns, tile-by-tile
 * movement, animations, casting visuals, buff visuals and save text. A turn goes RunTurn →
 * EntityController.RunTurn → EndTurn, and EndTurn either starts a granted extra turn or hands
 * control back to EntitiesLogic. Movement works in steps. Move claims the next tile at once,
 * Update interpolates the transform toward it, and MoveAlongPath feeds in the following path node
 * until the path ends. A single moveDoneCallback slot is shared by movement and one-shot
 * animations, and whichever finishes next consumes it, falling back to EndTurn. Awake and OnEnable
 * cache sibling components. Start registers non-player entities, lets saved state load, and then
 * settles the map position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapEntity : MonoBehaviour {

	/// <summary>
	/// Player entities get the low-HP warning, fog unveiling and tile events on arrival. Start
	/// skips registering them with EntitiesLogic.
	/// </summary>
	public EntityType type;
	/// <summary>
	/// Grid coordinate where y is the map's second axis (world z). Move updates it when a step
	/// begins, before the transform arrives there.
	/// </summary>
	private Vector2 mapPosition;
	public float fadeSpeed = 0.15f;
	/// <summary>
	/// Update multiplies Time.deltaTime by this to advance moveTime, so one tile step lasts 1/speed
	/// seconds (1/3 s at the 3.0 that Awake and OnEnable assign).
	/// </summary>
	public float speed = 5.0f;
	
	/// <summary>
	/// Bit flags combined into turnRestrictions. For example, NO_ATTACK | NO_MOVE = 3 blocks
	/// attacking and moving but still allows talents.
	/// </summary>
	public const int NO_ATTACK = 0x01;
	public const int NO_MOVE	= 0x02;
	public const int NO_TALENTS = 0x04;
	
	/// <summary>
	/// Set by RunTo. While set, each finished step calls Rest on the sheet, and the walk can be cut
	/// short by MovementInterrupted.
	/// </summary>
	private bool nonCombatRun;
	/// <summary>
	/// World position the current step heads to. previousPosition is where the step began, and
	/// moveTime is the 0..1 lerp factor between them.
	/// </summary>
	private Vector3 moveTarget;
	private Vector3 previousPosition;
	private float moveTime;
	
	public bool notAnimated;
	public MapEntity lastOpponent;

	public bool alwaysVisible;
	public string entityClass;
	public int hailTurns;
	
	/// <summary>
	/// Set when a one-shot animation starts. Update watches it to notice when the animation stops
	/// playing.
	/// </summary>
	private bool animationRunning;
	public const int ANIM_ATTACK1 = 0;
	public const int ANIM_ATTACK2 = 1;
	public const int ANIM_SHOOT = 2;
	
	/// <summary>
	/// True while a step or an action animation is in progress. Update clears it when either
	/// finishes.
	/// </summary>
	private bool acting;
	public bool dontDestroyOnDeath;
	public bool environmentalEntity;
	private CharacterSheet mySheet;
	private bool alive;
	/// <summary>
	/// Only a real change does anything. Stealth tints the material to half-transparent grey. If
	/// the renderer is not found yet, SetTexture and Start apply the tint later.
	/// </summary>
	public bool inStealth {
		get {
			return _inStealth;
		}
		set {
			if(value != _inStealth) {
				_inStealth = value;
				if(myRenderer != null) {
					if(value) {
						myRenderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
					} else {
						myRenderer.material.color = Color.white;
					}
				}
			}
		}
	}
	
	public static string[] soundNames = {
		"hit", "miss", "block", "death", "shoot"
	};
	
	public bool isAiming;
	public bool summoned;
	public bool notWalking;
	/// <summary>
	/// Set only when LoadFromString actually applies a save, not when the load is ignored.
	/// </summary>
	private bool _wasLoaded;
	public bool wasLoaded { get {
		return _wasLoaded;
	}}
	
	private TilemapLogic tilemap { get {
		return TilemapLogic.Instance;
	}}
	
	/// <summary>
	/// Set by the Position property and SetPosition. While it is false, Start and Position
	/// recompute mapPosition from the transform.
	/// </summary>
	private bool mapPositionInitialized;
	
	private Renderer myRenderer;
	public Renderer meshRenderer { get {
		return myRenderer;
	}}

	/// <summary>
	/// The player gets Meta's name plus a fixed surname. Others get the sheet's display name, or
	/// the GameObject name when there is no sheet or its display name is empty.
	/// </summary>
	public string dialogueName { get {
		if(type == EntityType.Player) { return Meta.GetPlayerName() + " Cristo"; }
		if(characterSheet == null || characterSheet.displayName == string.Empty) { return name; }
		return characterSheet.displayName;
	} }

	/// <summary>
	/// Tests the GameObject name rather than type. Non-player names come straight from
	/// characterSheet, so they need a CharacterSheet.
	/// </summary>
	public string GetName() {
		string displayed = string.Empty + Color.gray;
		if(name == "Player") {
			if(Meta.playerName == null || Meta.playerName == string.Empty) {
				displayed += "Rose";
			} else {
				displayed += Meta.playerName;
			}
		} else {
			displayed += characterSheet.displayName;
		}
		return displayed + Color.white;
	}

	public bool lastActionWasMove { get {
		return lastAction == ActionType.Move;
	}}

	public bool isInTurn { get {
		return inTurn;
	}}

	public bool isAlive { get {
		return alive;
	}}

	/// <summary>
	/// True while a step is being animated. GoIdle stays out of the way while it is set, and new
	/// paths wait for the current step to finish.
	/// </summary>
	private bool moveTargetSet;


	
	private DiceHolder diceHolder;

	public delegate void MoveDone();
	/// <summary>
	/// Single callback slot used by both movement and one-shot animations. Assigning it replaces
	/// any pending callback, and it is cleared when invoked.
	/// </summary>
	private MoveDone moveDoneCallback;

	/// <summary>
	/// When true, the end of the next animation keeps its final pose instead of returning to idle,
	/// and the flag is then cleared.
	/// </summary>
	private bool pauseAfterThis;
	
	public AudioClip[] sounds;
	
	private bool inTurn;


	private EntityController myController;
	/// <summary>
	/// Pending extra turns. EndTurn adds the talents' extras and spends one per extra turn.
	/// </summary>
	private int additionalTurns;
	public bool additionalTurnsGranted;
	/// <summary>
	/// Each RunTurn spends one of these and ends the turn at once.
	/// </summary>
	private int skippedTurns;
	/// <summary>
	/// When true, Move ignores whether the destination tile is occupied.
	/// </summary>
	private bool ignoreEntities;
	/// <summary>
	/// One-shot flag: the next LoadFromString returns without applying anything.
	/// </summary>
	private bool ignoreNextLoad;
	public bool cutsceneNPC;
	
	private ActionType lastAction;
	public bool noConcurrentMovement;
	
	public TalentLogic talents;

	private Vector2[] path;
	/// <summary>
	/// Restriction bits for the current and pending extra turns. EndTurn clears them once no extra
	/// turns remain.
	/// </summary>
	private int turnRestrictions;
	/// <summary>
	/// Index of the next node to step to. It starts at 1, so path[0] is treated as the starting
	/// tile and never stepped to.
	/// </summary>
	private int currentPathNode;
	/// <summary>
	/// Set in Start so that the first RunTurn runs the event of the tile the entity starts on.
	/// </summary>
	private bool firstTurn;
	public MagicCircle currentCircle;
	public AudioClip walkclip;

	/// <summary>
	/// Caches sibling components, any of which may be absent. step drives the alternation of the
	/// two footstep clips in Move.
	/// </summary>
	public void Awake() {
		alreadyLoaded = false;
		step = 0;
		talents = (TalentLogic)GetComponent(typeof(TalentLogic));
		diceHolder = (DiceHolder)GetComponent(typeof(DiceHolder));
		mySheet = (CharacterSheet)GetComponent(typeof(CharacterSheet));
		myController = (EntityController)GetComponent(typeof(EntityController));
		speed = 3.0f;
		alive = true;
	}
	
	private bool alreadyLoaded;
	private int step;

	/// <summary>
	/// Finds the renderer lazily because this can be called before Start, and re-applies the
	/// stealth tint.
	/// </summary>
	public void SetTexture(Texture2D texture) {
		if(myRenderer == null) {
			myRenderer = (Renderer)gameObject.GetComponentInChildren(typeof(Renderer));
		}
		myRenderer.material.mainTexture = texture;
		if(inStealth) {
			myRenderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		}
	}
	
	/// <summary>
	/// amount is a health fraction, since CheckLowHP compares it with 0.3. A negative value such as
	/// -0.2 is clamped to 0, which hides the warning.
	/// </summary>
	public void UpdateHP(float amount) {
		if(myController == null) { return; }
		if(amount < 0.0f) {
			amount = 0.0f;
		}
		CheckLowHP(amount);
		myController.UpdateHP(amount);
	}
	
	/// <summary>
	/// Float ratio of current to maximum HP; for example, 25 / 100 = 0.25 shows the warning. A
	/// hitpoints of 0 yields an infinite or NaN ratio, which fails the range test and hides the
	/// warning.
	/// </summary>
	public void CheckLowHP() {
		CheckLowHP((float)mySheet.GetHP() / (float)mySheet.hitpoints);
	}
	
	/// <summary>
	/// Shows the warning only for the player with 0 &lt; amount &lt; 0.3; exactly 0 hides it. Any
	/// call for a non-player entity takes the else branch and hides the warning too.
	/// </summary>
	public void CheckLowHP(float amount) {
		if(type == EntityType.Player && amount < 0.3f && amount > 0) {
			IngameUI.instance.ShowLowHP();
		} else {
			IngameUI.instance.HideLowHP();
		}
	}
	
	/// <summary>
	/// Unlike GetRangedWeapon, this requires mySheet to be present.
	/// </summary>
	public bool HasRangedWeapon() {
		return mySheet.equipped[(int)ItemSlot.Ranged] != null;
	}
	
	public Item GetRangedWeapon() {
		if(mySheet == null) { return null; }
		return mySheet.equipped[(int)ItemSlot.Ranged];
	}

	public void IgnoreLoad() {
		Debug.Log("Ingnore Load: "+name);
		ignoreNextLoad = true;
	}

	public void AddTurns(int amount) { additionalTurns += amount; }
	
	/// <summary>
	/// Toggles only renderers across the hierarchy and leaves GameObjects active, unlike
	/// CheckVisibility.
	/// </summary>
	public void SetVisibleRecursively(bool b) {
		SetVisibleFor(transform, b);
	}
	
	private void SetVisibleFor(Transform t, bool b) {
		if(t.renderer != null) { t.renderer.enabled = b; }
		foreach(Transform child in t) {
			SetVisibleFor(child, b);
		}
	}
	
	/// <summary>
	/// Deactivating the object (for example through CheckVisibility) lands here, and the controller
	/// is switched off so it cannot act while hidden.
	/// </summary>
	public void OnDisable() {
		if(myController == null) {
			myController = (EntityController)GetComponent(typeof(EntityController));
		}
		if(myController != null) {
			myController.enabled = false;
		}
	}

	/// <summary>
	/// Refetches any missing components, re-enables the controller and returns to idle. Unity stops
	/// coroutines when an object is deactivated, so a timed notification whose destroy coroutine
	/// was cut off is hidden here instead.
	/// </summary>
	public void OnEnable() {
		if(talents == null) {
			talents = (TalentLogic)GetComponent(typeof(TalentLogic));
		}
		
		if(diceHolder == null) {
			diceHolder = (DiceHolder)GetComponent(typeof(DiceHolder));
		}
		
		if(mySheet == null) {
			mySheet = (CharacterSheet)GetComponent(typeof(CharacterSheet));
		}
		if(myController == null) {
			myController = (EntityController)GetComponent(typeof(EntityController));
		}
		
		if(myController != null) {
			myController.enabled = true;
		}
		speed = 3.0f;
		GoIdle();
		if(notification != null && temporaryNotification) {
			notification.active = false;
		}
	}
	
	GameObject notification;
	bool temporaryNotification;
	
	/// <summary>
	/// Notifications are not parented to the entity, so the one being shown is destroyed when a new
	/// level loads.
	/// </summary>
	public void OnLevelWasLoaded() {
		if(notification != null) {
			Destroy(notification);
			notification = null;
		}
	}
	
	/// <summary>
	/// Replaces any current notification. A showTime of 0 or less keeps it until HideNotification.
	/// It is spawned at the current position and does not follow the entity.
	/// </summary>
	public void ShowNotification(GameObject notificationPrefab, float showTime) {
		HideNotification();
		notification = (GameObject)Instantiate(notificationPrefab);
		notification.transform.position = transform.position;
		temporaryNotification = false;
		
		if(showTime > 0) {
			temporaryNotification = true;
			StartCoroutine(AnimateNotification(showTime));
		}
	}
	
	public void HideNotification() {
		if(notification != null) {
			Destroy(notification);
			notification = null;
		}
	}
	
	/// <summary>
	/// Captures the instance shown at start, so a notification that replaced it is not destroyed.
	/// Unity's null check skips an instance that was already destroyed.
	/// </summary>
	IEnumerator AnimateNotification(float showTime) {
		GameObject shown = notification;
		yield return new WaitForSeconds(showTime);
		if(shown != null) {
			Destroy(shown);
		}
	}
	
	
	
	/// <summary>
	/// Overwrites turnRestrictions rather than combining bits, so only the latest restrictions
	/// apply.
	/// </summary>
	public void AddTurns(int amount, int restrictions) {
		AddTurns(amount);
		turnRestrictions = restrictions;
	}

	public void SkipTurns(int amount) {
		skippedTurns += amount;
	}

	/// <summary>
	/// The order matters: aiming is cleared, the magic circle and talents get their start-of-turn
	/// hooks, and the first-turn tile event may take over. Then skip and stun checks may end the
	/// turn early, and only after that does the controller act.
	/// </summary>
	public void RunTurn() {
		if(isAiming) {
			GoIdle();
		}
		isAiming = false;
		lastAction = ActionType.None;
		inTurn = true;
		currentCircle = MagicCircleLogic.instance.GetCircleAt(mapPosition);
		if(currentCircle != null) {
			currentCircle.OnTurnStart(this);
		}
		hailTurns = 0;
		if(talents != null) {
			talents.TurnStart();
		}
		Tile tile = TilemapLogic.Instance.GetTileAt(mapPosition);
		
		// When the starting tile's event handles this turn, the method returns without EndTurn,
		// leaving the turn to that event.
		if(firstTurn) {
			firstTurn = false;
			if(tile.RunEvent(this)) {
				return;
			}
		}
		
		if(!EntitiesLogic.Instance.activeMonsters && inStealth) {
			inStealth = false;
		}
		
		// Skipped turns come after the circle and talent hooks but before the sheet's TurnStart,
		// so those hooks still fire for a skipped turn.
		if(skippedTurns > 0) {
			skippedTurns--;
			EndTurn();
			return;
		}
		
		if(mySheet != null) { mySheet.TurnStart(); }
		string floatertext;
		// HasState supplies the floater text. UpdateStates still runs, so the stun's duration
		// keeps counting down while the turn is lost.
		if(mySheet != null && mySheet.HasState(CharacterState.Stunned, out floatertext)) {
			CreateFloaterAbove(floatertext, Color.white);
			mySheet.UpdateStates();
			EndTurn();
			return;
		}
		if(mySheet != null) { mySheet.UpdateStates(); }
		if(!animation.enabled) {
			animation.enabled = true;
		}

		// The controller is expected to finish its turn through EndTurn. Without a controller, or
		// when dead, the turn ends immediately.
		if(alive) {
			if(myController != null) {
				myController.RunTurn();
			} else {
				EndTurn();
			}
		} else {
			EndTurn();
		}
	}
	
	public MapEntity[] GetSurroundingEntities() {
		return EntitiesLogic.Instance.GetSurroundingEntities(this);
	}

	public MapEntity[] GetAdjacentEntities() {
		return EntitiesLogic.Instance.GetAdjacentEntities(this);
	}
	
	/// <summary>
	/// Invoke looks the method up by its name, so the string has to match EndTurn.
	/// </summary>
	public void DelayedEndTurn(float wait) {
		Invoke("EndTurn", wait);
	}

	/// <summary>
	/// Unity's overloaded == makes a destroyed component compare equal to null. Such an entity
	/// still reports its turn's end, so the turn order keeps moving.
	/// </summary>
	public void EndTurn() {
		if(this == null) {
			EntitiesLogic.Instance.EndTurn(this);
			return;
		}
		currentCircle = MagicCircleLogic.instance.GetCircleAt(mapPosition);
		Tile tile = TilemapLogic.Instance.GetTileAt(mapPosition);
		tile.TurnStart(this);
		// Restrictions survive while extra turns are pending. Example: AddTurns(1, NO_MOVE) keeps
		// NO_MOVE through the extra turn, and the EndTurn after it clears them.
		if(additionalTurns == 0 && turnRestrictions != 0) {
			turnRestrictions = 0;
		}


		
		if(talents != null) {
			foreach(Talent talent in talents) {
				if(talent == null) { continue; }
				additionalTurns += talent.GetExtraTurns(this);
			}
		}
		// Talents add their extras at every EndTurn, extra turns included. Starting the next turn
		// calls RunTurn directly instead of going through EntitiesLogic.
		if(additionalTurns > 0) {
			additionalTurnsGranted = true;
			CreateFloaterAbove("Extra turn", Color.white);
			additionalTurns--;
			RunTurn();
		} else {
			EntitiesLogic.Instance.EndTurn(this);
		}
	
	}
	
	/// <summary>
	/// Handles an entity that is already dead. An environmental entity makes its tile unwalkable. A
	/// cutscene NPC is neither marked dead nor destroyed. Destroy is deferred to the end of the
	/// frame, so the death event can still fetch EnemyAI afterwards.
	/// </summary>
	public void AlreadyDead() {
		if(environmentalEntity) {
			Tile tile = TilemapLogic.Instance.GetTileAt(TilemapLogic.Instance.GetWorldToMapPosition(transform.position));
			tile.walkable = false;
		}
		if(!cutsceneNPC) {
			alive = false;
			Destroy(gameObject);
		}
		if(mySheet != null && mySheet.alwaysExecuteDeathEvent) {
			EnemyAI ai = (EnemyAI)GetComponent(typeof(EnemyAI));
			ai.deathEvent.Check(null, null);
		}
	}
	
	/// <summary>
	/// Linear search by clip name in which the last match wins. An unknown name plays nothing.
	/// </summary>
	public void PlaySound(string sound) {
		AudioClip clip = null;
		if(sounds == null) {
			return;
		}
		for(int i = 0; i < sounds.Length; i++) {
			if (sound == sounds[i].name) {
				clip = sounds[i];
			}
		}
		if(clip != null) {
			audio.clip = clip;
			audio.Play();
		}
	}

	public CharacterSheet characterSheet {
		get { return mySheet; }
	}

	/// <summary>
	/// Does nothing while a step is running so the run loop is not cut off. The neutral idle is
	/// used only out of stealth, when the controller asks for it and the clip exists.
	/// </summary>
	public void GoIdle() {
		if(notAnimated) { return; }
		if(!moveTargetSet) {
			animation.CrossFade(!inStealth && myController != null && myController.UseNeutralIdle() && animation["idle-neutral"] != null ? "idle-neutral" : "idle");
			animation.wrapMode = WrapMode.Loop;
		}
	}
	
	/// <summary>
	/// Waits one frame before choosing the idle animation.
	/// </summary>
	public void GoIdleDelayed() {
		StartCoroutine(GoIdleCo());
	}
	
	IEnumerator GoIdleCo() {
		yield return null;
		if(!moveTargetSet) {
			animation.CrossFade(!inStealth && myController != null && myController.UseNeutralIdle() && animation["idle-neutral"] != null ? "idle-neutral" : "idle");
			animation.wrapMode = WrapMode.Loop;
		}
	}
	
	public void GoRun() {
		animation.CrossFade("run", fadeSpeed, PlayMode.StopAll);
		animation.wrapMode = WrapMode.Loop;
	}
	
	/// <summary>
	/// Returns true when no step is running. Otherwise it drops the path and callback and snaps to
	/// the step's target, which mapPosition already points to. It returns false when that tile's
	/// event takes over.
	/// </summary>
	public bool StopMovement() {
		if(!moveTargetSet) { return true; }
		
		path = null;
		
		moveTargetSet = false;
		moveTime = 0;
		moveDoneCallback = null;
		transform.position = moveTarget;
		
		GoIdle();
		
		if(tilemap.GetTileAt(mapPosition).RunEvent(this)) {
			return false;
		}
		
		return true;
	}

	private static Shader _particleShader;
	private Shader particleShader { get {
		if(_particleShader == null) {
			_particleShader = Shader.Find("Particles/Alpha Blended");
		}
		return _particleShader;
	}}

	/// <summary>
	/// Non-players register and load saved state before the position is resolved. LoadFromString's
	/// MoveToPosition leaves mapPositionInitialized false, so the position is recomputed from the
	/// moved transform.
	/// </summary>
	public void Start() {
		myRenderer = (Renderer)gameObject.GetComponentInChildren(typeof(Renderer));
		if(myRenderer == null) {
			Debug.LogError("Renderer is null!");
		}
		if(inStealth) {
			myRenderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		}
		animationRunning = false;
		moveTarget = Vector3.zero;
		moveTargetSet = false;
		acting = false;
		if(animation["run"] != null) {
			animation["run"].speed = 0.7f;
		}
		// Without EntitiesLogic the entity skips registration, position setup and controller
		// start.
		if(EntitiesLogic.Instance == null) { return; }
		// When the level resets enemies and this is neither a continued game nor a restart, the
		// upcoming saved state is ignored.
		if(TilemapLogic.Instance.resetEnemiesOnEnter && !Meta.continueGame && !Meta.restarted) {
			IgnoreLoad();
		}
		if (type != EntityType.Player) {
            EntitiesLogic.Instance.Add(this, true);
			EntitiesLogic.Instance.LoadEntity(this);
        }

		if(!mapPositionInitialized && tilemap != null) {
			mapPosition = tilemap.GetWorldToMapPosition(transform.position);
		}
		
		// An occupied start tile sends the entity to the first free neighbour found by
		// FindFreePositionAround, or leaves it in place when there is none.
		if(!EntitiesLogic.Instance.IsFree(mapPosition, this)) {
			Vector2 newPosition = FindFreePositionAround(mapPosition);
			MoveToPosition(newPosition);
		}
		firstTurn = true;
		if(myController != null) {
			myController.OnStart();
		}
	}

	public void StartCasting(Texture2D particleTexture, GameObject castingObject) {
		if(particleTexture != null) {
			StartCastingEmit(particleTexture);
		}
		if(castingObject != null) {
			SpawnCastingObject(castingObject);
		}
	}
	
	/// <summary>
	/// Attaches the object to the first transform whose name contains "Spine". If there is none,
	/// the parent is null and the zero local position puts it at the world origin.
	/// </summary>
	public void StartPostCasting(GameObject go) {
		if(go != null) {
			Transform hand = FindHand(transform, "Spine");
			
			postCastingObject = (GameObject)Instantiate(go);
			postCastingObject.transform.rotation = transform.rotation;
			postCastingObject.transform.parent = hand;
			postCastingObject.transform.localPosition = Vector3.zero;
		}
	}
	
	public void StopPostCasting() {
		if(postCastingObject != null) {
			Destroy(postCastingObject);
		}
	}

	private ParticleEmitter lhParticleEmitter;
	private ParticleEmitter rhParticleEmitter;
	GameObject castingObject;
	GameObject postCastingObject;

	void SpawnCastingObject(GameObject go) {
		castingObject = (GameObject)Instantiate(go, transform.position, transform.rotation);
	}

	/// <summary>
	/// Each hand's emitter is created once from the CastingEmitter resource, without clearing the
	/// bone, and then reused. Only the shader and texture are reset for each cast.
	/// </summary>
	void StartCastingEmit(Texture2D particleTexture) {
		if(lhParticleEmitter == null) {
			GameObject prefab = (GameObject)Resources.Load("CastingEmitter");

			GameObject lhParticle = SetWeapon(prefab, "L Hand", false);
			lhParticleEmitter = (ParticleEmitter)lhParticle.GetComponent(typeof(ParticleEmitter));
		}
		if(rhParticleEmitter == null) {
			GameObject prefab = (GameObject)Resources.Load("CastingEmitter");
			
			GameObject rhParticle = SetWeapon(prefab, "R Hand", false);
			rhParticleEmitter = (ParticleEmitter)rhParticle.GetComponent(typeof(ParticleEmitter));
		}
		
		ParticleRenderer lhParticleRenderer = (ParticleRenderer)lhParticleEmitter.GetComponent(typeof(ParticleRenderer));
		ParticleRenderer rhParticleRenderer = (ParticleRenderer)rhParticleEmitter.GetComponent(typeof(ParticleRenderer));
		
		lhParticleRenderer.material.shader = particleShader;
		rhParticleRenderer.material.shader = particleShader;
		
		lhParticleRenderer.material.mainTexture = particleTexture;
		rhParticleRenderer.material.mainTexture = particleTexture;
		
		lhParticleEmitter.emit = true;
		rhParticleEmitter.emit = true;
	}

	public void StopCasting() {
		if(lhParticleEmitter != null) {
			StopCastingEmit();
		}
		if(castingObject != null) {
			Destroy(castingObject);
		}
	}
	
	private void StopCastingEmit() {
		lhParticleEmitter.emit = false;
		rhParticleEmitter.emit = false;
	}

	public GameObject SetWeapon(GameObject item, string targetBone) {
		return SetWeapon(item, targetBone, true);
	}

	/// <summary>
	/// Children are visited in order, and one named like the prefab is returned as it is. With
	/// removePrevious, every child visited before that match is destroyed. With a null item,
	/// removePrevious just clears the bone and returns null.
	/// </summary>
	public GameObject SetWeapon(GameObject item, string targetBone, bool removePrevious) {
		Transform hand = FindHand(transform, targetBone);
		
		if(hand != null) {
			if(hand.childCount > 0) {
				foreach(Transform child in hand) {
					if(item != null && child.name == item.name) {
						return child.gameObject;
					}
					if(removePrevious) {
						Destroy(child.gameObject);
					}
				}
			}
			if(item != null) {
				GameObject newItem = (GameObject)Instantiate(item);
				newItem.transform.parent = hand;
				newItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				newItem.transform.localPosition = Vector3.zero;
				newItem.transform.localRotation = item.transform.localRotation;
				// Instantiate appends "(Clone)" to the name. Restoring the prefab's name lets
				// later calls recognise the attached copy.
				newItem.name = item.name;
				return newItem;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Depth-first, pre-order search by substring. The first match wins, so "Hand" returns
	/// whichever of "L Hand" or "R Hand" comes first in the hierarchy.
	/// </summary>
	public Transform FindHand(Transform t, string targetBone) {
		foreach(Transform child in t) {
			if(child.name.IndexOf(targetBone) != -1) {
				return child;
			}
			Transform hand = FindHand(child, targetBone);
			if(hand != null) { return hand; }
		}
		return null;
	}

	private bool _inStealth;

	/// <summary>
	/// Activates or deactivates the whole object from fog visibility. Deactivation triggers
	/// OnDisable, which switches off the controller.
	/// </summary>
	public void CheckVisibility() {
		if(this == null) { return; }
		
		if(TilemapLogic.Instance.IsVisible(mapPosition)) {
			if(gameObject != null && !gameObject.active) {
				gameObject.SetActiveRecursively(true);
			}
			
		} else {
			if(gameObject != null) {
				gameObject.SetActiveRecursively(false);
			}
			
		}
	}

	public bool CanShoot(MapEntity target) {
		return CanAttack() && GetRangedWeapon() != null && GetRangedWeapon().IsWithinRange(this, target);
	}

	public Tile GetTileAtPosition() {
		return tilemap.GetTileAt(mapPosition);
	}

	/// <summary>
	/// Orthogonal neighbours only, after rounding the distances. From (2,3), the tile (3,3) counts
	/// but (3,4) does not, and the entity's own tile also counts.
	/// </summary>
	public bool IsAdjacentTo(MapEntity target) {
		int xDistance = Mathf.RoundToInt(Mathf.Abs(target.mapPosition.x - mapPosition.x));
		int zDistance = Mathf.RoundToInt(Mathf.Abs(target.mapPosition.y - mapPosition.y));
		return xDistance <= 1 && zDistance <= 1 && (xDistance == 0 || zDistance == 0);
	}

	public bool IsAdjacentTo(Vector2 position) {
		int xDistance = Mathf.RoundToInt(Mathf.Abs(position.x - mapPosition.x));
		int zDistance = Mathf.RoundToInt(Mathf.Abs(position.y - mapPosition.y));
		return xDistance <= 1 && zDistance <= 1 && (xDistance == 0 || zDistance == 0);
	}
	
	/// <summary>
	/// Steps along the axis with the larger distance and falls back to the other; ties take the y
	/// axis first. Mathf.Sign(0) is 1, so a target at dx = 2, dz = 0 falls back to (0,1) when (1,0)
	/// is blocked.
	/// </summary>
	public bool MoveTowards(MapEntity target) {
		float xDistance = target.mapPosition.x - mapPosition.x;
		float zDistance = target.mapPosition.y - mapPosition.y;
		
		if(Mathf.Abs(xDistance) > Mathf.Abs(zDistance)) {
			if(!Move(new Vector2(Mathf.Sign(xDistance), 0.0f))) {
				return Move(new Vector2(0.0f, Mathf.Sign(zDistance)));
			} else {
				return true;
			}
		} else {
			if(!Move(new Vector2(0.0f, Mathf.Sign(zDistance)))) {
				return Move(new Vector2(Mathf.Sign(xDistance), 0.0f));
			} else {
				return true;
			}
		}
	}

	/// <summary>
	/// The vector points from the target to this entity, and the angle is in degrees with a strict
	/// comparison.
	/// </summary>
	public bool IsWithinAngle(Vector2 forwardVector, float angle, MapEntity target) {
		Vector2 deltaVector = mapPosition - target.mapPosition;
		float currentAngle = Vector3.Angle(deltaVector, forwardVector);
		return currentAngle < angle;
	}
	
	public bool HasLOSTo(MapEntity target) {
		return tilemap.IsLOS(mapPosition, target.mapPosition);
	}

	public string GetSaveString() {
		string result = "\n";
		
		Hashtable myHash = new Hashtable();
		myHash.Add("Position", mapPosition.x + ", " + mapPosition.y);
		myHash.Add("Stealth", inStealth.ToString());
		myHash.Add("Type", type.ToString());
		myHash.Add("Summoned", summoned);
		if(Meta.saveGame) {
			myHash.Add("correctLevel", Meta.nextLevel);
		}
		
		foreach(Savable savable in GetComponents(typeof(Savable))) {
			if(savable == null) { continue; }
			myHash.Add("@"+savable.GetID(), savable.GetSaveString());
		}
		
		result = "@" + name + "\n" + Toolbox.ConvertToString(" @ " + name, myHash) + "\n/" + name + "\n";
		
		return result;
	}

	/**
		look for a free position around the desired position
	**/
	public Vector2 FindFreePositionAround(Vector2 pos) {
		// Checks the eight neighbours, diagonals included. x runs from -1 to 1 in the outer loop,
		// so (-1,-1) is tested first, then (-1,0), and so on.
		for(int i = -1; i < 2; i++) {
			for(int j = -1; j < 2; j++) {
				if(i == 0 && j == 0) { continue; }
				Vector2 testPosition = pos + new Vector2(i, j);
				if(TilemapLogic.Instance.IsWalkable(testPosition) && EntitiesLogic.Instance.IsFree(testPosition)) {
					return testPosition;
				}
			}
		}
		return pos;
	}

	/**
		Load entity with a save given as string
		
		It reads the position and stealth state
	**/
	public void LoadFromString(string saveString) {
		// A repeated load only logs an error for non-players and carries on. alreadyLoaded is set
		// even when the load is then ignored.
		if(alreadyLoaded && type != EntityType.Player) {
			Debug.LogError("ALREADY LOADED!! "+name);
		}
		alreadyLoaded = true;
		if(ignoreNextLoad) {
			ignoreNextLoad = false;
			return;
		}
		_wasLoaded = true;
		Hashtable myHash = Toolbox.ParseString(saveString, Toolbox.ParseOptions.ParseComponent);
		IDictionaryEnumerator enumerator = myHash.GetEnumerator();
		
		bool doLoadPosition = true;
		// A save recorded in a different scene than the one now loaded keeps all other values but
		// skips the position.
		if(myHash["correctLevel"] != null && myHash["correctLevel"].ToString().Trim() != string.Empty && Application.loadedLevelName != myHash["correctLevel"].ToString().Trim()) {
			doLoadPosition = false;
		}
		while(enumerator.MoveNext()) {
			string key = enumerator.Key.ToString();
			string value = enumerator.Value.ToString();
			
			if(key == "Position" && doLoadPosition) {
				Vector2 mapPos = Toolbox.ParseCoords(value);
				
				// A non-player saved on a spawn position moves to a neighbour. A player outside
				// the map goes to the default spawn point, otherwise to the first walkable spawn
				// point, otherwise keeps the saved position.
				if(type != EntityType.Player && TilemapLogic.Instance.IsSpawnPosition(mapPos)) {
					mapPos = FindFreePositionAround(mapPos);
				}
				if(type == EntityType.Player && !TilemapLogic.Instance.IsOkToSpawn(mapPos)) {
					Debug.LogWarning("Trying to spawn out of map!");
					bool good = false;
					foreach(SpawnPoint point in TilemapLogic.Instance.GetSpawnPoints()) {
						if(point.defaultSpawn) {
							mapPos = TilemapLogic.Instance.GetWorldToMapPosition(point.transform.position);
							good = true;
							break;
						}
					}
					if(!good) {
						foreach(SpawnPoint point in TilemapLogic.Instance.GetSpawnPoints()) {
							if(TilemapLogic.Instance.IsWalkable(TilemapLogic.Instance.GetWorldToMapPosition(point.transform.position))) {
								mapPos = TilemapLogic.Instance.GetWorldToMapPosition(point.transform.position);
								break;
							}
						}
					}
				}
				if(Meta.IsSavedLevel()) {
					MoveToPosition(mapPos);
				}
			}
			
			if(key == "Stealth") {
				// Matches bool.ToString output as written by GetSaveString.
				if(value == "True") {
					inStealth = true;
				} else {
					inStealth = false;
				}
			}
			
			// An unrecognised value leaves type unchanged.
			if(key == "Type") {
				if(value == "Player") {
					type = EntityType.Player;
				}
				if(value == "Friendly") {
					type = EntityType.Friendly;
				}
				if(value == "Monster") {
					type = EntityType.Monster;
				}
			}
			
			if(key == "Summoned") {
				// bool.Parse throws on anything but true or false text.
				summoned = bool.Parse(value);
			}
		}
	}

	public void Restart() {
		alive = true;
	}
	
	/// <summary>
	/// Visuals are cleared in every case. Only entities not marked dontDestroyOnDeath are marked
	/// dead, removed and animated dying. Control, quests and every OnKilled receiver on the
	/// GameObject are notified either way.
	/// </summary>
	public void Die() {
		animation.enabled = true;
		RemoveAllEffects();
		if(!dontDestroyOnDeath) {
			alive = false;
			EntitiesLogic.Instance.RemoveEntity(this);

			StartCoroutine(DeathSequence());
		}
		
		ControlLogic.Instance.EntityDied(this);
		QuestLogic.instance.EnemyKilled(this);
		SendMessage("OnKilled", SendMessageOptions.DontRequireReceiver);
	}
	
	void AnimateToColor(Color start, Color dest, float time) {
		myRenderer.material.color = Color.Lerp(start, dest, time);
	}
	
	public bool IsAlive() {
		return alive;
	}
	
	/// <summary>
	/// ClampForever holds the last death frame. After 3 s a non-player loses its AI and this
	/// component, while the GameObject stays as a corpse.
	/// </summary>
	private IEnumerator DeathSequence() {
		animation.CrossFade("death");
		animation.wrapMode = WrapMode.ClampForever;
		
		yield return new WaitForSeconds(3.0f);
		
		if(type != EntityType.Player) {
			EnemyAI ai = (EnemyAI)GetComponent(typeof(EnemyAI));
			if(ai != null) {
				Destroy(ai);
			}
			Destroy(this);
		}
	}

	/// <summary>
	/// The player's status bar is refreshed after the mana change.
	/// </summary>
	public void UseMana(int amount) {
		characterSheet.mana -= amount;
		if(type == EntityType.Player) {
			PlayerLogic.Instance.UpdateStatusBar();
		}
	}

	public void StartActing() {
		acting = true;
	}

	/// <summary>
	/// Bit test against turnRestrictions; for example, with restrictions = 3 this returns false.
	/// </summary>
	public bool CanAttack() {
		return ((turnRestrictions & NO_ATTACK) != NO_ATTACK);
	}
	
	public bool CanUseTalents() {
		if(talents == null) { return false; }
		return ((turnRestrictions & NO_TALENTS) != NO_TALENTS);
	}
	
	/// <summary>
	/// Only this overload checks CanAttack; the talent overloads attack regardless of restrictions.
	/// </summary>
	public void Attack(MapEntity target, AttackType attackType) {
		if(CanAttack()) {
			Attack(target, attackType, null);
		}
	}
	
	public void Attack(MapEntity target, AttackType attackType, Talent talent) {
		Attack(target, attackType, talent, true);
	}
	
	/// <summary>
	/// A dead attacker does nothing. Passing endTurn makes EndTurn the callback handed to the
	/// battle, so the battle's end closes the turn.
	/// </summary>
	public void Attack(MapEntity target, AttackType attackType, Talent talent, bool endTurn) {
		if(!alive) { return; }
		
		transform.LookAt(target.transform.position);
		
		/** Custom melee emmitter **/
		if(attackType == AttackType.Melee && talent != null && talent.weaponParticleTexture != null) {
			if(mySheet.meleeEmitter == null) {
				GameObject emitter = (GameObject)Instantiate(Resources.Load("MeleeEmitter"));
				emitter.transform.parent = mySheet.meleeModel.transform;
				emitter.transform.localPosition = Vector3.zero;
				mySheet.meleeEmitter = (ParticleEmitter)emitter.GetComponent(typeof(ParticleEmitter));
			}
			ParticleRenderer rend = (ParticleRenderer)mySheet.meleeEmitter.GetComponent(typeof(ParticleRenderer));
			rend.material.mainTexture = talent.weaponParticleTexture;
		}
		
		/** retrieve the eventual attached talent of the sheet **/
		if(talent == null && mySheet.GetEffect(attackType) != null && mySheet.GetEffect(attackType).talent != null) {
			if(Random.value < mySheet.GetEffect(attackType).effectProbability) {
				talent = mySheet.GetEffect(attackType).talent;
			}
		}
		
		MoveDone turnEnd = null;
		
		if(endTurn) {
			turnEnd = new MoveDone(EndTurn);
		}
		
		BattleHandler.instance.InitiateBattle(this, target, attackType, turnEnd, talent);
		
		ControlLogic.Instance.HideControls();
		
		switch(attackType) {
			case AttackType.Magic:
				PlaySound("magic");
				break;
			case AttackType.Melee:
				PlaySound("melee");
				break;
			case AttackType.Ranged:
				PlaySound("shoot");
				break;
		}
	}
	
	public void AttackDone() {

	}
	
	/// <summary>
	/// Looks at the neighbouring tile's world position at the entity's own height, so the model
	/// turns without tilting.
	/// </summary>
	public void TurnTo(Vector2 direction) {
		Vector3 direction3d = tilemap.GetWorldPosition(mapPosition + direction);
		transform.LookAt(new Vector3(direction3d.x, transform.position.y, direction3d.z));
	}

	/// <summary>
	/// Each axis is reduced to -1, 0 or 1, so a delta of (3,-2) becomes the diagonal (1,-1). The
	/// controller must be present.
	/// </summary>
	public void TurnTo(MapEntity entity) {
		Vector2 direction = entity.mapPosition - mapPosition;
		if(direction.x != 0) {
			direction.x = Mathf.Sign(direction.x);
		}
		if(direction.y != 0) {
			direction.y = Mathf.Sign(direction.y);
		}
		TurnTo(direction);
		myController.SetDirection(direction);
	}

	public void RunAnimation(string animationName) {
		RunAnimation(animationName, WrapMode.Once, false);
	}
	
	/// <summary>
	/// Update notices when the animation stops, returns to idle unless pause is set, and fires any
	/// stored callback.
	/// </summary>
	public void RunAnimation(string animationName, WrapMode wrapMode, bool pause) {
		animation.wrapMode = wrapMode;
		pauseAfterThis = pause;
		animationRunning = true;
		animation.CrossFade(animationName);
	}
	
	public void RunAnimation(string animationName, MoveDone callback) {
		moveDoneCallback = callback;
		RunAnimation(animationName);
	}
	
	/// <summary>
	/// The clip name is the lowercased attack type plus the part, for example Ranged and 1 give
	/// "ranged1". While aiming, ranged part 1 is skipped and its callback runs at once.
	/// </summary>
	public void RunAttackAnimation(AttackType attackType, int part, MoveDone callback, bool pause) {
		if(isAiming && attackType == AttackType.Ranged && part == 1) {
			callback();
			isAiming = false;
			return;
		}
		string animationName = attackType.ToString().ToLower();
		animationName += part.ToString();
		animation.wrapMode = WrapMode.Once;
		animationRunning = true;
		
		animation.Play(animationName);
		
		moveDoneCallback = callback;
		
		acting = true;
		pauseAfterThis = pause;
	}

	public void Roll(int diceCount, AttackType attackType, DiceHolder.Rolled callback, int targetNumber, MapEntity opponent, float delay, bool isDefensive, bool freeReroll) {
		bool effects = false;
		// Dice effects are switched on only when the opponent shares this entity's map x
		// coordinate.
		if(opponent != null && opponent.mapPosition.x == mapPosition.x) { effects = true; }
		lastOpponent = opponent;
		diceHolder.Roll(diceCount, attackType, gameObject, opponent != null ? opponent.gameObject : null, callback, targetNumber, effects, delay, isDefensive, freeReroll);
	}

	public void RunTo(Vector2[] path, MoveDone callback) {
		nonCombatRun = true;
		MoveWithPathTo(path, callback);
	}

	/// <summary>
	/// Pathfinding considers entities here, so the steps along the path also respect occupied
	/// tiles.
	/// </summary>
	public void RunTo(Vector2 targetPosition, MoveDone callback) {
		nonCombatRun = true;
		MoveWithPathTo(targetPosition, callback, true);
	}
	
	public void MoveWithPathTo(Vector2 targetPosition, MoveDone callback) {
		MoveWithPathTo(targetPosition, callback, false);
	}
	
	/// <summary>
	/// A path planned through entities is walked with ignoreEntities set, so it is not blocked by
	/// them. When a step is already running, Update picks up the new path once that step ends.
	/// </summary>
	public void MoveWithPathTo(Vector2 targetPosition, MoveDone callback, bool includeEntities) {
		ignoreEntities = !includeEntities;
		moveDoneCallback = callback;
		path = tilemap.FindPath(mapPosition, targetPosition, includeEntities);
		currentPathNode = 1;
		if(!moveTargetSet) {
			MoveAlongPath();
		}
	}
	
	/// <summary>
	/// Leaves ignoreEntities at whatever value the previous move set.
	/// </summary>
	public void MoveWithPathTo(Vector2[] path, MoveDone callback) {
		moveDoneCallback = callback;
		this.path = path;
		currentPathNode = 1;
		if(!moveTargetSet) {
			MoveAlongPath();
		}
	}
	
	/// <summary>
	/// A null path (no route) ends the turn and leaves the stored callback in place. Reaching the
	/// end of the path runs the callback if one is set, or ends the turn.
	/// </summary>
	protected void MoveAlongPath() {
		if(path == null) {
			nonCombatRun = false;
			EndTurn();
			return;
		}
		if(currentPathNode == path.Length) {
			nonCombatRun = false;
			path = null;
			ignoreEntities = false;
			GoIdle();
			if(moveDoneCallback != null) {
				moveDoneCallback();
				moveDoneCallback = null;
			} else {
				EndTurn();
			}
		} else {
			MoveTo(path[currentPathNode++]);
		}
	}
	
	/// <summary>
	/// Teleports without animation and keeps the current height. It does not set
	/// mapPositionInitialized.
	/// </summary>
	public void MoveToPosition(Vector2 newMapPosition) {
		mapPosition = newMapPosition;
		float height = transform.position.y;
		transform.position = tilemap.GetWorldPosition(mapPosition);
		transform.position = new Vector3(transform.position.x, height, transform.position.z);
	}
	
	public void RemovePath() {
		path = null;
	}
	
	public bool MoveTo(Vector2 pos) {
		return Move(pos - mapPosition);
	}
	
	public bool CanMove() {
		if(!alive) { return false; }
		if(((turnRestrictions & NO_MOVE) == NO_MOVE)) { return false; }
		if(mySheet != null && mySheet.HasState(CharacterState.Rooted)) { return false; }
		return true;
	}

	public bool Move(Vector2 dir, MoveDone callback) {
		moveDoneCallback = callback;
		return Move(dir);
	}
	
	/// <summary>
	/// The checks run in a fixed order: diagonal, restrictions, then walkability and occupancy. Any
	/// failure returns false with no state changed.
	/// </summary>
	public bool Move(Vector2 dir) {
		if(dir.x != 0 && dir.y != 0) {
			Debug.Log("Moving diagonally");
			if(path != null) {
				foreach(Vector2 v in path) {
					Debug.Log(v);
				}
			}
			return false;
		}

		if(!CanMove()) {
			Debug.Log("can't move");
			return false;
		}
		if(!tilemap.IsWalkable(mapPosition + dir) || (!EntitiesLogic.Instance.IsFree(mapPosition + dir) && !ignoreEntities)) {
			Debug.Log("not walkable");
			return false;
		}

		// With two clips, even steps play the first and odd steps the second.
		if(!notWalking && TilemapLogic.Instance.walkclip != null) {
			if(TilemapLogic.Instance.walkclip2 != null) {
				if(step % 2 == 0) {
					audio.PlayOneShot(TilemapLogic.Instance.walkclip, 0.5f);
				} else {
					audio.PlayOneShot(TilemapLogic.Instance.walkclip2, 0.5f);
				}
				++step;
			} else {
				audio.PlayOneShot(TilemapLogic.Instance.walkclip, 0.5f);
			}
		}
		// The destination is claimed before the step is animated, so occupancy checks already see
		// the entity there. The target height comes from the tile.
		mapPosition = mapPosition + dir;
		Vector3 moveTargetTmp = tilemap.GetWorldPosition(mapPosition);
		acting = true;
		if(animation) { GoRun(); }
		previousPosition = transform.position;
		moveTarget = new Vector3(moveTargetTmp.x, tilemap.GetTileAt(mapPosition).height, moveTargetTmp.z);
		moveTargetSet = true;
		transform.LookAt(moveTarget);
		
		// Keeps the overshoot from the last step, for example 1.04 becomes 0.04, so chained steps
		// keep an even pace.
		if(moveTime >= 1) {
			moveTime -= 1;
		}
		
		return true;
	}

	public bool IsActing() { return acting; }

	/// <summary>
	/// Applies only to non-combat runs. When UpdateActiveMonsters reports true, the callback is
	/// dropped, so Update ends the turn instead.
	/// </summary>
	private bool MovementInterrupted() {
		if(nonCombatRun && EntitiesLogic.Instance.UpdateActiveMonsters()) {
			nonCombatRun = false;
			moveDoneCallback = null;
			Debug.Log("Movement interrupted");
			return true;
		}
		return false;
	}
	
	public void Update() {
		// The callback is copied and cleared before it is invoked, so it can store a new callback
		// without that one being lost.
		if(animationRunning && !animation.isPlaying) {
			animationRunning = false;
			acting = false;
			if(!pauseAfterThis) {
				GoIdle();
			} else { 
				pauseAfterThis = false;
			}
			if(moveDoneCallback != null) {
				MoveDone callback = moveDoneCallback;
				moveDoneCallback = null;
				callback();
			}
		}
		
		if(moveTargetSet) {
			GoRun();
			moveTime += Time.deltaTime * speed;
			transform.position = Vector3.Lerp(previousPosition, moveTarget, moveTime);
			// On arrival, the player's tile event takes priority, then the rest of the path.
			// Otherwise the move finishes: idle next frame, inTurn cleared, and the callback or
			// EndTurn. Non-players do not trigger tile events here.
			if(moveTime >= 1) {
				acting = false;
				
				if(type == EntityType.Player && !tilemap.GetTileAt(mapPosition).seeThrough) {
					tilemap.UnveilAt(mapPosition, false);
				}
				moveTargetSet = false;

				if(type == EntityType.Player && tilemap.GetTileAt(mapPosition).RunEvent(this)) {
					if(animation) { GoIdle(); }
				} else if(path != null && !MovementInterrupted()) {
					if(nonCombatRun) {
						mySheet.Rest(true);
					}
					MoveAlongPath();
				} else {
					nonCombatRun = false;
					if(animation) { GoIdleDelayed(); }
					path = null;
					inTurn = false;
					if(moveDoneCallback != null) {
						moveDoneCallback();
						moveDoneCallback = null;
					} else {
						EndTurn();
					}
				}
			}
		}
	}

	/// <summary>
	/// Checks only walkability and EntityAt. It applies no diagonal check and no turn restrictions.
	/// </summary>
	public bool CanMoveTo(Vector2 direction) {
		Vector2 moveDestination = mapPosition + direction;
		return TilemapLogic.Instance.IsWalkable(moveDestination) && EntitiesLogic.Instance.EntityAt(moveDestination) == null;
	}
	
	public void CreateFloaterAbove(string text, Color colour) {
		Floaters.instance.Create(this, text, colour);
	}

	/// <summary>
	/// The first read derives the coordinate from the transform and marks it initialised.
	/// </summary>
	public Vector2 Position { get {
		if(!mapPositionInitialized) {
			mapPosition = TilemapLogic.Instance.GetWorldToMapPosition(transform.position);
			mapPositionInitialized = true;
		}
		return mapPosition;
	} set {
		mapPosition = value;
		mapPositionInitialized = true;
	} }
	
	public void SetPosition(Vector2 pos) {
		mapPositionInitialized = true;
		mapPosition = pos;
	}
	
	private Texture oldTexture;
	
	/// <summary>
	/// Resetting the colour also removes the stealth tint even though _inStealth stays set.
	/// EffectObject children under the spine bone and the root are collected first, then destroyed.
	/// </summary>
	public void RemoveAllEffects() {
		myRenderer.material.color = Color.white;
		HideNotification();
		notification = null;
		if(oldTexture != null) {
			myRenderer.material.mainTexture = oldTexture;
		}
		Transform hand = FindHand(transform, "Spine");
		ArrayList removingObjects = new ArrayList();
		if(hand != null) foreach(Transform child in hand) {
			if(child.name.StartsWith("EffectObject.")) {
				removingObjects.Add(child.gameObject);
			}
		}
		foreach(Transform child in transform) {
			if(child.name.StartsWith("EffectObject.")) {
				removingObjects.Add(child.gameObject);
			}
		}
		foreach(GameObject obj in removingObjects) {
			Destroy(obj);
		}
	}
	
	/// <summary>
	/// The spine search trims the name, and the root search does not. Without a spine bone the
	/// method returns before searching the root.
	/// </summary>
	public void RemoveEffectObject(string name) {
		Transform hand = FindHand(transform, "Spine");
		if(hand == null) { return; }
		Debug.Log("Finding EffectObject."+name);
		foreach(Transform child in hand) {
			if(child.name == "EffectObject." + name.Trim()) {
				Debug.Log("Removing EffectObject."+name);
				Destroy(child.gameObject);
				return;
			}
		}
		Debug.Log("Finding in Pivot: EffectObject."+name);
		foreach(Transform child in transform) {
			if(child.name == "EffectObject." + name) {
				Destroy(child.gameObject);
				break;
			}
		}
	}

	/// <summary>
	/// Matches children against talent.name, so it finds objects made by SetEffect only when the
	/// effectname given there equals the talent's name.
	/// </summary>
	public void RemoveEffect(Talent talent, BuffEffectType type) {
		switch(type) {
			case BuffEffectType.ColorChange:
				myRenderer.material.color = Color.white;
				break;
			case BuffEffectType.Billboard:
				HideNotification();
				break;
			case BuffEffectType.TextureChange:
				myRenderer.material.mainTexture = oldTexture;
				break;
			case BuffEffectType.GameObject:
				Transform hand = FindHand(transform, "Spine");
				if(hand == null) { return; }
				foreach(Transform child in hand) {
					if(child.name == "EffectObject." + talent.name) {
						Destroy(child.gameObject);
						break;
					}
				}
				break;
			case BuffEffectType.GameObjectInPivot:
				Debug.Log("Finding in Pivot: EffectObject." + talent.name);
				foreach(Transform child in transform) {
					if(child.name == "EffectObject." + talent.name) {
						Destroy(child.gameObject);
						break;
					}
				}
				break;
		}
	}
	
	
	/// <summary>
	/// param is a Color, a Texture2D or a GameObject prefab depending on the case, and Billboard
	/// does nothing here. oldTexture is saved only when the texture's name differs, so applying the
	/// same texture again keeps the saved original.
	/// </summary>
	public void SetEffect(Talent talent, string effectname, BuffEffectType type, object param) {
		switch(type) {
			case BuffEffectType.ColorChange:
				myRenderer.material.color = (Color)param;
				break;
			case BuffEffectType.Billboard:
				break;
			case BuffEffectType.TextureChange:
				if(myRenderer.material.mainTexture.name != ((Texture2D)param).name) {
					oldTexture = myRenderer.material.mainTexture;
				}
				myRenderer.material.mainTexture = (Texture2D)param;
				break;
			case BuffEffectType.GameObject:
				Transform hand = FindHand(transform, "Spine");
				if(hand == null) { return; }
				string objName = "EffectObject." + effectname;
				// An existing child with the same EffectObject name blocks a duplicate. The pivot
				// variant is turned 180° about y relative to the entity.
				foreach(Transform child in hand) {
					if(child.name == objName) {
						return;
					}
				}
				GameObject go = (GameObject)Instantiate((GameObject)param, Vector3.zero, Quaternion.identity);
				go.name = objName;
				go.transform.parent = hand;
				go.transform.localPosition = Vector3.zero;
				break;
			case BuffEffectType.GameObjectInPivot:
				string objName2 = "EffectObject." + effectname;
				foreach(Transform child in transform) {
					if(child.name == objName2) {
						return;
					}
				}
				GameObject go2 = (GameObject)Instantiate((GameObject)param, Vector3.zero, transform.rotation);
				go2.name = objName2;
				go2.transform.parent = transform;
				go2.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				go2.transform.localPosition = Vector3.zero;
				break;
		}
	}
}
