/*
 * Drives the player's turn interface: four directional arrow controls around the player, a mouse
 * cursor with a coloured movement marker, layout-driven buttons (skip, potions, menus, shoot,
 * reroll/ok), tooltips, tutorial highlights, and a selected enemy target with animated circles and
 * toughness/deflection numbers. Awake registers the static instance, picks tutorial flags by scene
 * and loads the panel layout. Start builds the sprites and arrow controls, then sets initialized.
 * ShowControls opens a turn; LateUpdate polls mouse and keys every frame and routes them to
 * ActivateButton, HandleControl or RunTo, which hide the controls again. Most behaviour is gated
 * by the shared isVisible and rerollVisible flags, and ShowControls calls made before Start are
 * deferred through retryShowControls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControlLogic : MonoBehaviour
{
	/// <summary>
	/// Seconds AddHilights waits before adding a second highlight of the same name, which happens
	/// only if a highlight with that name is still in the list by then.
	/// </summary>
	public float secondHilightDelay = 1.5f;

	/// <summary>
	/// Multicast delegate built with Delegate.Combine/Remove by the listener methods below; it is
	/// null while no listener is registered.
	/// </summary>
	private ControlLogic.PlayerActed playerActionListeners;

	private ControlLogic.PreTurnAction preTurnListeners;

	/// <summary>
	/// Prefabs for the four arrow controls; Start instantiates indices 0 to 3 into controls, so at
	/// least four entries are needed.
	/// </summary>
	public GameObject[] arrowObjects;

	/// <summary>
	/// Set true at the end of Start. Until then HideControls and the toughness/deflection methods
	/// return early, and ShowControls defers itself through retryShowControls.
	/// </summary>
	private bool initialized;

	public GUIHilight hilightPrefab;

	/// <summary>
	/// Live tutorial highlight objects, looked up by their name. Created lazily by Hilight, so it
	/// is null until the first highlight is requested.
	/// </summary>
	private List<GUIHilight> hilights;

	/// <summary>
	/// The tutorial flags mean "already shown or skipped": false lets the matching tutorial appear
	/// once, after which the code sets the flag to true.
	/// </summary>
	private bool directionsTut;

	/// <summary>
	/// Set in Awake and cleared by CleanUp; read through Instance.
	/// </summary>
	private static ControlLogic instance;

	public GameObject movementMarkerPrefab;

	public Color movementColor;

	public Color attackColor;

	public Color useColor;

	public Color talkColor;

	/// <summary>
	/// Backing field for movementMarker, which instantiates the prefab on first use.
	/// </summary>
	private GameObject _movementMarker;

	/// <summary>
	/// While true, AnimateTargetCircle owns targetCircle2Pos and LateUpdate does not overwrite it.
	/// </summary>
	private bool isAnimatingTargetCircle;

	/// <summary>
	/// Callbacks stored by ShowReroll and invoked by ActivateButton after the reroll prompt has
	/// been hidden.
	/// </summary>
	private ControlLogic.RerollAction rerollCallback;

	private ControlLogic.RerollAction okCallback;

	private SpriteText enemyName;

	private SpriteText tooltip;

	/// <summary>
	/// Screen width at the last layout pass; LateUpdate compares it with Screen.width and
	/// repositions every control when it changes.
	/// </summary>
	private int width;

	private GUIPanels panels;

	public TextAsset panelLayout;

	public Vector2 enemyNameOffset = new Vector2(40f, 0f);

	/// <summary>
	/// Pixel margins used by ShowReroll to clamp the prompt position: top and left are minimum
	/// coordinates, while bottom and right are subtracted from the screen height and width to give
	/// maximums.
	/// </summary>
	public int rerollConstraintTop;

	public int rerollConstraintBottom = 200;

	public int rerollConstraintLeft = 200;

	public int rerollConstraintRight;

	/// <summary>
	/// Interactive object chosen by a free-movement click; InteractAfterMovement uses it once the
	/// player has walked next to it.
	/// </summary>
	private InteractiveEntity targetMapObject;

	private FriendlyNPC targetNPC;

	/// <summary>
	/// Set by UpdateDPad when any adjacent direction is an attack; UpdateShootButton holds back the
	/// shoot tutorial while a melee attack is available.
	/// </summary>
	private bool canMelee;

	/// <summary>
	/// Names of buttons currently drawn with their ".passive" frame, so SetButtonPassive restores
	/// the normal frame only for buttons it changed.
	/// </summary>
	private List<string> passives;

	/// <summary>
	/// Arrow control matching the mouse's quadrant around the player, chosen anew every LateUpdate.
	/// It is set to null when the mouse is over the shoot button and after free-movement handling,
	/// so a click there does not also step the player.
	/// </summary>
	private DirectionalControl mouseControl;

	private MapEntity target;

	public GameObject waitButton;

	public Vector2 skipButtonPosition = new Vector2(10f, 100f);

	/// <summary>
	/// Four arrow controls; each control's direction value indexes positions to find its adjacent
	/// tile.
	/// </summary>
	private DirectionalControl[] controls;

	/// <summary>
	/// Cache of up to two highlights named "shoot", so UpdateShootButtonPosition can move them
	/// along with the floating shoot button; it is reset to null whenever those highlights are
	/// removed.
	/// </summary>
	private GUIHilight[] shootHilights;

	/// <summary>
	/// Unit map offsets indexed by DirectionalControl.direction: 0 is +x, 1 is +y, 2 is -y and 3 is
	/// -x. Adding one to the player's map position gives the neighbouring tile.
	/// </summary>
	private Vector2[] positions = new Vector2[]
	{
		new Vector2(1f, 0f),
		new Vector2(0f, 1f),
		new Vector2(0f, -1f),
		new Vector2(-1f, 0f)
	};

	public Vector2 healingPotionPosition;

	public Vector2 manaPotionPosition;

	public Vector2 shootPosition;

	public Vector2 controlCenterPosition;

	public Vector2 cycleTargetPosition;

	public Vector2 gameMenuPosition;

	public Vector2 skipButtonPosition2 = new Vector2(10f, 100f);

	public Vector2 healingPotionPosition2;

	public Vector2 manaPotionPosition2;

	public Vector2 shootPosition2;

	public Vector2 controlCenterPosition2;

	public Vector2 cycleTargetPosition2;

	public Vector2 gameMenuPosition2;

	/// <summary>
	/// Offsets added to the base position computed in UpdateTandDPosition; CreateTAndDIcons also
	/// uses them as the initial rectangle origin, and the number sprites add their own offsets on
	/// top.
	/// </summary>
	public Vector3 toughnessPosition;

	public Vector3 deflectionPosition;

	public Vector3 toughnessNumberOffset;

	public Vector3 deflectionNumberOffset;

	public Vector2 rerollPosition;

	public Vector2 okPosition;

	public Vector2 rerollBackgroundPosition;

	/// <summary>
	/// Three 18x18 frames per stat, built in CreateButtons from texture columns 256, 276 and 296,
	/// on row 0 for toughness and row 20 for deflection.
	/// </summary>
	private UVRect[] toughnessUVs;

	private UVRect[] deflectionUVs;

	private GUITouchableSprite healingPotionButton;

	private GUITouchableSprite manaPotionButton;

	private GUITouchableSprite shootButton;

	private GUITouchableSprite gameMenuButton;

	private GUITouchableSprite characterMenuButton;

	private GUISprite healingPotionCount;

	private GUISprite manaPotionCount;

	private GUISprite controlCenter;

	private GUISprite toughnessIcon;

	private GUISprite deflectionIcon;

	private GUISprite toughnessNumber;

	private GUISprite deflectionNumber;

	private GUISprite shading;

	private GUISprite glow;

	private GUISprite combat;

	private GUITouchableSprite rerollButton;

	private GUITouchableSprite okButton;

	/// <summary>
	/// Set by ShowControls and cleared when controls hide in combat or a reroll prompt appears;
	/// LateUpdate draws the GUI cursor and movement marker only while it is true.
	/// </summary>
	public bool showMoveCursor;

	public Vector2 arrowOffset = new Vector2(0.04f, 0.04f);

	/// <summary>
	/// Screen-space offset added to the GUI cursor after it is placed on a tile.
	/// </summary>
	public Vector2 arrowPivotOffset = new Vector2(0f, 0f);

	public AudioClip potionClip;

	public AudioClip selectClip;

	private GUITouchableSprite skipButton;

	private Dictionary<string, string> tooltips;

	public Vector2 tooltipOffset = new Vector2(0f, -10f);

	private Vector2 zoomVector;

	private bool isZoom;

	private bool meleeAttackTut;

	private bool attackRollTut;

	private bool shootTut;

	private bool isVisible;

	/// <summary>
	/// Camera Follow component; HandleControl turns on smoothScroll before a single-step move.
	/// LateUpdate looks it up again by the "Main Camera" name if it is null.
	/// </summary>
	private Follow follow;

	/// <summary>
	/// Raised when ShowControls cannot finish because Start has not run yet or controls is null;
	/// LateUpdate then calls ShowControls again every frame until it completes.
	/// </summary>
	private bool retryShowControls;

	/// <summary>
	/// While true, CanUseButton accepts only "ok" and "reroll", and the visible property reports
	/// the interface as shown.
	/// </summary>
	private bool rerollVisible;

	public GameObject targetCirclePrefab;

	/// <summary>
	/// The two target circles are created on the first SetTarget call and afterwards only
	/// reactivated and moved. The second one uses its own texture, spins, sits at
	/// targetCircle2Offset, and drops into place in AnimateTargetCircle.
	/// </summary>
	private GameObject targetCircle;

	private GameObject targetCircle2;

	public Texture2D targetCircle2Texture;

	public Vector3 targetCircle2Offset = new Vector3(0f, 0f, 0.01f);

	private Vector3 targetCircle2Pos;

	/// <summary>
	/// Height above the target at which the second circle starts its drop animation.
	/// </summary>
	public float targetCircle2Move = 0.3f;

	public SkillPanel skillPanel;

	/// <summary>
	/// GUI sprite built from the "topleft" layout element; it draws the action arrow over the
	/// hovered or adjacent tile.
	/// </summary>
	private GUISprite cursor;

	/// <summary>
	/// Instantiates the prefab on first access and then reuses it. Because Unity's == treats
	/// destroyed objects as null, a destroyed marker is instantiated again on the next access.
	/// </summary>
	private GameObject movementMarker
	{
		get
		{
			if (this._movementMarker == null)
			{
				this._movementMarker = UnityEngine.Object.Instantiate(this.movementMarkerPrefab) as GameObject;
			}
			return this._movementMarker;
		}
	}

	/// <summary>
	/// MoveDone callback passed to RunTo by LateUpdate. Once the player arrives, it hides the
	/// controls, the quadrant arrow, the GUI cursor and the marker, then interacts with the
	/// targetMapObject stored before the walk.
	/// </summary>
	public void InteractAfterMovement()
	{
		this.HideControls();
		if (this.mouseControl != null)
		{
			this.mouseControl.Hide();
		}
		if (this.cursor != null)
		{
			GUISpriteUI.instance.hideSprite(this.cursor);
		}
		this.movementMarker.active = false;
		this.targetMapObject.Interact(this.player);
	}

	public static ControlLogic Instance
	{
		get
		{
			return ControlLogic.instance;
		}
	}

	public MapEntity currentTarget
	{
		get
		{
			return this.target;
		}
	}

	/// <summary>
	/// True while either the normal turn controls or the reroll prompt are up.
	/// </summary>
	public bool visible
	{
		get
		{
			return this.isVisible || this.rerollVisible;
		}
	}

	private MapEntity player
	{
		get
		{
			return PlayerLogic.Instance.entity;
		}
	}

	/// <summary>
	/// Clears the static reference so Instance returns null until the next Awake.
	/// </summary>
	public static void CleanUp()
	{
		ControlLogic.instance = null;
	}

	/// <summary>
	/// Changes only the flag; no sprites are shown or hidden.
	/// </summary>
	public void SetVisible(bool b)
	{
		UnityEngine.Debug.Log("IsVisible: " + b);
		this.isVisible = b;
	}

	/// <summary>
	/// Showing is refused while there is no target; hiding works in every case.
	/// </summary>
	public void SetEnemyNameVisibility(bool b)
	{
		if (b && this.target == null)
		{
			return;
		}
		if (this.enemyName != null)
		{
			this.enemyName.Hide(!b);
		}
	}

	public void NextTutorialPhase()
	{
	}

	/// <summary>
	/// Registers the singleton and decides which tutorials still show. In "Intro-ingame" only the
	/// shoot tutorial is suppressed. In "Intro-outside" the movement and dice tutorials are
	/// suppressed. In any other scene all four are marked as already shown. The panel layout is
	/// loaded here so CreateSprite and CreateButtons can use it.
	/// </summary>
	protected void Awake()
	{
		ControlLogic.instance = this;
		if (Application.loadedLevelName == "Intro-ingame")
		{
			this.directionsTut = false;
			this.meleeAttackTut = false;
			this.attackRollTut = false;
			this.shootTut = true;
		}
		else if (Application.loadedLevelName == "Intro-outside")
		{
			this.directionsTut = true;
			this.meleeAttackTut = false;
			this.attackRollTut = true;
			this.shootTut = false;
		}
		else
		{
			this.attackRollTut = true;
			this.directionsTut = true;
			this.meleeAttackTut = true;
			this.shootTut = true;
		}
		this.initialized = false;
		this.retryShowControls = false;
		this.panels = new GUIPanels(this.panelLayout);
	}

	/// <summary>
	/// Removing a listener that was never added leaves the delegate unchanged, and removing the
	/// last one leaves it null.
	/// </summary>
	public void AddPreTurnListener(ControlLogic.PreTurnAction listener)
	{
		this.preTurnListeners = (ControlLogic.PreTurnAction)Delegate.Combine(this.preTurnListeners, listener);
	}

	public void RemovePreTurnListener(ControlLogic.PreTurnAction listener)
	{
		this.preTurnListeners = (ControlLogic.PreTurnAction)Delegate.Remove(this.preTurnListeners, listener);
	}

	public void AddPlayerActionListener(ControlLogic.PlayerActed listener)
	{
		this.playerActionListeners = (ControlLogic.PlayerActed)Delegate.Combine(this.playerActionListeners, listener);
	}

	public void RemovePlayerActionListener(ControlLogic.PlayerActed listener)
	{
		this.playerActionListeners = (ControlLogic.PlayerActed)Delegate.Remove(this.playerActionListeners, listener);
	}

	/// <summary>
	/// Moves the shoot button, and any shoot highlights, onto the current target's screen position.
	/// It does nothing while the button is hidden or there is no target.
	/// </summary>
	public void UpdateShootButtonPosition()
	{
		if (this.shootButton.hidden || this.target == null)
		{
			return;
		}
		// Rebuilds the shoot highlight cache by scanning hilights for entries named "shoot"
		// whenever the cache or either of its slots is empty.
		if (this.shootHilights == null || this.shootHilights[0] == null || this.shootHilights[1] == null)
		{
			int count = 0;
			if (this.hilights != null)
			{
				foreach (GUIHilight hilight in this.hilights)
				{
					if (hilight.name == "shoot")
					{
						if (this.shootHilights == null)
						{
							this.shootHilights = new GUIHilight[2];
						}
						this.shootHilights[count++] = hilight;
					}
				}
			}
		}
		// WorldToScreenPoint measures y from the bottom, while GUI sprites measure from the top.
		// With a 320-pixel-high screen, a point at y 100 becomes 220.
		Vector2 screenPos = Camera.main.WorldToScreenPoint(this.target.transform.position);
		screenPos.y = (float)Screen.height - screenPos.y;
		this.shootPosition = screenPos;
		if (this.shootHilights != null)
		{
			GUIHilight[] array = this.shootHilights;
			for (int i = 0; i < array.Length; i++)
			{
				GUIHilight shootHilight = array[i];
				if (shootHilight != null)
				{
					// The highlight goes at the button's centre: the target screen position plus
					// the layout offset of "shoot" plus half its size.
					shootHilight.SetPosition(this.shootPosition + this.panels.GetElementPosition("shoot") + this.panels.GetSize("shoot") * 0.5f);
				}
			}
		}
		this.shootButton.SetPosition(screenPos + this.panels.GetElementPosition("shoot"));
	}

	/// <summary>
	/// Shows the shoot button only when the player has a ranged weapon and a target. While the
	/// button is hidden, UpdateShootButtonPosition skips it, so LateUpdate's per-frame call
	/// positions it on the next frame. The shoot tutorial fires once, when the target can be shot
	/// and no melee attack is available.
	/// </summary>
	public void UpdateShootButton()
	{
		if (this.player == null || this.shootButton == null)
		{
			return;
		}
		if (this.player.HasRangedWeapon())
		{
			if (this.target != null)
			{
				this.UpdateShootButtonPosition();
			}
			else
			{
				GUISpriteUI.instance.hideSprite(this.shootButton);
			}
			if (this.shootButton.hidden && this.target != null)
			{
				GUISpriteUI.instance.showSprite(this.shootButton);
			}
			if (this.target != null && !this.canMelee && !this.shootTut && this.player.CanShoot(this.target))
			{
				this.shootTut = true;
				IngameUI.instance.ShowTutorial("TUTORIAL_SHOOTBUTTON");
				this.Hilight(this.shootPosition + this.panels.GetElementPosition("shoot") + this.panels.GetSize("shoot") * 0.5f, "shoot");
			}
		}
		else
		{
			GUISpriteUI.instance.hideSprite(this.shootButton);
		}
	}

	/// <summary>
	/// Builds the GUI sprites, the enemy name and tooltip texts, and the four arrow controls
	/// (parented to this object), then marks the component initialized. HideControls comes after
	/// initialized is set because it returns early before that.
	/// </summary>
	protected void Start()
	{
		this.follow = (Follow)Camera.main.GetComponent(typeof(Follow));
		if (this.controls == null)
		{
			this.controls = new DirectionalControl[4];
		}
		this.CreateButtons();
		// Both texts are created at the screen centre with z 1000; their OnStart callbacks then
		// place or hide them.
		this.enemyName = IngameUI.instance.CreateSpriteText("Enemy", "Small Font", new SpriteText.OnStart(this.EnemyTextOnStart), Screen.width / 2, Screen.height / 2, 1000f);
		this.enemyName.alignment = SpriteText.Alignment_Type.Center;
		this.enemyName.anchor = SpriteText.Anchor_Pos.Lower_Center;
		this.tooltip = IngameUI.instance.CreateSpriteText("Tooltip", "Small Font", new SpriteText.OnStart(this.TooltipOnStart), Screen.width / 2, Screen.height / 2, 1000f);
		this.tooltip.anchor = SpriteText.Anchor_Pos.Upper_Center;
		this.tooltip.alignment = SpriteText.Alignment_Type.Center;
		this.tooltip.maxWidth = 500f;
		for (int i = 0; i < 4; i++)
		{
			if (this.controls[i] == null)
			{
				this.controls[i] = (UnityEngine.Object.Instantiate(this.arrowObjects[i], Vector3.zero, Quaternion.identity) as GameObject).GetComponent(typeof(DirectionalControl)) as DirectionalControl;
				this.controls[i].transform.parent = base.transform;
			}
		}
		this.initialized = true;
		this.HideControls();
	}

	/// <summary>
	/// Start callback for the enemy name text: it is positioned if a target already exists,
	/// otherwise hidden.
	/// </summary>
	public void EnemyTextOnStart(GameObject go)
	{
		if (this.target != null)
		{
			this.enemyName.PositionOnScreen();
		}
		else
		{
			this.enemyName.Hide(true);
		}
	}

	public void TooltipOnStart(GameObject go)
	{
		// Start callback that keeps the tooltip hidden until ShowButton fills it in.
		this.tooltip.Hide(true);
	}

	/// <summary>
	/// Builds the panel layout on demand if it is still null, then creates the named layout
	/// element.
	/// </summary>
	public GUISprite CreateSprite(string name)
	{
		if (this.panels == null)
		{
			this.panels = new GUIPanels(this.panelLayout);
		}
		return this.panels.CreateElement(name);
	}

	public void UpdateSkillPanel()
	{
		if (this.skillPanel != null)
		{
			this.skillPanel.UpdatePanel(PlayerLogic.Instance.entity.talents);
		}
	}

	/// <summary>
	/// isVisible becomes true 0.1 seconds after ShowControls rather than at once, so every
	/// LateUpdate input check gated on isVisible stays off for that interval.
	/// </summary>
	public IEnumerator SetVisibleTrue()
	{
		yield return new WaitForSeconds(0.1f);
		this.isVisible = true;
		yield break;
	}

	/// <summary>
	/// Opens the player's turn. If Start has not run, it only sets retryShowControls. Otherwise it
	/// shows the movement tutorial once, picks a target, and shows the GUI, the buttons, the potion
	/// counts and the skill panel. The d-pad centre appears only when the d-pad setting is on. If
	/// controls is still null the retry flag is set; otherwise the shoot button, the
	/// toughness/deflection display and the arrows are refreshed.
	/// </summary>
	public void ShowControls()
	{
		if (!this.initialized)
		{
			this.retryShowControls = true;
			return;
		}
		if (!this.directionsTut)
		{
			this.directionsTut = true;
			IngameUI.instance.ShowTutorial("TUTORIAL_MOVEMENT");
		}
		this.showMoveCursor = true;
		EntitiesLogic.Instance.FindNextTarget();
		GUILogic.instance.ShowIngameGUI();
		GUISpriteUI.instance.showSprite(this.skipButton);
		GUISpriteUI.instance.showSprite(this.healingPotionButton);
		GUISpriteUI.instance.showSprite(this.healingPotionCount);
		GUISpriteUI.instance.showSprite(this.manaPotionButton);
		GUISpriteUI.instance.showSprite(this.manaPotionCount);
		GUISpriteUI.instance.showSprite(this.characterMenuButton);
		GUISpriteUI.instance.showSprite(this.shading);
		GUISpriteUI.instance.showSprite(this.combat);
		if (Settings.useDPad)
		{
			GUISpriteUI.instance.showSprite(this.controlCenter);
		}
		GUISpriteUI.instance.showSprite(this.gameMenuButton);
		this.UpdateSkillPanel();
		if (this.skillPanel != null)
		{
			this.skillPanel.Show();
		}
		base.StartCoroutine(this.SetVisibleTrue());
		this.UpdatePotionCount();
		if (this.controls == null)
		{
			this.retryShowControls = true;
			return;
		}
		this.retryShowControls = false;
		this.UpdateShootButton();
		this.UpdateToughnessAndDeflection();
		this.UpdateDPad();
	}

	/// <summary>
	/// For each of the four arrows, classifies the adjacent tile in that arrow's direction. Any
	/// Attack result sets canMelee and shows the melee tutorial once. Each arrow is shown first and
	/// then hidden again if its tile allows no action.
	/// </summary>
	public void UpdateDPad()
	{
		this.canMelee = false;
		for (int i = 0; i < 4; i++)
		{
			Tile tileAt = TilemapLogic.Instance.GetTileAt(this.player.Position + this.positions[this.controls[i].direction]);
			this.controls[i].Show();
			this.controls[i].type = this.GetControlFor(tileAt);
			if (this.controls[i].type == ControlLogic.ControlType.Attack)
			{
				this.canMelee = true;
				if (!this.meleeAttackTut)
				{
					IngameUI.instance.ShowTutorial("TUTORIAL_ATTACK");
					this.meleeAttackTut = true;
				}
			}
			if (this.controls[i].type == ControlLogic.ControlType.None)
			{
				this.controls[i].Hide();
			}
		}
	}

	/// <summary>
	/// Classifies a tile in priority order. A missing or unwalkable tile gives None. If an entity
	/// is there and the player can attack, a Hostile entity gives Attack and a Friendly one gives
	/// Talk; any other entity type leaves None. Otherwise, including an occupied tile when
	/// CanAttack is false, an active interactive object gives Grab, or Move if the player can move.
	/// </summary>
	public ControlLogic.ControlType GetControlFor(Tile tile)
	{
		ControlLogic.ControlType result = ControlLogic.ControlType.None;
		if (tile != null && tile.walkable)
		{
			Vector2 mapPos = new Vector2((float)tile.x, (float)tile.y);
			MapEntity mapEntity;
			if ((mapEntity = EntitiesLogic.Instance.EntityAt(mapPos)) != null && this.player.CanAttack())
			{
				if (mapEntity.type == EntityType.Hostile)
				{
					result = ControlLogic.ControlType.Attack;
				}
				if (mapEntity.type == EntityType.Friendly)
				{
					result = ControlLogic.ControlType.Talk;
				}
			}
			else
			{
				InteractiveEntity interactive;
				if ((interactive = TilemapLogic.Instance.EntityAt(mapPos)) != null && interactive.isActive)
				{
					result = ControlLogic.ControlType.Grab;
				}
				else if (this.player.CanMove())
				{
					result = ControlLogic.ControlType.Move;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Ends the player's turn.
	/// </summary>
	public void PlayerHasMoved()
	{
		this.player.EndTurn();
	}

	public void HideControls()
	{
		this.HideControls(false);
	}

	/// <summary>
	/// Returns before Start or before the icons exist; the number sprites are checked separately
	/// because UpdateToughnessAndDeflection creates them later.
	/// </summary>
	public void HideToughnessAndDeflection()
	{
		if (!this.initialized)
		{
			return;
		}
		if (this.toughnessIcon == null)
		{
			return;
		}
		GUISpriteUI.instance.hideSprite(this.toughnessIcon);
		if (this.toughnessNumber != null)
		{
			GUISpriteUI.instance.hideSprite(this.toughnessNumber);
		}
		GUISpriteUI.instance.hideSprite(this.deflectionIcon);
		if (this.deflectionNumber != null)
		{
			GUISpriteUI.instance.hideSprite(this.deflectionNumber);
		}
	}

	/// <summary>
	/// Has no initialized or null guard on the icons, so CreateTAndDIcons must have run first.
	/// </summary>
	public void ShowToughnessAndDeflection()
	{
		UnityEngine.Debug.Log("Show T&D");
		GUISpriteUI.instance.showSprite(this.toughnessIcon);
		if (this.toughnessNumber != null)
		{
			GUISpriteUI.instance.showSprite(this.toughnessNumber);
		}
		GUISpriteUI.instance.showSprite(this.deflectionIcon);
		if (this.deflectionNumber != null)
		{
			GUISpriteUI.instance.showSprite(this.deflectionNumber);
		}
	}

	public void SetShadingVisible(bool b)
	{
		if (!b)
		{
			GUISpriteUI.instance.hideSprite(this.shading);
		}
		else
		{
			GUISpriteUI.instance.showSprite(this.shading);
		}
	}

	/// <summary>
	/// Force-hides the arrows and highlights plus every button, the GUI cursor and the skill panel;
	/// CreateButtons calls it so everything starts hidden.
	/// </summary>
	public void HideAll()
	{
		this.HideControls(true);
		GUISpriteUI.instance.hideSprite(this.skipButton);
		GUISpriteUI.instance.hideSprite(this.shootButton);
		GUISpriteUI.instance.hideSprite(this.healingPotionButton);
		GUISpriteUI.instance.hideSprite(this.healingPotionCount);
		GUISpriteUI.instance.hideSprite(this.manaPotionButton);
		GUISpriteUI.instance.hideSprite(this.manaPotionCount);
		GUISpriteUI.instance.hideSprite(this.gameMenuButton);
		GUISpriteUI.instance.hideSprite(this.characterMenuButton);
		GUISpriteUI.instance.hideSprite(this.shading);
		GUISpriteUI.instance.hideSprite(this.cursor);
		GUISpriteUI.instance.hideSprite(this.combat);
		if (this.skillPanel != null)
		{
			this.skillPanel.Hide();
		}
	}

	/// <summary>
	/// Does nothing before Start, or when the controls are already hidden and not forced. The
	/// arrows and d-pad centre are hidden only in combat or when forced, so outside combat they
	/// remain. A forced hide destroys highlights; an ordinary hide lets them expire.
	/// </summary>
	public void HideControls(bool forceHide)
	{
		if (!this.initialized)
		{
			return;
		}
		if (!this.isVisible && !forceHide)
		{
			return;
		}
		this.isVisible = false;
		SpriteCursor.instance.Show();
		this.cursor.hidden = true;
		if (EntitiesLogic.Instance.activeMonsters || forceHide)
		{
			this.showMoveCursor = false;
			DirectionalControl[] array = this.controls;
			for (int i = 0; i < array.Length; i++)
			{
				DirectionalControl directionalControl = array[i];
				if (directionalControl != null)
				{
					directionalControl.Hide();
				}
			}
			GUISpriteUI.instance.hideSprite(this.controlCenter);
		}
		if (forceHide)
		{
			this.RemoveHilights();
		}
		else
		{
			this.ExpireHilights();
		}
		// The shoot button is flagged hidden directly rather than through hideSprite.
		this.shootButton.hidden = true;
		this.tooltip.Hide(true);
	}

	/// <summary>
	/// Returns the index of the entry in controls that compares equal to the given object, or -1
	/// when none does.
	/// </summary>
	private int GetControlDirection(GameObject go)
	{
		for (int i = 0; i < this.controls.Length; i++)
		{
			if (go == this.controls[i])
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// If the dead entity is the current target, clears the target, hides both circles and blanks
	/// the enemy name. The toughness/deflection refresh hides those icons because the target is now
	/// null.
	/// </summary>
	public void EntityDied(MapEntity dead)
	{
		if (this.target == dead)
		{
			this.target = null;
			if (this.targetCircle != null)
			{
				this.targetCircle.active = false;
				this.targetCircle2.active = false;
			}
			this.UpdateToughnessAndDeflection();
			if (this.enemyName != null)
			{
				this.enemyName.Text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Restores the GUI after a menu closes, reloads the skill icons and starts the turn controls
	/// again.
	/// </summary>
	public void MenuClosed()
	{
		GUILogic.instance.Show();
		this.RefreshSkillPanel();
		this.ShowControls();
	}

	public void RefreshSkillPanel()
	{
		if (this.skillPanel != null)
		{
			this.skillPanel.AddIconsToTexture(PlayerLogic.Instance.GetComponent(typeof(TalentLogic)) as TalentLogic);
		}
	}

	/// <summary>
	/// Reads both potion counts from the player's sheet and redraws the two number sprites.
	/// </summary>
	private void UpdatePotionCount()
	{
		int healingCount = PlayerLogic.Instance.sheet.GetPotionCount(PotionType.Healing);
		int manaCount = PlayerLogic.Instance.sheet.GetPotionCount(PotionType.Mana);
		GUILogic.SetNumber(this.healingPotionCount, healingCount, false);
		GUILogic.SetNumber(this.manaPotionCount, manaCount, false);
	}

	public void ShowExpTutorial()
	{
	}

	/// <summary>
	/// Creates both stat icons at their configured positions, sized and textured from the layout's
	/// "toughness" and "deflection" entries, at depth -10.
	/// </summary>
	private void CreateTAndDIcons()
	{
		Vector2 size = this.panels.GetSize("toughness");
		Vector2 deflectionSize = this.panels.GetSize("deflection");
		this.toughnessIcon = GUISpriteUI.instance.addSprite(new Rect(this.toughnessPosition.x, this.toughnessPosition.y, size.x, size.y), this.panels.GetUV("toughness"), -10);
		this.deflectionIcon = GUISpriteUI.instance.addSprite(new Rect(this.deflectionPosition.x, this.deflectionPosition.y, deflectionSize.x, deflectionSize.y), this.panels.GetUV("deflection"), -10);
	}

	/// <summary>
	/// Places the enemy name and stat icons next to the target's screen position. The name uses
	/// centre-relative coordinates with y negated: on a 480x320 screen with position (300, 100) and
	/// the default (40, 0) offset, it lands at x 300-240+40 = 100 and y -100-160 = -260. The icons
	/// go 20 pixels right and 15 up from the position, at z -3.
	/// </summary>
	public void UpdateTandDPosition(Vector2 position)
	{
		if (this.target == null || !this.initialized)
		{
			return;
		}
		if (this.toughnessIcon == null)
		{
			this.CreateTAndDIcons();
		}
		if (this.enemyName != null)
		{
			this.enemyName.screenPos.x = position.x - (float)(Screen.width / 2) + this.enemyNameOffset.x;
			this.enemyName.screenPos.y = -position.y - (float)(Screen.height / 2) + this.enemyNameOffset.y;
			this.enemyName.PositionOnScreen();
		}
		position += new Vector2(20f, -15f);
		Vector3 basePos = new Vector3(position.x, position.y, -3f);
		this.toughnessIcon.clientTransform.position = basePos + this.toughnessPosition;
		this.deflectionIcon.clientTransform.position = basePos + this.deflectionPosition;
		if (this.toughnessNumber != null)
		{
			this.toughnessNumber.clientTransform.position = basePos + this.toughnessPosition + this.toughnessNumberOffset;
			this.deflectionNumber.clientTransform.position = basePos + this.deflectionPosition + this.deflectionNumberOffset;
			this.toughnessNumber.transform();
			this.deflectionNumber.transform();
		}
		this.toughnessIcon.transform();
		this.deflectionIcon.transform();
	}

	/// <summary>
	/// Hides the stat icons when there is no enabled target and shows them otherwise, creating the
	/// icons first if needed. On the first call with a target, it creates the number sprites 3
	/// pixels inside each icon with frames for the target's melee toughness and deflection, then
	/// returns. Later calls only swap their UV frames.
	/// </summary>
	public void UpdateToughnessAndDeflection()
	{
		if (!this.initialized)
		{
			return;
		}
		if (this.toughnessIcon == null || this.deflectionIcon == null)
		{
			this.CreateTAndDIcons();
		}
		if (this.currentTarget == null || !this.currentTarget.enabled)
		{
			if (!this.toughnessIcon.hidden)
			{
				GUISpriteUI.instance.hideSprite(this.toughnessIcon);
				GUISpriteUI.instance.hideSprite(this.deflectionIcon);
				if (this.toughnessNumber != null)
				{
					GUISpriteUI.instance.hideSprite(this.toughnessNumber);
					GUISpriteUI.instance.hideSprite(this.deflectionNumber);
				}
			}
			return;
		}
		if (this.toughnessIcon.hidden)
		{
			GUISpriteUI.instance.showSprite(this.toughnessIcon);
			GUISpriteUI.instance.showSprite(this.deflectionIcon);
			if (this.toughnessNumber != null)
			{
				GUISpriteUI.instance.showSprite(this.toughnessNumber);
				GUISpriteUI.instance.showSprite(this.deflectionNumber);
			}
		}
		if (this.toughnessNumber == null)
		{
			Vector2 size = this.panels.GetSize("numbers");
			Rect position = new Rect(this.toughnessPosition.x + 3f, this.toughnessPosition.y + 3f, size.x, size.y);
			Rect deflectionRect = new Rect(this.deflectionPosition.x + 3f, this.deflectionPosition.y + 3f, size.x, size.y);
			UnityEngine.Debug.Log(this.currentTarget.name);
			this.toughnessNumber = GUISpriteUI.instance.addSprite(position, GUILogic.instance.GetLevelNumber(this.currentTarget.characterSheet.GetToughness(AttackType.Melee)), -12);
			this.deflectionNumber = GUISpriteUI.instance.addSprite(deflectionRect, GUILogic.instance.GetLevelNumber(this.currentTarget.characterSheet.GetDeflection()), -12);
			return;
		}
		this.toughnessNumber.uvFrame = GUILogic.instance.GetLevelNumber(this.currentTarget.characterSheet.GetToughness(AttackType.Melee));
		this.deflectionNumber.uvFrame = GUILogic.instance.GetLevelNumber(this.currentTarget.characterSheet.GetDeflection());
	}

	/// <summary>
	/// Repositions every layout sprite for the current screen, keeps reroll and ok hidden unless a
	/// reroll prompt is active, and refreshes each arrow's hit rectangle.
	/// </summary>
	public void SetControlPositions(bool alt)
	{
		this.panels.RepositionAllSprites();
		this.UpdateShootButton();
		if (!this.rerollVisible)
		{
			GUISpriteUI.instance.hideSprite(this.rerollButton);
			GUISpriteUI.instance.hideSprite(this.okButton);
		}
		DirectionalControl[] array = this.controls;
		for (int i = 0; i < array.Length; i++)
		{
			DirectionalControl directionalControl = array[i];
			if (directionalControl != null)
			{
				directionalControl.RefrestHitRect();
			}
		}
	}

	/// <summary>
	/// Scales x and y by the size multipliers and keeps z: with double size on, (3, 5, 7) becomes
	/// (6, 10, 7).
	/// </summary>
	public static Vector3 CalculateScreenPos(Vector3 pos)
	{
		Vector3 screenPos = ControlLogic.CalculateScreenPos(new Vector2(pos.x, pos.y));
		screenPos.z = pos.z;
		return screenPos;
	}

	/// <summary>
	/// 2 when the double-size setting is on, otherwise 1; yMulti follows the same rule.
	/// </summary>
	public static float xMulti
	{
		get
		{
			if (Settings.DoubleSize)
			{
				return 2f;
			}
			return 1f;
		}
	}

	public static float yMulti
	{
		get
		{
			if (Settings.DoubleSize)
			{
				return 2f;
			}
			return 1f;
		}
	}

	public static Vector2 CalculateScreenPos(Vector2 pos)
	{
		Vector2 result = pos;
		result.x *= ControlLogic.xMulti;
		result.y *= ControlLogic.yMulti;
		return result;
	}

	/// <summary>
	/// Scales only x, leaving y unchanged.
	/// </summary>
	private Vector2 CalculateScreenPosX(Vector2 pos)
	{
		Vector2 result = pos;
		result.x *= ControlLogic.xMulti;
		return result;
	}

	/// <summary>
	/// Doubles width and height under double size and leaves the position as it is; AdjustSize2
	/// does the same.
	/// </summary>
	public static Rect AdjustSize(Rect r)
	{
		Rect result = r;
		if (Settings.DoubleSize)
		{
			result.width *= 2f;
			result.height *= 2f;
		}
		return result;
	}

	public static Rect AdjustSize2(Rect r)
	{
		Rect result = r;
		if (Settings.DoubleSize)
		{
			result.width *= 2f;
			result.height *= 2f;
		}
		return result;
	}

	/// <summary>
	/// Under double size, scales the position from a 480x320 reference to the current screen and
	/// doubles the size. On a 960x640 screen, (100, 50, 20, 10) becomes (200, 100, 40, 20). Without
	/// double size the rectangle is returned unchanged.
	/// </summary>
	public static Rect AdjustSizeAndPosition(Rect r)
	{
		Rect result = r;
		if (Settings.DoubleSize)
		{
			float scaleX = (float)Screen.width / 480f;
			float scaleY = (float)Screen.height / 320f;
			Vector2 scaledPos = new Vector2(r.x * scaleX, r.y * scaleY);
			result.x = scaledPos.x;
			result.y = scaledPos.y;
			result.width *= 2f;
			result.height *= 2f;
		}
		return result;
	}

	/// <summary>
	/// Creates every layout sprite once. The touchable elements are cast with "as", so an element
	/// that is not touchable comes back null. The d-pad centre exists only when the d-pad setting
	/// is on. The shoot button must exist before SetControlPositions, which updates it, and the
	/// cursor must exist before HideAll, which hides it.
	/// </summary>
	private void CreateButtons()
	{
		if (this.panels == null)
		{
			this.panels = new GUIPanels(this.panelLayout);
		}
		this.width = Screen.width;
		Vector2 textureSize = GUISpriteUI.instance.textureSize;
		this.toughnessUVs = new UVRect[3];
		this.deflectionUVs = new UVRect[3];
		for (int i = 0; i < 3; i++)
		{
			// Column for frame i is 256 + 20i (256, 276, 296), leaving a 2-pixel gap between
			// 18-pixel frames.
			this.toughnessUVs[i] = new UVRect(256 + i * 20, 0, 18, 18, textureSize);
			this.deflectionUVs[i] = new UVRect(256 + i * 20, 20, 18, 18, textureSize);
		}
		this.skipButton = (this.panels.CreateElement("skip") as GUITouchableSprite);
		this.healingPotionButton = (this.panels.CreateElement("healing") as GUITouchableSprite);
		this.manaPotionButton = (this.panels.CreateElement("mana") as GUITouchableSprite);
		this.gameMenuButton = (this.panels.CreateElement("gamemenu") as GUITouchableSprite);
		this.shootButton = (this.panels.CreateElement("shoot") as GUITouchableSprite);
		this.characterMenuButton = (this.panels.CreateElement("character") as GUITouchableSprite);
		this.shading = this.panels.CreateElement("shading");
		this.combat = this.panels.CreateElement("combat");
		if (Settings.useDPad)
		{
			this.controlCenter = this.panels.CreateElement("center");
		}
		GUISpriteUI.instance.hideSprite(this.toughnessIcon);
		GUISpriteUI.instance.hideSprite(this.deflectionIcon);
		GUISpriteUI.instance.hideSprite(this.controlCenter);
		this.rerollButton = (this.panels.CreateElement("reroll") as GUITouchableSprite);
		this.okButton = (this.panels.CreateElement("ok") as GUITouchableSprite);
		this.HideReroll();
		this.healingPotionCount = GUILogic.CreateNumberSprite("healingCount", PlayerLogic.Instance.entity.characterSheet.GetPotionCount(PotionType.Healing), false);
		this.manaPotionCount = GUILogic.CreateNumberSprite("manaCount", PlayerLogic.Instance.entity.characterSheet.GetPotionCount(PotionType.Mana), false);
		this.SetControlPositions(Settings.altControls);
		this.cursor = this.CreateSprite("topleft");
		this.HideAll();
	}

	/// <summary>
	/// Shows the ok/reroll prompt at a point given with y measured from the bottom, flipped to
	/// top-down and then clamped. With height 320 and bottom margin 200, an input y of 50 becomes
	/// 270 and is clamped to 120. The top and left limits are applied after the bottom and right
	/// ones, so they win if the margins overlap. The named button, if any, is highlighted at its
	/// centre.
	/// </summary>
	public void ShowReroll(ControlLogic.RerollAction rerollCallback, ControlLogic.RerollAction okCallback, Vector2 rerollPos, string hilightButton)
	{
		this.rerollVisible = true;
		this.rerollCallback = rerollCallback;
		this.okCallback = okCallback;
		rerollPos.y = (float)Screen.height - rerollPos.y;
		if (rerollPos.y > (float)(Screen.height - this.rerollConstraintBottom))
		{
			rerollPos.y = (float)(Screen.height - this.rerollConstraintBottom);
		}
		if (rerollPos.y < (float)this.rerollConstraintTop)
		{
			rerollPos.y = (float)this.rerollConstraintTop;
		}
		if (rerollPos.x > (float)(Screen.width - this.rerollConstraintRight))
		{
			rerollPos.x = (float)(Screen.width - this.rerollConstraintRight);
		}
		if (rerollPos.x < (float)this.rerollConstraintLeft)
		{
			rerollPos.x = (float)this.rerollConstraintLeft;
		}
		this.okButton.SetPosition(rerollPos + this.panels.GetElementPosition("ok"));
		this.rerollButton.SetPosition(rerollPos + this.panels.GetElementPosition("reroll"));
		if (hilightButton != null)
		{
			this.Hilight(rerollPos + this.panels.GetElementPosition(hilightButton) + this.panels.GetSize(hilightButton) * 0.5f, hilightButton);
		}
		this.showMoveCursor = false;
		GUISpriteUI.instance.showSprite(this.rerollButton);
		GUISpriteUI.instance.showSprite(this.okButton);
	}

	/// <summary>
	/// Highlights a layout element at the centre of its default layout position.
	/// </summary>
	public void Hilight(string button)
	{
		this.Hilight(this.panels.GetElementPosition(button) + this.panels.GetSize(button) * 0.5f, button);
	}

	/// <summary>
	/// Does nothing unless tutorials are enabled; creates the highlight list on first use and adds
	/// highlights through a coroutine.
	/// </summary>
	public void Hilight(Vector2 position, string name)
	{
		if (Meta.tutorialsEnabled)
		{
			if (this.hilights == null)
			{
				this.hilights = new List<GUIHilight>();
			}
			base.StartCoroutine(this.AddHilights(position, name));
		}
	}

	/// <summary>
	/// Adds one highlight now and a second after secondHilightDelay, but only if a highlight of
	/// that name is still listed. ExpireHilights leaves entries in the list, so only RemoveHilight
	/// or RemoveHilights cancels the second one.
	/// </summary>
	private IEnumerator AddHilights(Vector2 position, string name)
	{
		this.hilights.Add(GUIHilight.Create(position, name));
		yield return new WaitForSeconds(this.secondHilightDelay);
		if (this.HasHilight(name))
		{
			this.hilights.Add(GUIHilight.Create(position, name));
		}
		yield break;
	}

	/// <summary>
	/// Expects hilights to be non-null; AddHilights calls it only after the list exists.
	/// </summary>
	public bool HasHilight(string name)
	{
		foreach (GUIHilight hilight in this.hilights)
		{
			if (hilight.name == name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clears the reroll flag and hides both prompt buttons.
	/// </summary>
	public void HideReroll()
	{
		this.rerollVisible = false;
		GUISpriteUI.instance.hideSprite(this.rerollButton);
		GUISpriteUI.instance.hideSprite(this.okButton);
	}

	/// <summary>
	/// Called for every layout button each frame. Only "shoot" can become passive, when the player
	/// cannot shoot the current target; the result is also applied to the button's frame.
	/// </summary>
	public bool CheckPassive(string name)
	{
		bool passive = false;
		if (name != null)
		{
			if (name == "shoot")
			{
				if (!this.player.CanShoot(this.target))
				{
					passive = true;
				}
			}
		}
		this.SetButtonPassive(name, passive);
		return passive;
	}

	/// <summary>
	/// Passive buttons switch to their "&lt;name&gt;.passive" frame and are recorded. A non-passive
	/// request restores the normal frame only for names recorded earlier, so the frames of other
	/// buttons are left alone.
	/// </summary>
	private void SetButtonPassive(string name, bool passive)
	{
		if (this.passives == null)
		{
			this.passives = new List<string>();
		}
		if (passive)
		{
			this.panels.GetSprite(name).uvFrame = this.panels.GetUV(name + ".passive");
			this.passives.Add(name);
		}
		else if (this.passives.Contains(name))
		{
			this.panels.GetSprite(name).uvFrame = this.panels.GetUV(name);
			this.passives.Remove(name);
		}
	}

	/// <summary>
	/// During a reroll prompt, only ok and reroll are usable. Otherwise nothing is usable while the
	/// controls are hidden, shoot requires its button to be showing, potions require one that can
	/// be consumed, and any other name is allowed.
	/// </summary>
	public bool CanUseButton(string name)
	{
		if (this.rerollVisible)
		{
			if (name == "ok" || name == "reroll")
			{
				return true;
			}
			return false;
		}
		else
		{
			if (name == "shoot" && this.shootButton.hidden)
			{
				return false;
			}
			if (!this.isVisible)
			{
				return false;
			}
			if (name != null)
			{
				if (name == "healing")
				{
					return PlayerLogic.Instance.sheet.CanConsumePotion(PotionType.Healing);
				}
				if (name == "mana")
				{
					return PlayerLogic.Instance.sheet.CanConsumePotion(PotionType.Mana);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Acts on the selected menu entry. 0 resumes. 2 saves the player, entities, level and save
	/// game, then loads the main menu. 3 saves level progress unless monsters are active, in which
	/// case it shows a floating message, and then resumes. 4 refreshes the player's sheet, idles
	/// the entity and reloads the level. Other values do nothing here.
	/// </summary>
	public void GameMenuClosed(int selected)
	{
		if (selected == 0)
		{
			GUILogic.instance.Show();
			this.ShowControls();
		}
		if (selected == 2)
		{
			PlayerLogic.Instance.Save(false);
			EntitiesLogic.Instance.SaveEntities();
			TilemapLogic.Instance.SaveLevel();
			SaveGame.Save();
			Meta.LoadMainMenu();
		}
		if (selected == 3)
		{
			if (EntitiesLogic.Instance.activeMonsters)
			{
				Floaters.instance.Create("Cannot save in \ncombat", Color.white);
			}
			else
			{
				PlayerLogic.Instance.SaveLevelProgress();
			}
			GUILogic.instance.Show();
			this.ShowControls();
		}
		if (selected == 4)
		{
			UnityEngine.Debug.Log("RESTART!");
			PlayerLogic.Instance.sheet.Refresh();
			PlayerLogic.Instance.entity.GoIdle();
			PlayerLogic.Instance.UpdateStatusBar();
			GUILogic.instance.Hide();
			Meta.ReloadLevel();
		}
	}

	/// <summary>
	/// Destroys every highlight object, empties the list and drops the shoot cache.
	/// </summary>
	public void RemoveHilights()
	{
		if (this.hilights != null)
		{
			foreach (GUIHilight hilight in this.hilights)
			{
				UnityEngine.Object.Destroy(hilight.gameObject);
			}
			this.hilights.Clear();
		}
		this.shootHilights = null;
	}

	/// <summary>
	/// Asks each highlight to expire but keeps it in the list.
	/// </summary>
	public void ExpireHilights()
	{
		if (this.hilights != null)
		{
			foreach (GUIHilight hilight in this.hilights)
			{
				hilight.Expire();
			}
		}
	}

	/// <summary>
	/// Matches are collected first and removed afterwards, because removing from a List inside its
	/// own foreach would throw InvalidOperationException.
	/// </summary>
	public void RemoveHilight(string name)
	{
		if (this.hilights == null)
		{
			return;
		}
		List<GUIHilight> list = new List<GUIHilight>();
		foreach (GUIHilight hilight in this.hilights)
		{
			if (hilight.name == name)
			{
				list.Add(hilight);
			}
		}
		foreach (GUIHilight removed in list)
		{
			this.hilights.Remove(removed);
			UnityEngine.Object.Destroy(removed.gameObject);
		}
		if (name == "shoot")
		{
			this.shootHilights = null;
		}
	}

	/// <summary>
	/// Ignored while an event runs or the loading screen is up. The pressed button's highlight is
	/// removed and the rest expire. During a reroll prompt only reroll and ok act, and the method
	/// returns afterwards for every name. Otherwise it handles potions, skip, menus and shoot.
	/// </summary>
	public void ActivateButton(string name)
	{
		if (Meta.eventRunning || Meta.loadingScreenVisible)
		{
			return;
		}
		this.RemoveHilight(name);
		this.ExpireHilights();
		if (this.rerollVisible)
		{
			this.RemoveHilight("reroll");
			this.RemoveHilight("ok");
			if (name == "reroll")
			{
				// The prompt is hidden before the callback runs, so a callback that opens a new
				// prompt through ShowReroll is not hidden right afterwards.
				this.HideReroll();
				this.rerollCallback();
				PlayerLogic.Instance.audio.PlayOneShot(this.selectClip);
				this.tooltip.Hide(true);
			}
			if (name == "ok")
			{
				PlayerLogic.Instance.audio.PlayOneShot(this.selectClip);
				this.HideReroll();
				this.okCallback();
				this.tooltip.Hide(true);
			}
			return;
		}
		if (name != null)
		{
			if (name == "healing")
			{
				// Effects apply only if the potion was actually consumed; the controls reappear
				// one second later through Invoke.
				if (PlayerLogic.Instance.sheet.ConsumePotion(PotionType.Healing))
				{
					PlayerLogic.Instance.audio.PlayOneShot(this.potionClip);
					this.UpdatePotionCount();
					this.HideControls();
					base.Invoke("ShowControls", 1f);
					return;
				}
				return;
			}
			else if (name == "mana")
			{
				if (PlayerLogic.Instance.sheet.ConsumePotion(PotionType.Mana))
				{
					PlayerLogic.Instance.audio.PlayOneShot(this.potionClip);
					this.UpdateSkillPanel();
					this.UpdatePotionCount();
					this.HideControls();
					base.Invoke("ShowControls", 1f);
					return;
				}
				return;
			}
			else if (name == "skip")
			{
				PlayerLogic.Instance.audio.PlayOneShot(this.selectClip);
				// Resting heals fully only when no monsters are active, and it ends the turn.
				bool healFull = !EntitiesLogic.Instance.activeMonsters;
				PlayerLogic.Instance.sheet.Rest(healFull);
				this.UpdateSkillPanel();
				this.HideControls();
				this.player.EndTurn();
				return;
			}
			else if (name == "gamemenu")
			{
				// The GUI is hidden only if the menu actually opened.
				if (IngameUI.instance.ShowMenu())
				{
					GUILogic.instance.Hide();
				}
				return;
			}
			else if (name == "character")
			{
				this.HideControls();
				GUILogic.instance.Hide();
				IngameUI.instance.ShowCharacterMenu("Character");
				return;
			}
			else if (name == "shoot" && this.target != null && this.player.CanShoot(this.target))
			{
				this.HideControls();
				this.player.Attack(this.target, AttackType.Ranged);
				return;
			}
		}
	}

	/// <summary>
	/// Shows the ".down" frame while the input is held. The next frame's button loop in LateUpdate
	/// puts back the normal frame for buttons that are not hovered.
	/// </summary>
	private void CheckKeyDown(string key, string buttonname)
	{
		if (Input.GetButton(key))
		{
			this.panels.SetUVs(buttonname, buttonname + ".down");
		}
	}

	private void CheckKeyDown(KeyCode key, string buttonname)
	{
		if (Input.GetKey(key))
		{
			this.panels.SetUVs(buttonname, buttonname + ".down");
		}
	}

	/// <summary>
	/// Uses the lowercased input name as the button name, so "Reroll" drives the "reroll" button.
	/// </summary>
	private void CheckKeyDown(string key)
	{
		this.CheckKeyDown(key, key.ToLower());
	}

	public void ShowButton(GUISprite button, string text)
	{
		this.ShowButton(button, text, this.panels.GetElementPosition(button.name));
	}

	/// <summary>
	/// Fills and shows the tooltip near the system cursor, offset by tooltipOffset at z 1000. With
	/// no text, "skills" shows nothing, and any other button looks up "TOOLTIP_" plus its
	/// uppercased name, such as "TOOLTIP_HEALING" for "healing".
	/// </summary>
	public void ShowButton(GUISprite button, string text, Vector2 pos)
	{
		if (button.name == "skills" && text == null)
		{
			return;
		}
		if (text == null)
		{
			text = Screenplay.instance.GetDescription("TOOLTIP_" + button.name.ToUpper());
		}
		UnityEngine.Debug.Log("show button " + button.name + " " + text);
		this.tooltip.Hide(false);
		this.tooltip.Text = text;
		this.tooltip.screenPos = SpriteCursor.instance.position + (Vector3)this.tooltipOffset;
		this.tooltip.screenPos.z = 1000f;
		this.tooltip.PositionOnScreen();
	}

	/// <summary>
	/// Casts a ray through the screen point onto the y = 0 plane and snaps the hit to the nearest
	/// multiple of tileSize before converting it to a map tile. With tileSize 2, x 4.9 becomes
	/// round(2.45) * 2 = 4. Returns null when the ray misses the plane.
	/// </summary>
	private Tile ScreenToTile(Vector2 screenPosition)
	{
		Plane plane = new Plane(Vector3.up, new Vector3(0f, 0f, 0f));
		Camera main = Camera.main;
		Vector3 viewportPoint = main.ScreenToViewportPoint(screenPosition);
		Ray ray = main.ViewportPointToRay(new Vector3(viewportPoint.x, viewportPoint.y, 0f));
		float distance;
		if (plane.Raycast(ray, out distance))
		{
			Vector3 point = ray.GetPoint(distance);
			TilemapLogic tilemap = TilemapLogic.Instance;
			int x = (int)(Mathf.Round(point.x / (float)tilemap.tileSize) * (float)tilemap.tileSize);
			int z = (int)(Mathf.Round(point.z / (float)tilemap.tileSize) * (float)tilemap.tileSize);
			point = new Vector3((float)x, 0f, (float)z);
			return tilemap.GetTileAt(tilemap.GetWorldToMapPosition(point));
		}
		return null;
	}

	/// <summary>
	/// Grab falls to the default case and gets useColor; None becomes fully transparent, so a
	/// marker on an unusable tile is invisible.
	/// </summary>
	public Color ActionToColor(ControlLogic.ControlType controlType)
	{
		Color result = Color.gray;
		switch (controlType)
		{
		case ControlLogic.ControlType.Attack:
			result = this.attackColor;
			break;
		case ControlLogic.ControlType.Move:
			result = this.movementColor;
			break;
		case ControlLogic.ControlType.None:
			result = Color.clear;
			break;
		case ControlLogic.ControlType.Talk:
			result = this.talkColor;
			break;
		default:
			result = this.useColor;
			break;
		}
		return result;
	}

	/// <summary>
	/// Per-frame input and cursor handling. The order is: pick the mouse quadrant, relayout on
	/// resize, handle hovered and pressed layout buttons, retry a deferred ShowControls, bail out
	/// for death, tutorials or loading, draw the cursor and movement marker, process keyboard
	/// shortcuts and right-click targeting, handle arrow controls, and finally move the target
	/// circles. Most branches return after one action, so at most one action fires per frame.
	/// </summary>
	protected void LateUpdate()
	{
		Vector2 playerPosition = Camera.main.WorldToScreenPoint(PlayerLogic.Instance.transform.position);
		Vector2 mousePos = Input.mousePosition;
		// The flipped copy is used for GUI hit tests; the quadrant choice below compares the
		// unflipped mouse position with the player's screen position, both measured from the
		// bottom.
		mousePos.y = (float)Screen.height - mousePos.y;
		// Right of the player and lower on screen picks controls[0], right and higher picks [2],
		// left and lower picks [1], and left and higher picks [3].
		if (Input.mousePosition.x > playerPosition.x)
		{
			if (Input.mousePosition.y < playerPosition.y)
			{
				this.mouseControl = this.controls[0];
			}
			else
			{
				this.mouseControl = this.controls[2];
			}
		}
		else if (Input.mousePosition.y < playerPosition.y)
		{
			this.mouseControl = this.controls[1];
		}
		else
		{
			this.mouseControl = this.controls[3];
		}
		if (this.width != Screen.width)
		{
			this.SetControlPositions(Settings.altControls);
			this.width = Screen.width;
		}
		if (this.follow == null)
		{
			this.follow = (Follow)GameObject.Find("Main Camera").GetComponent(typeof(Follow));
		}
		bool overButton = false;
		this.UpdateShootButtonPosition();
		if (this.rerollVisible || this.isVisible)
		{
			SpriteCursor.instance.Show();
			// The "combat" element looks passive whenever no monsters are active.
			this.SetButtonPassive("combat", !EntitiesLogic.Instance.activeMonsters);
			foreach (GUITouchableSprite button in this.panels.GetButtons())
			{
				bool isPassive = this.CheckPassive(button.name);
				if (!button.hidden && button.hitTest(mousePos))
				{
					overButton = true;
					this.ShowButton(button, null);
					if (!isPassive)
					{
						// On the release frame GetMouseButton is already false, so the release
						// branch is reached and the button activates.
						if (Input.GetMouseButton(0) && this.CanUseButton(button.name))
						{
							this.panels.SetUVs(button.name, button.name + ".down");
						}
						else if (Input.GetMouseButtonUp(0) && this.CanUseButton(button.name))
						{
							this.ActivateButton(button.name);
						}
						else
						{
							this.panels.SetUVs(button.name, button.name + ".over");
						}
						if (!this.cursor.hidden)
						{
							GUISpriteUI.instance.hideSprite(this.cursor);
						}
					}
				}
				else if (!isPassive)
				{
					this.panels.SetUVs(button.name, button.name);
				}
			}
			// Keyboard equivalents for the reroll prompt; the tooltip closes when the mouse is not
			// over any button.
			if (this.rerollVisible)
			{
				this.CheckKeyDown("Reroll");
				this.CheckKeyDown("Accept", "ok");
				if (Input.GetButtonUp("Reroll"))
				{
					this.ActivateButton("reroll");
				}
				if (Input.GetButtonUp("Accept"))
				{
					this.ActivateButton("ok");
				}
				if (!overButton)
				{
					this.tooltip.Hide(true);
				}
			}
		}
		// Skips the rest of this frame after retrying the deferred ShowControls.
		if (this.retryShowControls)
		{
			UnityEngine.Debug.Log("retry show controls");
			this.ShowControls();
			return;
		}
		if (this.player == null || !this.player.IsAlive())
		{
			return;
		}
		if (Tutorials.visible)
		{
			SpriteCursor.instance.Show();
			if (this.cursor != null)
			{
				GUISpriteUI.instance.hideSprite(this.cursor);
			}
			return;
		}
		if (Meta.loadingScreenVisible)
		{
			return;
		}
		bool overShootButton = false;
		if (this.target != null && this.isVisible && this.player.HasRangedWeapon())
		{
			this.UpdateShootButtonPosition();
			// Clearing mouseControl here keeps a click on the shoot button from also stepping the
			// player in that direction.
			if (this.shootButton.hitTest(mousePos))
			{
				this.mouseControl = null;
				overShootButton = true;
			}
		}
		if (this.cursor != null)
		{
			if (!GUILogic.instance.IsWithinActionPanel(Input.mousePosition) && !overButton && !overShootButton && this.showMoveCursor)
			{
				// In combat, the cursor sits on the adjacent tile in the mouse quadrant, shows
				// that arrow's frame, and the marker is coloured by the arrow's action.
				if (EntitiesLogic.Instance.activeMonsters)
				{
					if (this.cursor.hidden)
					{
						GUISpriteUI.instance.showSprite(this.cursor);
					}
					Tile tileAt = TilemapLogic.Instance.GetTileAt(this.player.Position + this.positions[this.mouseControl.direction]);
					Vector2 cursorPos = Camera.main.WorldToScreenPoint(tileAt.transform.position);
					cursorPos.y = (float)Screen.height - cursorPos.y;
					cursorPos += this.arrowPivotOffset;
					this.cursor.SetPosition(cursorPos);
					if (this.mouseControl != null)
					{
						this.cursor.uvFrame = this.mouseControl.GetUVRect();
						this.movementMarker.active = true;
						// playerPosition is reused here to hold the player's map position.
						playerPosition = PlayerLogic.Instance.entity.Position;
						this.movementMarker.renderer.material.color = this.ActionToColor(this.mouseControl.type);
						this.movementMarker.transform.position = TilemapLogic.Instance.GetTileAt(playerPosition + this.positions[this.mouseControl.direction]).transform.position;
					}
					else
					{
						SpriteCursor.instance.Show();
						if (!this.cursor.hidden)
						{
							GUISpriteUI.instance.hideSprite(this.cursor);
						}
						this.mouseControl = null;
					}
				}
				else if (this.isVisible)
				{
					Tile tile = this.ScreenToTile(Input.mousePosition);
					if (tile != null && tile.gameObject.active && tile.transform.position.y == 0f)
					{
						if (this.cursor.hidden)
						{
							GUISpriteUI.instance.showSprite(this.cursor);
						}
						Vector2 tileScreenPos = Camera.main.WorldToScreenPoint(tile.transform.position);
						tileScreenPos.y = (float)Screen.height - tileScreenPos.y;
						tileScreenPos += this.arrowPivotOffset;
						this.cursor.SetPosition(tileScreenPos);
						this.cursor.uvFrame = this.mouseControl.GetUVRect(this.GetControlFor(tile));
						this.movementMarker.active = true;
						this.movementMarker.transform.position = tile.transform.position;
						this.movementMarker.renderer.material.color = this.ActionToColor(this.GetControlFor(tile));
						Vector2 mapPos = new Vector2((float)tile.x, (float)tile.y);
						if (Input.GetMouseButtonUp(0) && this.GetControlFor(tile) != ControlLogic.ControlType.None)
						{
							this.ExpireHilights();
							InteractiveEntity interactive;
							// An interactive object or an occupied tile is approached by pathing
							// to a neighbouring tile; talking follows only when the occupant has a
							// FriendlyNPC component. An empty tile is run to directly.
							if ((interactive = TilemapLogic.Instance.EntityAt(mapPos)) != null && interactive.isActive)
							{
								this.targetMapObject = interactive;
								this.player.RunTo(TilemapLogic.Instance.FindPathNextTo(this.player.Position, mapPos), new MapEntity.MoveDone(this.InteractAfterMovement));
							}
							else if (!EntitiesLogic.Instance.IsFree(mapPos))
							{
								this.targetNPC = EntitiesLogic.Instance.EntityAt(mapPos).GetComponent<FriendlyNPC>();
								this.player.RunTo(TilemapLogic.Instance.FindPathNextTo(this.player.Position, mapPos), this.targetNPC != null ? new MapEntity.MoveDone(this.TalkAfterMovement) : null);
							}
							else
							{
								this.player.RunTo(mapPos, null);
							}
						}
					}
					else
					{
						this.movementMarker.active = false;
						if (!this.cursor.hidden)
						{
							GUISpriteUI.instance.hideSprite(this.cursor);
							SpriteCursor.instance.Show();
						}
					}
					// Cleared so the arrow-control block below does not also turn this mouse press
					// into a single step.
					this.mouseControl = null;
				}
			}
			else
			{
				this.movementMarker.active = false;
			}
		}
		// Escape closes an open menu before any other shortcut is considered.
		if (IngameUI.instance.isMenuOpen && Input.GetKeyUp(KeyCode.Escape))
		{
			IngameUI.instance.Resume();
			return;
		}
		// Keyboard shortcuts while the turn controls are up; each one that fires returns so the
		// frame performs a single action.
		if (this.isVisible)
		{
			this.CheckKeyDown("Character");
			if (Input.GetButtonUp("Character"))
			{
				this.ActivateButton("character");
				return;
			}
			if (Input.GetButton("Inventory") && IngameUI.instance.ShowCharacterMenu("Inventory"))
			{
				this.HideControls();
				GUILogic.instance.Hide();
				return;
			}
			if (Input.GetButton("Quests") && IngameUI.instance.ShowCharacterMenu("Quests"))
			{
				this.HideControls();
				GUILogic.instance.Hide();
				return;
			}
			if (Input.GetButton("Engineering") && IngameUI.instance.ShowCharacterMenu("Engineering"))
			{
				this.HideControls();
				GUILogic.instance.Hide();
				return;
			}
			if (Input.GetButton("Talents") && IngameUI.instance.ShowCharacterMenu("Talents"))
			{
				this.HideControls();
				GUILogic.instance.Hide();
				return;
			}
			this.CheckKeyDown(KeyCode.Escape, "gamemenu");
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				this.ActivateButton("gamemenu");
				return;
			}
			this.CheckKeyDown("Accept", "skip");
			if (Input.GetButtonUp("Accept"))
			{
				this.ActivateButton("skip");
				return;
			}
			if (Input.GetButtonUp("Cycle"))
			{
				PlayerLogic.Instance.audio.PlayOneShot(this.selectClip);
				EntitiesLogic.Instance.CycleTarget();
				return;
			}
			this.CheckKeyDown("Healing Potion", "healing");
			if (Input.GetButtonUp("Healing Potion"))
			{
				this.ActivateButton("healing");
				return;
			}
			this.CheckKeyDown("Mana Potion", "mana");
			if (Input.GetButtonUp("Mana Potion"))
			{
				this.ActivateButton("mana");
				return;
			}
			if (Input.GetButton("Shoot") && this.target != null && this.player.CanShoot(this.target))
			{
				this.CheckKeyDown("Shoot");
			}
			if (Input.GetButtonUp("Shoot") && this.target != null && this.player.CanShoot(this.target))
			{
				this.HideControls();
				this.player.Attack(this.target, AttackType.Ranged);
				return;
			}
			bool skillTouched;
			// A touched skill ends the frame with the controls hidden; the call may also set
			// overButton through its ref argument.
			if (this.skillPanel != null && this.skillPanel.CheckTouch(Input.mousePosition, out skillTouched, ref overButton))
			{
				this.HideControls();
				return;
			}
			if (overButton)
			{
				return;
			}
			this.tooltip.Hide(true);
			RaycastHit raycastHit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// Right-click selects a live, enabled entity within 6 map units of the player;
			// SetTarget ignores non-hostile entities.
			if (Input.GetMouseButtonUp(1) && Physics.Raycast(ray, out raycastHit))
			{
				GameObject hitObject = raycastHit.collider.gameObject;
				MapEntity mapEntity = (MapEntity)hitObject.GetComponent(typeof(MapEntity));
				if (mapEntity != null && mapEntity.enabled && mapEntity.isAlive && Vector2.Distance(mapEntity.Position, PlayerLogic.Instance.entity.Position) < 6f)
				{
					PlayerLogic.Instance.audio.PlayOneShot(this.selectClip);
					this.SetTarget(mapEntity);
					return;
				}
			}
		}
		// An arrow control under the pointer or key is handled first. Otherwise, holding the left
		// button acts in the mouse quadrant's direction, which in practice happens in combat
		// because free movement clears mouseControl.
		if (Input.GetMouseButton(0) || Input.anyKey)
		{
			if (this.isVisible)
			{
				DirectionalControl directionalControl = null;
				for (int i = 0; i < 4; i++)
				{
					if (this.controls[i].Check(Input.mousePosition))
					{
						directionalControl = this.controls[i];
						UnityEngine.Debug.Log("Moving " + this.isVisible);
						this.HandleControl(directionalControl);
						return;
					}
				}
				if (this.mouseControl != null && Input.GetMouseButton(0))
				{
					this.HandleControl(this.mouseControl);
					return;
				}
			}
		}
		// Keeps both circles on the target; the second circle follows only when it is not
		// animating.
		if (this.target != null && this.targetCircle != null)
		{
			this.targetCircle.transform.position = this.target.transform.position;
			if (!this.isAnimatingTargetCircle)
			{
				this.targetCircle2Pos = this.target.transform.position + this.targetCircle2Offset;
			}
			this.targetCircle2.transform.position = this.targetCircle2Pos;
		}
	}

	/// <summary>
	/// Fades both circles in while the second one drops from targetCircle2Move above the target
	/// down to its offset. t grows by twice the frame time, so the fade lasts about half a second;
	/// at 0.1 seconds per frame it steps through 0, 0.2, 0.4, 0.6 and 0.8. Afterwards both circles
	/// are set fully opaque and the flag is cleared.
	/// </summary>
	private IEnumerator AnimateTargetCircle()
	{
		this.isAnimatingTargetCircle = true;
		float sy = this.target.transform.position.y + this.targetCircle2Move;
		this.targetCircle2.renderer.material.color = new Color(1f, 1f, 1f, 0f);
		this.targetCircle.renderer.material.color = new Color(1f, 1f, 1f, 0f);
		for (float t = 0f; t < 1f; t += Time.deltaTime * 2f)
		{
			if (this.target != null)
			{
				float y = Mathf.Lerp(sy, this.target.transform.position.y, t);
				this.targetCircle2Pos = new Vector3(this.target.transform.position.x, y, this.target.transform.position.z) + this.targetCircle2Offset;
				this.targetCircle2.renderer.material.color = new Color(1f, 1f, 1f, t);
				this.targetCircle.renderer.material.color = new Color(1f, 1f, 1f, t);
			}
			yield return null;
		}
		this.targetCircle2.renderer.material.color = new Color(1f, 1f, 1f, 1f);
		this.targetCircle.renderer.material.color = new Color(1f, 1f, 1f, 1f);
		this.isAnimatingTargetCircle = false;
		if (this.target != null)
		{
			this.targetCircle2Pos = this.target.transform.position + this.targetCircle2Offset;
		}
		yield break;
	}

	/// <summary>
	/// Runs one arrow action; every arrow except a move arrow is hidden first. A move that fails
	/// returns without hiding the controls. Outside combat a successful step restores 20 percent of
	/// characterSheet.hitpoints, truncated (37 gives 7), plus 1 mana. Attack, Grab and Talk act on
	/// the neighbour in the arrow's direction, and only a None arrow falls through to ShowControls.
	/// </summary>
	private void HandleControl(DirectionalControl control)
	{
		MapEntity mapEntity = null;
		this.ExpireHilights();
		if (control.type != ControlLogic.ControlType.Move)
		{
			control.Hide();
		}
		switch (control.type)
		{
		case ControlLogic.ControlType.Move:
			this.follow.smoothScroll = true;
			if (this.player.Move(this.positions[control.direction]))
			{
				if (!EntitiesLogic.Instance.activeMonsters)
				{
					this.player.characterSheet.RecoverHP((int)((float)this.player.characterSheet.hitpoints * 0.2f));
					this.player.characterSheet.RecoverMana(1);
				}
				this.HideControls();
				return;
			}
			return;
		case ControlLogic.ControlType.Attack:
			mapEntity = EntitiesLogic.Instance.EntityAt(this.player.Position + this.positions[control.direction]);
			this.SetTarget(mapEntity);
			if (!this.attackRollTut)
			{
				IngameUI.instance.ShowTutorial("TUTORIAL_DICE");
			}
			this.player.Attack(mapEntity, AttackType.Melee);
			this.HideControls();
			return;
		case ControlLogic.ControlType.Grab:
		{
			InteractiveEntity interactive = TilemapLogic.Instance.EntityAt(this.player.Position + this.positions[control.direction]);
			this.HideControls(true);
			interactive.Interact(this.player);
			return;
		}
		case ControlLogic.ControlType.Talk:
		{
			mapEntity = EntitiesLogic.Instance.EntityAt(this.player.Position + this.positions[control.direction]);
			FriendlyNPC friendlyNPC = (FriendlyNPC)mapEntity.GetComponent(typeof(FriendlyNPC));
			this.HideControls(true);
			friendlyNPC.TalkTo();
			return;
		}
		}
		this.ShowControls();
	}

	/// <summary>
	/// MoveDone callback for free-movement clicks on an NPC; it clears targetNPC after starting the
	/// conversation.
	/// </summary>
	public void TalkAfterMovement()
	{
		this.HideControls();
		this.movementMarker.active = false;
		this.targetNPC.TalkTo();
		this.targetNPC = null;
	}

	/// <summary>
	/// Selects a new target. Non-hostile entities and entities without a character sheet are
	/// ignored, re-selecting the current target does nothing, and null clears the selection. The
	/// player turns toward the target while aiming. The enemy name uses the boss colour when the
	/// target's EnemyAI is a boss. The circles are created on first use with their Euler(270, 180,
	/// 0) rotation, the second one spinning at rotationSpeeds (0, 0, 45), and both replay the
	/// fade-in animation.
	/// </summary>
	public void SetTarget(MapEntity targetEntity)
	{
		if (targetEntity != null && targetEntity.type != EntityType.Hostile)
		{
			return;
		}
		if (targetEntity != null && targetEntity.characterSheet == null)
		{
			return;
		}
		if (this.target == targetEntity)
		{
			return;
		}
		this.target = targetEntity;
		if (this.player.isAiming && this.target != null)
		{
			this.player.transform.LookAt(this.target.transform);
		}
		this.UpdateToughnessAndDeflection();
		if (this.target == null)
		{
			if (this.targetCircle != null)
			{
				this.targetCircle.active = false;
				this.targetCircle2.active = false;
			}
			if (this.enemyName != null)
			{
				this.enemyName.Text = string.Empty;
			}
			this.UpdateShootButton();
			return;
		}
		if (this.enemyName != null)
		{
			this.SetEnemyNameVisibility(true);
			Color color = Color.white;
			EnemyAI component = this.target.GetComponent<EnemyAI>();
			if (component != null && component.boss)
			{
				color = GUILogic.GetColour(Colours.BOSS);
			}
			this.enemyName.SetColor(color);
			this.enemyName.Text = this.target.characterSheet.displayName;
		}
		if (this.targetCircle == null)
		{
			this.targetCircle = (UnityEngine.Object.Instantiate(this.targetCirclePrefab, this.target.transform.position, Quaternion.Euler(270f, 180f, 0f)) as GameObject);
			this.targetCircle2 = (UnityEngine.Object.Instantiate(this.targetCirclePrefab, this.target.transform.position + this.targetCircle2Offset, Quaternion.Euler(270f, 180f, 0f)) as GameObject);
			this.targetCircle2.renderer.material.mainTexture = this.targetCircle2Texture;
			Rotate rotate = this.targetCircle2.AddComponent<Rotate>();
			rotate.rotationSpeeds = new Vector3(0f, 0f, 45f);
		}
		else
		{
			if (!this.targetCircle.active)
			{
				this.targetCircle.active = true;
				this.targetCircle2.active = true;
			}
			this.targetCircle.transform.position = targetEntity.transform.position;
			this.targetCircle2.transform.position = targetEntity.transform.position + this.targetCircle2Offset;
		}
		base.StartCoroutine(this.AnimateTargetCircle());
		this.skillPanel.UpdatePanel(PlayerLogic.Instance.entity.talents);
		this.UpdateShootButton();
	}

	/// <summary>
	/// Action an adjacent or hovered tile allows; GetControlFor returns None for tiles with no
	/// usable action.
	/// </summary>
	public enum ControlType
	{
		Move,
		Attack,
		Grab,
		Talk,
		None
	}

	/// <summary>
	/// Signature of listeners registered through AddPlayerActionListener.
	/// </summary>
	public delegate void PlayerActed(int action, MapEntity target);

	public delegate void PreTurnAction();

	/// <summary>
	/// Signature of the callbacks ShowReroll stores for the reroll and ok buttons.
	/// </summary>
	public delegate void RerollAction();
}
