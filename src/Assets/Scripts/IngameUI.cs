/*
 * Runs the in-game menus and overlays through one static instance: the pause menu with its game
 * and audio option pages, the dialogue panel, the level-up and game-over screens, the shop, and a
 * sidebar of character windows taken from alternateReceivers. ShowMenu, ShowCharacterMenu and
 * ShowShop open things, sharing OpenMenu and OpenCharacterMenuWindow. Resume, CloseCharacterMenu
 * and CloseShop close them, sharing CloseMenu. The fields _isOpen, mode, currentWindow and
 * currentWindowName record what is showing, and isInTransition blocks new menus until
 * TransitionDone is called. Notices queue for a single coroutine, and log lines go to a GameLog
 * that OnStart creates and GUIReady expects to exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IngameUI : UIBase
{
    public static IngameUI instance;
    /// <summary>
    /// True while the pause menu, a dialogue, the shop, the level-up screen or a character window
    /// is up; IsNoticeVisible holds notices back while it is set.
    /// </summary>
    private bool _isOpen = false;
    public GameLog gameLogPrefab;
    public AudioClip tutorialSound;
    /// <summary>
    /// Level-up advantage texts, kept so CloseCharacterMenu can reopen the level-up screen with the
    /// same three entries.
    /// </summary>
    private string[] descs;
    /// <summary>
    /// Set to coolDown when a character menu opens; LateUpdate ignores window hotkeys until it
    /// falls below zero.
    /// </summary>
    private float cooldownCounter = 0f;
    private bool isShop = false;
    private int tutorialCount = 0;
    /// <summary>
    /// Compared against MENU (0) and DIALOGUE (1); isMenuOpen is true only for MENU, so a dialogue
    /// or shop makes isOpen true but isMenuOpen false.
    /// </summary>
    private int mode = 0;
    private int MENU = 0;
    public float floaterDuration = 2f;
    public float floaterDistance = -100f;
    public EZAnimation.EASING_TYPE floaterEasing = EZAnimation.EASING_TYPE.CircularIn;
    private float coolDown = 0.5f;
    private int DIALOGUE = 1;
    /// <summary>
    /// Set while a pause-menu panel transition runs; Resume, ShowShop, ShowCharacterMenu and
    /// ShowMenu return early while it holds, and TransitionDone clears it.
    /// </summary>
    bool isInTransition = false;
    /// <summary>
    /// notices and noticeColors are parallel queues in which entry i of each belongs to the same
    /// notice; ShowNotice creates both on first use.
    /// </summary>
    List<string> notices;
    List<Color> noticeColors;
    List<string> logLines;
    /// <summary>
    /// Tells Back whether to return to Options (from an options page) or to Main.
    /// </summary>
    bool isSubMenu = false;
    bool logScrolling = false;
    UIPanel fadePanel;
    public Texture2D fadeTexture;
    public Texture2D lowHPTexture;
    public AnimParams fadeParams;
    public AnimParams lowHPParams;
    public Color gameOverBackgroundColor = Color.red;

    /// <summary>
    /// Null before any window opens and string.Empty after CloseMenu; OpenCharacterMenuWindow
    /// treats both as no open window.
    /// </summary>
    string currentWindowName = null;
    WindowBaseUI currentWindow;

    GameLog log;
    UIPanel lowHP;
    /// <summary>
    /// Remembers that the sidebar was active when controls were disabled, so EnableControls brings
    /// it back only in that case.
    /// </summary>
    bool sidebarDismissed = false;

    /// <summary>
    /// Registered as a one-off transition delegate by Resume and ShowMenu.
    /// </summary>
    public void TransitionDone(UIPanelBase panel, EZTransition transition)
    {
        isInTransition = false;
    }

    public bool isMenuOpen
    {
        get { return (_isOpen && mode == MENU); }
    }

    public bool isOpen
    { 
        get { return (_isOpen); }
    }

    protected override void OnAwake()
    {
        instance = this;
        slideValueChanged = SlideValueChanged;
    }

    public override void GUIReady()
    {
        log.Init();
    }

    protected override void OnStart()
    {
        // Both fullscreen overlays are built here and start inactive; ShowLowHP and
        // FadeBackgroundIn activate them when needed.
        fadePanel = CreateFullscreenPanel(fadeTexture, fadeParams);
        fadePanel.gameObject.SetActiveRecursively(false);
        lowHP = CreateFullscreenPanel(lowHPTexture, lowHPParams);
        lowHP.gameObject.SetActiveRecursively(false);
        // The fade panel's DismissForward transition copies fadeParams with color and color2
        // swapped, so dismissing fades between the same two colours in reverse order.
        EZTransition fadeOut = fadePanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
        fadeOut.Add();
        fadeOut.animParams[0].Copy(fadeParams);
        Color c = fadeParams.color;
        Color c2 = fadeParams.color2;
        fadeOut.animParams[0].color = c2;
        fadeOut.animParams[0].color2 = c;
        fadeOut.animationTypes[0] = EZAnimation.ANIM_TYPE.FadeSprite;
        log = (GameLog)Instantiate(gameLogPrefab);
    }

    public override void InputDelegate( ref POINTER_INFO info )
    {

    }

    public void ShowLowHP()
    {
        if (lowHP != null)
        {
            lowHP.gameObject.SetActiveRecursively(true);
            lowHP.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }

    public void HideLowHP()
    {
        if (lowHP != null)
        {
            lowHP.gameObject.SetActiveRecursively(false);
        }
    }

    protected override void DisableControls()
    {
        // The |= keeps the flag set if DisableControls runs again after the sidebar is already
        // hidden.
        sidebarDismissed |= UIParser.instance.GetPanel("Sidebar").gameObject.active;
        UIParser.instance.GetPanel("Sidebar").StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        UIParser.instance.GetPanel("Sidebar").controlIsEnabled = false;        
    }

    protected override void EnableControls()
    {
        if (sidebarDismissed)
        {
            sidebarDismissed = false;
            UIParser.instance.GetPanel("Sidebar").StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
            UIParser.instance.GetPanel("Sidebar").controlIsEnabled = true;
            // Refreshes button enabled states and re-highlights the current window's button on the
            // restored sidebar.
            UpdateSidebarButtons();
            UpdateSidebar(true);
        }
    }

    /// <summary>
    /// Accept and Cancel close the confirmation first and then pass the choice to the open window,
    /// so currentWindow has to be set.
    /// </summary>
    public void Accept()
    {
        CloseConfirm();
        currentWindow.Accept();
    }

    public void Cancel()
    {
        CloseConfirm();
        currentWindow.Cancel();
    }

    public void Resume()
    {
        if (isInTransition) return;
        // With a character window open, Resume closes that window instead of the pause menu.
        if (currentWindow != null)
        {
            CloseCharacterMenu();
            return;
        }
        UIPanelBase current = panelManager.CurrentPanel;
        panelManager.Dismiss();
        FadeBackgroundOut();
        isInTransition = true;
        // TransitionDone is attached to the panel being dismissed, so isInTransition clears when
        // its dismissal finishes.
        current.SetTempTransitionDelegate(TransitionDone);
        _isOpen = false;
        GUILogic.instance.Show();
        GUILogic.instance.ShowBars();
        ControlLogic.Instance.ShowControls();
    }

    public void ShowDialogue(string topic, string text)
    {
        _isOpen = true;
        // Dialogue mode keeps isOpen true while isMenuOpen stays false.
        mode = DIALOGUE;
        UIParser.instance.GetPanel("Dialogue").gameObject.SetActiveRecursively(true);
        UIParser.instance.GetText("DialogueText").Text = text;
        UIParser.instance.GetText("DialogueTopic").color = topicColor;
        UIParser.instance.GetText("DialogueTopic").Text = topic;
        UIParser.instance.GetPanel("Dialogue").StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
    }

    public void Back()
    {
        if (!isSubMenu)
        {
            panelManager.BringIn("Main", UIPanelManager.MENU_DIRECTION.Backwards);
        }
        else
        {
            isSubMenu = false;
            panelManager.BringIn("Options", UIPanelManager.MENU_DIRECTION.Backwards);
        }
    }

    public void GameOptions()
    {
        isSubMenu = true;
        UIParser.instance.GetText("Game_OTopic").SetColor(topicColor);
        panelManager.BringIn("Game Options", UIPanelManager.MENU_DIRECTION.Backwards);
        UpdateGameOptions();
    }

    /// <summary>
    /// The Settings booleans become the toggle button state names "On" and "Off".
    /// </summary>
    void UpdateGameOptions()
    {
        string fastRolls = (Settings.fastDice) ? "On" : "Off";
        string gore = (Settings.gore) ? "On" : "Off";
        UIParser.instance.GetElement("FastRolls").GetComponent<UIStateToggleBtn>().SetToggleState(fastRolls);
        UIParser.instance.GetElement("Gore").GetComponent<UIStateToggleBtn>().SetToggleState(gore);
    }

    public void ToggleFastRolls()
    {
        // Each toggle flips the setting and saves it right away; UpdateGameOptions is not called
        // here.
        Settings.fastDice = !Settings.fastDice;
        Settings.SaveSettings();
    }

    public void ToggleGore()
    {
        Settings.gore = !Settings.gore;
        Settings.SaveSettings();
    }

    public void AudioOptions()
    {
        isSubMenu = true;
        UIParser.instance.GetText("Audio_OTopic").SetColor(topicColor);
        panelManager.BringIn("Audio Options", UIPanelManager.MENU_DIRECTION.Backwards);
        UISlider sfx = UIParser.instance.GetElement("Volume").GetComponent<UISlider>();
        UISlider music = UIParser.instance.GetElement("MusicVolume").GetComponent<UISlider>();
        sfx.Value = Settings.audioVolume;
        music.Value = Settings.musicVolume;
    }

    /// <summary>
    /// Installed as slideValueChanged in OnAwake and picks its action by slider name. "Volume" sets
    /// the global AudioListener volume and plays onOverSource as an audible sample. "MusicVolume"
    /// sets the main camera's audio source. Each change is saved at once.
    /// </summary>
    public void SlideValueChanged(IUIObject obj)
    {

        UISlider slider = (UISlider)obj;
        if (slider.name == "Volume")
        {
            Settings.audioVolume = slider.Value;
            AudioListener.volume = Settings.audioVolume;
            onOverSource.Play();
            Settings.SaveSettings();
        }
        if (slider.name == "MusicVolume")
        {
            Camera.main.audio.volume = slider.Value;
            Settings.musicVolume = slider.Value;
            Settings.SaveSettings();
        }
    }

    public void Options()
    {
        UIParser.instance.GetText("OTopic").SetColor(topicColor);
        panelManager.BringIn("Options", UIPanelManager.MENU_DIRECTION.Backwards);
    }

    public void SetDialogueText(string text)
    {
        UIParser.instance.GetText("DialogueText").Text = text;
    }

    public void CloseDialogue()
    {
        _isOpen = false;
        UIParser.instance.GetPanel("Dialogue").StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
    }

    public void ShowNotice(string text)
    {
        ShowNotice(text, Color.white);
    }

    public void ShowTutorial(string text)
    {
        ShowTutorial(text, null);     
    }

    public void ShowTutorial(string text, string[] substitutes)
    {
        // Nothing happens when tutorials are disabled or when Meta.UpdateTutorials returns false
        // for this key.
        if (!Meta.tutorialsEnabled) return;
        if (!Meta.UpdateTutorials(text)) return;

        string desc = Screenplay.instance.GetDescription(text);

        // Placeholders are filled by index: with a description "Press {0}" and substitutes
        // ["Space"], the line becomes "Press Space". The result goes to the game log.
        if (substitutes != null)
        {
            for (int i = 0; i < substitutes.Length; i++)
            {
                desc = desc.Replace("{" + i + "}", substitutes[i]);
            }
        }

        Log(desc);
    }

    /// <summary>
    /// Shows panel "Tutorial_" + index for 7 seconds and decrements tutorialCount; the panel is
    /// dismissed only when the count reaches zero.
    /// </summary>
    IEnumerator AnimateTutorial(int index)
    {
        UIParser.instance.GetPanel("Tutorial_" + index).StartTransition(UIPanelManager.SHOW_MODE.BringInBack);

        yield return new WaitForSeconds(7f);

        tutorialCount--;

        if (tutorialCount == 0)
        {
            UIParser.instance.GetPanel("Tutorial_" + index).StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        }
    }

    public void ShowNotice(string text, Color color)
    {
        // Null, empty and whitespace-only text is ignored.
        if (text == null || text.Trim() == string.Empty) return;
        Debug.Log("Show notice: " + text);
        if (notices == null)
        {
            notices = new List<string>();
        }
        // The coroutine starts only when noticeColors is first created, so one AnimateNotice loop
        // serves every later notice.
        if (noticeColors == null)
        {
            noticeColors = new List<Color>();
            StartCoroutine(AnimateNotice());
        }
        noticeColors.Add(color);
        notices.Add(text);
    }

    bool IsNoticeVisible()
    {
        if (Meta.eventRunning) return false;
        if (isOpen) return false;
        if (Meta.loadingScreenVisible) return false;
        return true;
    }

    /// <summary>
    /// Plays queued notices one at a time: about 1 s appearing (mode 0), 3 s shown (mode 1), and 1
    /// s dismissing (mode 2), then mode -1 takes the next entry. The timer advances only while
    /// IsNoticeVisible holds. If a menu opens mid-notice, the panel is deactivated but mode is
    /// kept. On return, modes 0 and 1 reactivate the panel and continue as mode 1 with the elapsed
    /// time kept, while a notice caught in mode 2 is not shown again.
    /// </summary>
    IEnumerator AnimateNotice()
    {
        float elapsedTime = 0f;
        bool isVisible = false;
        UIPanel panel = null;
        SpriteText text = null;
        // Wait until UI has been parsed
        while (panel == null || text == null)
        {
            panel = UIParser.instance.GetPanel("Notice");
            text = UIParser.instance.GetText("NoticeText");
            yield return null;
        }
        // This local mode hides the class field of the same name.
        int mode = -1; // 0 appearing, 1 visible, 2 dismissing

        while (true)
        {
            if (IsNoticeVisible())
            {
                elapsedTime += Time.deltaTime;
                if (isVisible)
                {
                    if (mode == 0 && elapsedTime > 1f)
                    {
                        mode = 1;
                        elapsedTime = 0f;
                    }
                    if (mode == 1 && elapsedTime > 3f)
                    {
                        elapsedTime = 0f;
                        mode = 2;
                        panel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
                    }
                    if (mode == 2 && elapsedTime > 1f)
                    {
                        isVisible = false;
                        mode = -1;
                    }
                }
                else
                {
                    // Resuming a notice that was hidden by a menu or an event.
                    if (mode == 0 || mode == 1)
                    {
                        Debug.Log("Activate notice dialog");
                        panel.gameObject.SetActiveRecursively(true);
                        isVisible = true;
                        mode = 1;
                    }
                    else if (notices.Count > 0)
                    {
                        isVisible = true;
                        mode = 0;
                        elapsedTime = 0f;
                        Debug.Log(text + " " + notices[0]);
                        text.Text = notices[0];
                        text.SetColor(noticeColors[0]);
                        notices.RemoveAt(0);
                        noticeColors.RemoveAt(0);
                        panel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
                    }
                    else
                    {
                        mode = -1;
                    }
                }
                
            }
            else
            {
                if (isVisible)
                {
                    isVisible = false;
                    panel.gameObject.SetActiveRecursively(false);
                }
            }
            yield return null;
        }
    }

    public void ShowGameOverMenu()
    {
        // The saved "dead" flag set here is cleared again by Restart and Load.
        _isOpen = true;
        mode = MENU;
        SpriteCursor.instance.Show();
        panelManager.DismissImmediate();
        FadeBackgroundIn(gameOverBackgroundColor);
        panelManager.BringIn("GameOver", UIPanelManager.MENU_DIRECTION.Backwards);
        Meta.SetSavedInt("dead", 1);
    }

    /// <summary>
    /// descs needs at least three entries; indexes 0, 1 and 2 fill the Barbarian, Assassin and
    /// Shaman texts and match the SelectNextLevel arguments used by the three buttons below.
    /// </summary>
    public void ShowLevelUpMenu(string[] descs)
    {
        _isOpen = true;
        this.descs = descs;
        FadeBackgroundIn(Color.white);
        SpriteCursor.instance.Show();
        HideFloaters();
        ColorLabels(UIParser.instance.GetPanel("LevelUp"));
        panelManager.BringIn("LevelUp", UIPanelManager.MENU_DIRECTION.Backwards);

        UIParser.instance.GetText("Barbarian Advantage").Text = descs[0];
        UIParser.instance.GetText("Assassin Advantage").Text = descs[1];
        UIParser.instance.GetText("Shaman Advantage").Text = descs[2];
    }

    public void CloseLevelUpMenu()
    {
        _isOpen = false;
        FadeBackgroundOut();
        panelManager.DismissImmediate();
    }

    public void Barbarian()
    {
        PlayerLogic.Instance.SelectNextLevel(0);
    }

    public void Assassin()
    {
        PlayerLogic.Instance.SelectNextLevel(1);
    }

    public void Shaman()
    {
        PlayerLogic.Instance.SelectNextLevel(2);
    }

    /// <summary>
    /// Only direct children whose name contains "Label" are tinted, and each of them needs a
    /// SpriteText.
    /// </summary>
    public void ColorLabels(UIPanel panel)
    {
        foreach (Transform child in panel.transform)
        {
            if (child.name.Contains("Label"))
            {
                child.GetComponent<SpriteText>().SetColor(topicColor);
            }
        }
    }

    public void Restart()
    {
        Debug.Log("GAME OVER - RESTART!");
        Meta.SetSavedInt("dead", 0);
        PlayerLogic.Instance.sheet.Refresh();
        PlayerLogic.Instance.entity.GoIdle();
        PlayerLogic.Instance.UpdateStatusBar();
        GUILogic.instance.Hide();
        Meta.ReloadLevel();
    }

    public void FadeBackgroundOut()
    {
        fadePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
    }

    public void FadeBackgroundIn(Color color)
    {
        // The notice panel is hidden so it does not sit over the faded menu; CloseMenu reactivates
        // it if notices are still queued.
        UIParser.instance.GetPanel("Notice").gameObject.SetActiveRecursively(false);
        fadePanel.gameObject.SetActiveRecursively(true);
        // Tints the material of the "Fade button" child before the bring-in fade plays.
        Renderer fader = fadePanel.transform.FindChild("Fade button").renderer;
        fader.material.color = color;
        fadePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }

    /// <summary>
    /// Opens the shop window in buy mode from another window. Inside the shop in sell mode, it
    /// switches to buy and re-highlights: with sellMode false, UpdateSidebar(false) whitens "Sell"
    /// and UpdateSidebar(true) tints "Buy".
    /// </summary>
    public void Buy()
    {
        ShopUI shopItems = (ShopUI)GetAlternateReceiver("ShopItems");
        if (currentWindowName != "ShopItems")
        {
            OpenCharacterMenuWindow("ShopItems");
        }
        else
        {
            if (shopItems.sellMode)
            {
                shopItems.sellMode = false;
                UpdateSidebar(false);
                UpdateSidebar(true);
            }
        }
    }

    public void Sell()
    {
        ShopUI shopItems = (ShopUI)GetAlternateReceiver("ShopItems");
        if (currentWindowName != "ShopItems")
        {
            OpenCharacterMenuWindow("ShopItems", true);
        }
        else
        {
            // Switching to sell mode makes UpdateSidebar(false) whiten "Buy" and
            // UpdateSidebar(true) tint "Sell".
            if (!shopItems.sellMode)
            {
                shopItems.sellMode = true;
            }
            UpdateSidebar(false);
            UpdateSidebar(true);
        }
    }

    public void Dismantle()
    {
        OpenCharacterMenuWindow("Dismantle");
        // The Dismantle window replaces the shop window, so both Buy and Sell lose their
        // highlight.
        ExitShopWindow();
    }

    public bool ShowShop(Shop shop)
    {
        if (isInTransition) return false;
        isShop = true;
        _isOpen = true;
        mode = DIALOGUE;
        ((ShopUI)GetAlternateReceiver("ShopItems")).shop = shop;
        OpenMenu("Shop", "ShopItems");
        return true;
    }

    /// <summary>
    /// Linear search by GameObject name; returns null when no receiver matches.
    /// </summary>
    public WindowBaseUI GetWindowUI(string name)
    {
        foreach (WindowBaseUI b in alternateReceivers)
        {
            if (b.name == name) return b;
        }
        return null;
    }

    /// <summary>
    /// Shared setup for opening a menu: hide the HUD bars, show the cursor, clear the low-HP
    /// overlay and fade the background. A null or empty menuName skips the side panel, which
    /// ShowCharacterMenu uses when showSidebar is false.
    /// </summary>
    void OpenMenu(string menuName, string windowName)
    {
        GUILogic.instance.HideBars();
        SpriteCursor.instance.Show();
        HideLowHP();
        FadeBackgroundIn(Color.white);

        OpenCharacterMenuWindow(windowName);
        if (!string.IsNullOrEmpty(menuName))
        {
            UIPanel sidebar = UIParser.instance.GetPanel(menuName);
            sidebar.gameObject.SetActiveRecursively(true);
            sidebar.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
            UIParser.instance.GetElement("Close").GetComponent<UIButton>().controlIsEnabled = true;
        }
        HideLog();
        HideFloaters();
    }

    void HideFloaters()
    {
        Floaters.instance.Hide();
    }

    public bool ShowCharacterMenu(string windowName)
    {
        return ShowCharacterMenu(windowName, true);
    }

    bool StopPlayerMovement()
    {
        return PlayerLogic.Instance.entity.StopMovement();
    }

    /// <summary>
    /// Returns false and changes nothing during a transition, for an inactive window, or when the
    /// player's movement cannot be stopped.
    /// </summary>
    public bool ShowCharacterMenu(string windowName, bool showSidebar)
    {
        if (isInTransition) return false;
        if (!(GetAlternateReceiver(windowName) as WindowBaseUI).IsActive())
        {
            return false;
        }
        if (!StopPlayerMovement()) return false;

        _isOpen = true;
        OpenMenu(showSidebar ? "Sidebar" : null, windowName);
     
        cooldownCounter = coolDown;

        return true;
    }

    void OpenCharacterMenuWindow(string windowName)
    {
        OpenCharacterMenuWindow(windowName, false);
    }

    /// <summary>
    /// Returns false without changes when the window is inactive.
    /// </summary>
    bool OpenCharacterMenuWindow(string windowName, bool setSellMode)
    {
        WindowBaseUI newWindow = GetAlternateReceiver(windowName) as WindowBaseUI;
        if (!newWindow.IsActive()) return false;

        SpriteText text = UIParser.instance.GetText("CM_Topic");
        text.SetColor(topicColor);
        text.Text = windowName;
        // The previous window's button is un-highlighted first, because UpdateSidebar reads
        // currentWindowName.
        if (currentWindowName != null && currentWindowName != string.Empty)
        {
            UpdateSidebar(false);
        }
        currentWindowName = windowName;
        currentWindow = newWindow;

        // A shop window takes its buy or sell mode from the argument, which is false through the
        // one-argument overload.
        if (currentWindow is ShopUI)
        {
            ((ShopUI)currentWindow).sellMode = setSellMode;
        }
        UIPanelManager.instance.BringInImmediate(currentWindowName, UIPanelManager.MENU_DIRECTION.Backwards);
        currentWindow.OnOpen();
        // Inside the shop the Sell and Dismantle buttons are refreshed; elsewhere the sidebar's
        // window buttons are.
        if (!isShop)
        {
            UpdateSidebarButtons();
        }
        else
        {
            UpdateShopButtons();
        }
        UpdateSidebar(true);
        return true;
    }

    /// <summary>
    /// Each sidebar button named after a window receiver is enabled or disabled by that window's
    /// IsActive.
    /// </summary>
    void UpdateSidebarButtons()
    {
        UIPanel sidebar = UIParser.instance.GetPanel("Sidebar");
        foreach (Transform child in sidebar.transform)
        {
            UIButton btn = child.GetComponent<UIButton>();
            if (btn != null)
            {
                if (GetAlternateReceiver(child.name) != null)
                {
                    UpdateButtonState(btn, (GetAlternateReceiver(child.name) as WindowBaseUI).IsActive());
                }
            }
        }
    }

    public void UpdateShopButtons()
    {
        UIButton sell = UIParser.instance.GetElement("Sell").GetComponent<UIButton>();
        // Sell is enabled only when the player owns items, and Dismantle only when some item can
        // be dismantled.
        UpdateButtonState(sell, PlayerLogic.Instance.sheet.GetAllItems(false).Length > 0);
        UIButton drop = UIParser.instance.GetElement("Dismantle").GetComponent<UIButton>();
        UpdateButtonState(drop, PlayerLogic.Instance.sheet.GetDismantlableItems().Length > 0);
    }

    // Highlight sidebar buttons
    void UpdateSidebar(bool activate)
    {
        // The element named after the current window is used when it has a UIButton; its label
        // turns topicColor on activate or white otherwise, and disabled buttons are left alone.
        // With no button and the shop open, activate tints the button matching sellMode and
        // deactivate whitens the other one.
        UIButton button = UIParser.instance.GetElement(currentWindowName).GetComponent<UIButton>();
        if (button != null)
        {
            if (button.controlState != UIButton.CONTROL_STATE.DISABLED)
            {
                button.spriteText.SetColor(activate ? topicColor : Color.white);
            }
        }
        else if (currentWindowName == "ShopItems")
        {
            ShopUI sui = (ShopUI)GetAlternateReceiver("ShopItems");
            if (activate)
            {
                button = UIParser.instance.GetElement(sui.sellMode ? "Sell" : "Buy").GetComponent<UIButton>();
            }
            else
            {
                button = UIParser.instance.GetElement(!sui.sellMode ? "Sell" : "Buy").GetComponent<UIButton>();
            }
            if (button.controlState != UIButton.CONTROL_STATE.DISABLED)
            {
                button.spriteText.SetColor(activate ? topicColor : Color.white);
            }
        }

    }

    void ExitShopWindow()
    {
        // Sell is whitened only if it is not disabled; Buy is always whitened.
        UIButton button = UIParser.instance.GetElement("Sell").GetComponent<UIButton>();
        if (button.controlState != UIButton.CONTROL_STATE.DISABLED)
        {
            button.spriteText.SetColor(Color.white);
        }
        button = UIParser.instance.GetElement("Buy").GetComponent<UIButton>();
        button.spriteText.SetColor(Color.white);
    }

    public void CharacterSheet()
    {
        OpenCharacterMenuWindow("Character");
    }

    public void Inventory()
    {
        OpenCharacterMenuWindow("Inventory");
    }

    public void Engineering()
    {
        OpenCharacterMenuWindow("Engineering");
    }

    public void Quests()
    {
        OpenCharacterMenuWindow("Quests");
    }

    public void Talents()
    {
        OpenCharacterMenuWindow("Talents");
    }

    void CloseMenu(string menuname)
    {
        CloseMenu(menuname, true);
    }

    void CloseMenu(string menuname, bool showGUI)
    {
        // Un-highlighting happens before currentWindowName is cleared, because UpdateSidebar needs
        // the name.
        UpdateSidebar(false);
        FadeBackgroundOut();

        currentWindowName = string.Empty;
        currentWindow = null;


        UIPanelManager.instance.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
        UIParser.instance.GetPanel(menuname).StartTransition(UIPanelManager.SHOW_MODE.DismissBack);

        // When showGUI is false the HUD stays hidden, which CloseCharacterMenu uses before going
        // straight into levelling up.
        if (showGUI)
        {
            PlayerLogic.Instance.entity.CheckLowHP();
            GUILogic.instance.Show();
            GUILogic.instance.ShowBars();
            ControlLogic.Instance.ShowControls();
            SkillPanel.instance.AddIconsToTexture(PlayerLogic.Instance.GetComponent<TalentLogic>());
            ControlLogic.Instance.UpdateSkillPanel();
            SkillPanel.instance.Show();

            // Restores the notice panel that FadeBackgroundIn hid, if notices are still waiting.
            if (notices != null && notices.Count > 0)
            {
                UIParser.instance.GetPanel("Notice").gameObject.SetActiveRecursively(true);
            }
        }
    }

    public void CloseCharacterMenu()
    {
        // With talent points pending, the HUD stays hidden and _isOpen stays true. The points are
        // cleared, and then either the level-up screen reopens with the stored descs or
        // NextLevel(false) runs.
        bool talentsEnabled = PlayerLogic.Instance.HasTalentPoints();
        CloseMenu("Sidebar", !talentsEnabled);

        if (talentsEnabled)
        {
            if (descs != null)
            {
                PlayerLogic.Instance.ClearTalentPoints();
                ShowLevelUpMenu(descs);
            }
            else
            {
                PlayerLogic.Instance.ClearTalentPoints();
                PlayerLogic.Instance.NextLevel(false);
            }
        }
        else _isOpen = false;
    }

    public void CloseShop()
    {
        isShop = false;
        _isOpen = false;
        CloseMenu("Shop");
    }

    public bool ShowMenu()
    {
        if (isInTransition) return false;
        if (!StopPlayerMovement()) return false;
        SpriteCursor.instance.Show();
        GUILogic.instance.HideBars();
        HideLowHP();
        FadeBackgroundIn(Color.white);
        isSubMenu = false;
        _isOpen = true;
        mode = MENU;
        // Clears any leftover panel immediately before Main is brought in.
        panelManager.DismissImmediate();
        panelManager.BringIn("Main", UIPanelManager.MENU_DIRECTION.Backwards);
        isInTransition = true;
        UIParser.instance.GetPanel("Main").SetTempTransitionDelegate(TransitionDone);
        HideFloaters();
        return true;
    }

    public void Save()
    {
        // Saving is refused while monsters are active; in both cases Resume then closes the pause
        // menu.
        if (EntitiesLogic.Instance.activeMonsters)
        {
            Floaters.instance.CreateStatic("Cannot save in combat", Color.white);
        }
        else
        {
            PlayerLogic.Instance.SaveLevelProgress();
        }
        Resume();
    }

    public void ExitToMainMenu()
    {
        // Player, entity and tilemap state are saved before SaveGame.Save, and all four finish
        // before the main menu loads.
        PlayerLogic.Instance.Save(false);
        EntitiesLogic.Instance.SaveOnQuit();
        TilemapLogic.Instance.SaveLevel();
        SaveGame.Save();
        Meta.LoadMainMenu();
    }

    public void Log(string line) {
        Log( line, Color.white );
    }

    public void ShowLog()
    {
        if (log != null) log.Show();
        // Also activates the "Game Log" panel once UIParser has it.
        if (UIParser.instance != null && UIParser.instance.GetPanel("Game Log") != null) UIParser.instance.GetPanel("Game Log").gameObject.SetActiveRecursively(true);
    }

    public void HideLog()
    { 
        if (log != null) log.Hide();
    }

    public void Log(string line, Color color)
    {
        // Lines logged before OnStart creates the log are dropped; each accepted line shows the
        // log again.
        if (log != null)
        {
            ShowLog();
            log.AddLine(line, color);
        }
    }
     
    /// <summary>
    /// Runs the same reset and reload steps as Restart.
    /// </summary>
    public void Load()
    {

        Debug.Log("RESTART!");
        Meta.SetSavedInt("dead", 0);
        PlayerLogic.Instance.sheet.Refresh();
        PlayerLogic.Instance.entity.GoIdle();
        PlayerLogic.Instance.UpdateStatusBar();
        GUILogic.instance.Hide();
        Meta.ReloadLevel();
    }

    void LateUpdate()
    {
        // Works only while a character window is open and updates that window every frame.
        if (currentWindow != null)
        {
            currentWindow.OnUpdate();
            
            // After the cooldown, releasing the input button named after an active, key-openable
            // window closes it if it is current and otherwise switches to it. With coolDown 0.5 at
            // 60 fps, keys respond after about 30 frames.
            if (cooldownCounter < 0)
            {
                foreach (WindowBaseUI b in alternateReceivers)
                {
                    if (b.opensWithKey && b.IsActive() && Input.GetButtonUp(b.name))
                    {
                        if (currentWindow == b)
                        {
                            CloseCharacterMenu();
                        }
                        else
                        {
                            OpenCharacterMenuWindow(b.name);
                        }
                    }
                }
            }
            else
            {
                cooldownCounter -= Time.deltaTime;
            }


        }
    }
}
