/*
 * Runs the in-game HUD: the player's health, experience and mana bars, enemy health bars, digit
 * sprites, a dice highlight light, and placing sprites against screen edges. One instance is kept
 * in a static field that Awake sets, and the instance property loads a GUI prefab from Resources
 * when none exists. Start builds the bar sprites through CreateGUI, marks the object initialized
 * and then hides the HUD. UpdatePlayerData does nothing until then. Show and Hide toggle
 * isVisible, which bar updates and new enemy bars check so that their sprites stay hidden. Enemy
 * bar sprites go into one shared list so they can be hidden and shown together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUILogic
    : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Set by the first Awake that runs; later instances leave it unchanged. CleanUp clears it, so
    /// the next access to instance loads a fresh prefab.
    /// </summary>
    private static GUILogic _instance;
    #endregion

    #region object references
    public GameObject speechBubble;
    
    /// <summary>
    /// Pixel height of one mana dot; the mana bar's height is mana times this value.
    /// </summary>
    public int manaDotSpacing = 15;
    float hpWidth;
    private Camera guiCamera;
    public GameObject gameLogListItem;

    public AudioClip tipSound;
    public AudioClip battleSound;

    /// <summary>
    /// Set by Show and cleared by Hide; while it is false, bar updates and newly created enemy bars
    /// hide their sprites again.
    /// </summary>
    private bool isVisible;
    /// <summary>
    /// Set at the end of Start, after CreateGUI has assigned the bar sprites and sizes;
    /// UpdatePlayerData and UpdatePortrait return early until then.
    /// </summary>
    private bool initialized;

    public Vector2 enemyHealthBarPosition;

    public Vector2 enemyBarPosition = new Vector2(0.0f, 0.17f);

    public Vector2 enemyInnerBarOffset = new Vector2(5, 0);

    // offset of health bar
    public Vector2 healthBarOffset;
    public Vector2 xpBarOffset;
    /// <summary>
    /// Read from the panel layout in CreateGUI rather than set in the inspector.
    /// </summary>
    private Vector2 manaBarOffset;

    public Colours colours;

    public GameObject messageWindow;

    public GameObject swordSwing;
    public GameObject questMarker;

    public Texture2D sideQuestTexture;
    public Texture2D mainQuestTexture;
    public GameObject exitMarker;

    private GUISprite menuButton;
    private GUISprite healthBarSprite;
    private GUISprite experienceBarSprite;
    private GUISprite manaBarSprite;
    private UVRect enemyHealthOverlayUV;
    /// <summary>
    /// Full bar sizes captured in CreateGUI; UpdatePlayerData scales from these, so resizing the
    /// sprites does not lose the full size.
    /// </summary>
    private int healthWidth, healthHeight;
    private int expWidth, expHeight;
    private int manaWidth;
    /// <summary>
    /// Ten frames per table, indexed by digit 0-9 and built on demand by CreateNumbers. SetNumber
    /// and GetLevelNumber read them but do not build them.
    /// </summary>
    private UVRect[] numberUVs;
    private UVRect[] passiveNumberUVs;
    
    public Texture2D normalCursor;
    public Texture2D waitCursor;

    public GameObject diceLight;

    /// <summary>
    /// Enemy health bar sprites, registered through BarLogic.AddToBars so HideBars and ShowBars can
    /// toggle them all at once.
    /// </summary>
    private ArrayList bars;

    //notifications
    public GameObject notificationObject;
    public GameObject noticePrefab;

    public Texture2D newQuestTexture;

    public Vector3 diceLightDistance = new Vector3(0, 3, 0);
    #endregion

    public GUILogic()
    {
    }

    private static GameObject myObject;

    private GameObject myDefenseLight;
    private GameObject myAttackLight;

    /// <summary>
    /// Creates the light on first use and reuses it afterwards, raised by diceLightDistance above
    /// the given point; with the default offset, (2,0,5) becomes (2,3,5).
    /// </summary>
    public void SetAttackLight(Vector3 pos)
    {
        if (myAttackLight == null)
        {
            myAttackLight = (GameObject)Instantiate(diceLight);
        }
        else
        {
            myAttackLight.active = true;
        }

        myAttackLight.transform.position = pos + diceLightDistance;
    }

    /// <summary>
    /// Expects SetAttackLight to have created the light already.
    /// </summary>
    public void HideAttackLight()
    {
        myAttackLight.active = false;
    }

    public static Color GetColour(int colourId)
    {
        return instance.colours.GetColour(colourId);
    }

    public static Color GetColour(Item item)
    {
        return instance.colours.GetColour(item);
    }

    public static Color GetColour(AttackType attackType)
    {
        return instance.colours.GetColour(attackType);
    }

    public static string ColourText(string text, Terms term)
    {
        return instance.colours.terms[(int)term] + text + Color.white;
    }

    /// <summary>
    /// number indexes the ten-entry digit tables, so it must be 0-9; passive selects the second row
    /// of glyphs.
    /// </summary>
    public static void SetNumber(GUISprite numberSprite, int number, bool passive)
    {
        numberSprite.uvFrame = passive ? instance.passiveNumberUVs[number] : instance.numberUVs[number];
    }

    /// <summary>
    /// xp and hp are fractions clamped to 0..1, and mana is a dot count. With a full health height
    /// of 100 and hp 0.25, the bar gets height 25 and its position is offset by the unfilled 75.
    /// Mana works the same way out of five dots: 3 mana at spacing 15 gives height 45, offset by
    /// (5-3)*15-1 = 29.
    /// </summary>
    public void UpdatePlayerData(float xp, float hp, int mana)
    {
        if (!initialized)
            return;
        hp = Mathf.Clamp(hp, 0, 1);
        xp = Mathf.Clamp(xp, 0, 1);
        healthBarSprite.setSize(healthWidth, healthHeight * hp);
        healthBarSprite.SetPosition((healthBarOffset + new Vector2(0, healthHeight * (1 - hp))));
        experienceBarSprite.setSize(expWidth * xp, expHeight);
        
        manaBarSprite.setSize(manaWidth, mana * manaDotSpacing);
        manaBarSprite.SetPosition((manaBarOffset + new Vector2(0, (5 - mana) * manaDotSpacing - 1)));

        // While the HUD is hidden, the resized bars are hidden again.
        if(!isVisible)
        {
            GUISpriteUI.instance.hideSprite(healthBarSprite);
            GUISpriteUI.instance.hideSprite(manaBarSprite);
            GUISpriteUI.instance.hideSprite(experienceBarSprite);
        }
    }

    public UVRect GetLevelNumber(int num)
    {
        return numberUVs[num];
    }

    /// <summary>
    /// Only one-character strings are parsed; longer strings give digit 0, and a non-digit
    /// character makes int.Parse throw.
    /// </summary>
    public UVRect GetLevelNumber(string numString)
    {
        if (numString.Length == 1)
            return GetLevelNumber(int.Parse(numString));
        else
            return GetLevelNumber(0);
    }


    /// <summary>
    /// Reuses the entity's BarLogic or adds one, builds it from the enemyhp and enemyhp.background
    /// panel entries, places it at enemyHealthBarPosition and registers it in bars. If the HUD is
    /// hidden at that point, every registered bar is hidden, not just the new one.
    /// </summary>
    public BarLogic CreateHealthBar(MapEntity entity, bool boss, Rect plaque)
    {
        UVRect backgroundUV = GUIPanels.instance.GetUV("enemyhp.background");
        UVRect baruv = GUIPanels.instance.GetUV("enemyhp");

        BarLogic barLogic = (BarLogic)entity.gameObject.GetComponent(typeof(BarLogic));

        if (barLogic == null)
        {
            barLogic = (BarLogic)entity.gameObject.AddComponent(typeof(BarLogic));
        }

        Vector2 barSize = GUIPanels.instance.GetSize("enemyhp");
        Vector2 backgroundSize = GUIPanels.instance.GetSize("enemyhp.background");
        barLogic.Create(
            backgroundUV, 
            baruv,
            (int)backgroundSize.x,
            (int)backgroundSize.y,
            (int)barSize.x,
            (int)barSize.y);
        barLogic.position = enemyHealthBarPosition;
        barLogic.AddToBars(bars);
        if (!isVisible)
        {
            HideBars();
        }
        return barLogic;
    }

    /// <summary>
    /// Digits sit in a horizontal strip of the GUI atlas starting at x=30, y=206, 20 pixels apart,
    /// so digit 3 starts at x=90. The passive version of each digit sits one glyph-height below it.
    /// </summary>
    public void CreateNumbers()
    {
        numberUVs = new UVRect[10];
        passiveNumberUVs = new UVRect[10];
        for (int i = 0; i < 10; ++i)
        {
            Vector2 position = new Vector2(30 + i * 20, 206);
            Vector2 size = GUIPanels.instance.GetSize("numbers");
            numberUVs[i] = new UVRect((int)position.x, (int)position.y, (int)size.x, (int)size.y, GUISpriteUI.instance.textureSize);
            passiveNumberUVs[i] = new UVRect((int)position.x, (int)(position.y + size.y), (int)size.x, (int)size.y, GUISpriteUI.instance.textureSize);
        }
    }

    /// <summary>
    /// Each CreateNumberSprite variant builds the digit tables if they are missing, so it works
    /// before anything else has built them; value must be 0-9.
    /// </summary>
    public static GUISprite CreateNumberSprite(string name, int value, bool passive)
    {
        if (instance.numberUVs == null)
        {
            instance.CreateNumbers();
        }
        return GUIPanels.instance.CreateElement(name, passive ? instance.passiveNumberUVs[value] : instance.numberUVs[value], 20, 20);
    }

    public static GUISprite CreateNumberSprite(string name, int value, bool passive, int pos)
    {
        if (instance.numberUVs == null)
        {
            instance.CreateNumbers();
        }
        return GUIPanels.instance.CreateListElement(name, passive ? instance.passiveNumberUVs[value] : instance.numberUVs[value], 20, 20, pos);
    }

    /// <summary>
    /// Skips the panel layout and places a 20x20 sprite at a raw position after
    /// ControlLogic.AdjustSize.
    /// </summary>
    public static GUISprite CreateNumberSpriteNS(Vector2 position, int value, int depth, bool passive)
    {
        if (instance.numberUVs == null)
        {
            instance.CreateNumbers();
        }
        return GUISpriteUI.instance.addSprite(ControlLogic.AdjustSize(new Rect(position.x, position.y, 20, 20)), passive ? instance.passiveNumberUVs[value] : instance.numberUVs[value], depth);
    }

    /// <summary>
    /// Applies the alignment again, using the sprite's current transform position as the edge
    /// offset.
    /// </summary>
    public static void RecalculateGUISpritePosition(GUIAlignment alignment, GUISprite sprite)
    {
        Rect r = CalculateGUISpritePosition(alignment, (int)sprite.clientTransform.position.x, (int)sprite.clientTransform.position.y, sprite.uvFrame);
        Vector2 position = new Vector2(r.x, r.y);
        sprite.SetPosition(position);
    }

    public static Rect CalculateGUISpritePosition(GUIAlignment alignment, int x, int y, UVRect uvRect)
    {
        int width = (int)uvRect.uvDimensions.x;
        int height = (int)uvRect.uvDimensions.y;
        return CalculateGUISpritePosition(alignment, x, y, width, height);
    }

    /// <summary>
    /// x and y are offsets from the chosen screen edge, and the result is the sprite's top-left
    /// corner; with DoubleSize every input is doubled first. TopRight with x=10 and width=50 on an
    /// 800-wide screen gives posX 740, or 800-20-100 = 680 when doubled. For the centre alignments,
    /// a positive y puts the top edge y below the middle, and zero or negative y puts the bottom
    /// edge at y from the middle. Any unlisted alignment yields position (0,0).
    /// </summary>
    public static Rect CalculateGUISpritePosition(GUIAlignment alignment, int x, int y, int width, int height)
    {
        int posX = 0;
        int posY = 0;

        bool doubleSize = Settings.DoubleSize;
        if (doubleSize)
        {
            x *= 2;
            y *= 2;
            width *= 2;
            height *= 2;
        }
        switch (alignment)
        {
            case GUIAlignment.TopLeft:
                posX = x;
                posY = y;
                break;

            case GUIAlignment.TopRight:
                posX = Screen.width - x - width;
                posY = y;
                break;

            case GUIAlignment.BottomLeft:
                posX = x;
                posY = Screen.height - y - height;
                break;

            case GUIAlignment.BottomRight:
                posX = Screen.width - x - width;
                posY = Screen.height - y - height;
                break;

            case GUIAlignment.CenterLeft:
                posX = x;
                if (y > 0)
                    posY = Screen.height / 2 + y;
                else
                    posY = Screen.height / 2 + (y - height);
                break;

            case GUIAlignment.CenterRight:
                posX = Screen.width - x - width;
                if (y > 0)
                    posY = Screen.height / 2 + y;
                else
                    posY = Screen.height / 2 + (y - height);
                break;
        }
        return new Rect(posX, posY, width, height);
    }


    public static GUISprite AddGUISprite(GUIAlignment alignment, Vector2 position, int depth, UVRect uvRect)
    {
        return AddGUISprite(alignment, (int)position.x, (int)position.y, depth, uvRect);
    }

    public static GUITouchableSprite AddGUITouchableSprite(GUIAlignment alignment, Vector2 position, int depth, UVRect uvRect)
    {
        return AddGUITouchableSprite(alignment, (int)position.x, (int)position.y, depth, uvRect);
    }


    public static GUITouchableSprite AddGUITouchableSprite(GUIAlignment alignment, int x, int y, int depth, UVRect uvRect)
    {
        return GUISpriteUI.instance.addSpriteButton(CalculateGUISpritePosition(alignment, x, y, uvRect), depth, uvRect);
    }
    
    public static GUISprite AddGUISprite(GUIAlignment alignment, int x, int y, int depth, UVRect uvRect)
    {
        return GUISpriteUI.instance.addSprite(CalculateGUISpritePosition(alignment, x, y, uvRect), uvRect, depth);
    }

    /// <summary>
    /// Loads "GUI HD" when DoubleSize is set, otherwise "GUI". Renaming _instance works because the
    /// new object's Awake stores it during Instantiate.
    /// </summary>
    public static void Instantiate()
    {
        myObject = (GameObject)Instantiate(Resources.Load(Settings.DoubleSize ? "GUI HD" : "GUI"));
        _instance.name = "GUI";
    }
    
    public static bool exists
    {
        get { return _instance != null; }
    }

    /// <summary>
    /// Reading this creates the GUI when none exists; use exists to check without creating one.
    /// </summary>
    public static GUILogic instance
    {
        get
        {
            if (_instance == null)
            {
                Instantiate();
            }
            return _instance;
        }
    }

    /// <summary>
    /// A second GUILogic does not replace the stored instance, but it still gets its own bar list.
    /// </summary>
    protected void Awake()
    {
        initialized = false;
        if (_instance == null)
        {
            _instance = this;
        }
        bars = new ArrayList();
    }

    /// <summary>
    /// Without a tilemap nothing is built and initialized stays false. StartCoroutine runs
    /// CreateGUI up to its first yield right away, so the sprites and sizes are set before
    /// initialized becomes true; Hide then starts the HUD hidden.
    /// </summary>
    private void Start()
    {   
        if (TilemapLogic.Instance == null)
            return;

        guiCamera = (Camera)GameObject.Find("GUICamera").GetComponent(typeof(Camera));

        StartCoroutine(CreateGUI());

        initialized = true;
        if (PlayerLogic.Instance != null) // could be in menu
            PlayerLogic.Instance.UpdateStatusBar();
        Hide();
    }

    private Vector2 AdjustBaseGUIPosition(Vector2 v)
    {
        return Settings.HD ? v*2 : v;
    }

    private Rect AdjustBaseGUIPosition(Rect r)
    {
        return Settings.HD ? new Rect(r.x*2, r.y*2, r.width*2, r.height*2) : r;
    }

        
    /// <summary>
    /// The status bar is refreshed once more a frame later, on top of the call in Start.
    /// </summary>
    private IEnumerator CreateGUI()
    {
        menuButton = ControlLogic.Instance.CreateSprite("base");
        healthBarSprite = ControlLogic.Instance.CreateSprite("healthbar");
        experienceBarSprite = ControlLogic.Instance.CreateSprite("experiencebar");
        manaBarSprite = ControlLogic.Instance.CreateSprite("manabar");

        manaBarOffset = GUIPanels.instance.GetElementPosition("manabar");
        healthBarOffset = GUIPanels.instance.GetElementPosition("healthbar");

        manaWidth = (int)GUIPanels.instance.GetSize("manabar").x;
        healthWidth = (int)healthBarSprite.width;
        healthHeight = (int)healthBarSprite.height;
        expWidth = (int)experienceBarSprite.width;
        expHeight = (int)experienceBarSprite.height;

        yield return null;
        if (PlayerLogic.Instance != null) // could be in menu
            PlayerLogic.Instance.UpdateStatusBar();
    }

	/// <summary>
	/// After the destroy, myObject points to a new empty GameObject and the instance is cleared, so
	/// the next instance access reloads the prefab.
	/// </summary>
	public static void CleanUp()
	{
		Destroy(myObject);

        myObject = new GameObject();
        _instance = null;
	}

	public void SetGUICameraEnabled(bool b)
	{
        if (guiCamera != null)
    	    guiCamera.enabled = b;
	}

    public void UpdatePortrait(bool combat)
    {
        if (!initialized)
            return;
    } 

    /// <summary>
    /// Reactivates the object only when isVisible is already true; otherwise it does nothing.
    /// </summary>
    public void ShowIngameGUI()
    {
         if (!isVisible)
            return;
        gameObject.active = true;
    }

    public void HideBars()
    {
        foreach (GUISprite sprite in bars)
        {   
            GUISpriteUI.instance.hideSprite(sprite);
        }
    }

    /// <summary>
    /// Shows only bars whose GameObject exists and is active, so bars belonging to inactive objects
    /// stay hidden.
    /// </summary>
    public void ShowBars()
    {
        foreach (GUISprite sprite in bars)
        {
            if (sprite.myGameObject != null && sprite.myGameObject.active)
                GUISpriteUI.instance.showSprite(sprite);
        }
    }
    public void RemoveBar(GUISprite bar)
    {
        bars.Remove(bar);
    }

    /// <summary>
    /// pos uses a bottom-left origin and is flipped to top-down before it is tested against the
    /// base panel's rectangle, sized by the menu button sprite.
    /// </summary>
    public bool IsWithinActionPanel(Vector2 pos)
    {
        pos.y = Screen.height - pos.y;
        Vector2 position = GUIPanels.instance.GetElementPosition("base");
        return new Rect(position.x, position.y, menuButton.width, menuButton.height).Contains(pos);
    }

    /// <summary>
    /// Clears isVisible before hiding, so later bar updates and bar creation keep their sprites
    /// hidden too.
    /// </summary>
    public void Hide ()
    {
        isVisible = false;
    	GUISpriteUI.instance.hideSprite(healthBarSprite);
    	GUISpriteUI.instance.hideSprite(manaBarSprite);
    	GUISpriteUI.instance.hideSprite(experienceBarSprite);
        GUISpriteUI.instance.hideSprite(menuButton);
		ControlLogic.Instance.HideAll();
		ControlLogic.Instance.HideToughnessAndDeflection();
        ControlLogic.Instance.SetEnemyNameVisibility(false);
        ControlLogic.Instance.SetShadingVisible(false);
        IngameUI.instance.HideLog();
    }

    /// <summary>
    /// The enemy name is shown only when a target exists; isVisible is set last.
    /// </summary>
    public void Show()
    {
    	GUISpriteUI.instance.showSprite(healthBarSprite);
    	GUISpriteUI.instance.showSprite(manaBarSprite);
    	GUISpriteUI.instance.showSprite(experienceBarSprite);
        GUISpriteUI.instance.showSprite(menuButton);
        ControlLogic.Instance.SetShadingVisible(true);
        if (ControlLogic.Instance.currentTarget != null)
            ControlLogic.Instance.SetEnemyNameVisibility(true);
        IngameUI.instance.ShowLog();
    	isVisible = true;
    }
}
