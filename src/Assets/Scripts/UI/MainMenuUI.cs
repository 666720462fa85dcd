/*
 * Drives the main menu screens and holds the open screen in `mode`, which decides what `Back`,
 * slot selection, credits scrolling and the end of the fade-out do. `OnStart` loads settings and
 * saves, builds a full-screen fade panel that fades in, and registers `GUIStarted` so the Main and
 * Social panels appear once the parser's GUI is ready. Picking a save slot either opens character
 * creation or fades out. When the fade-out ends, the code starts a new game or loads the chosen
 * slot. The options screens copy `Settings` into their controls and write changes back. Graphics
 * changes may set a new resolution and reload the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuUI : UIBase 
{
	/// <summary>
	/// The open screen; OptionsSubMenu covers the game, audio and graphics panels, so Back returns
	/// from any of them to Options.
	/// </summary>
	private enum MenuMode
	{
		Main, Continue, NewGame, Options, Help, Credits,CharacterCreation,OptionsSubMenu
	}
	public GameObject buttonPrefab;
	public GameObject panelPrefab;
	/// <summary>
	/// Assigned in OnAwake, so it refers to the most recently awakened menu.
	/// </summary>
	public static MainMenuUI instance;
	List<UIButton> buttonsInPanel;
	int startedButtons = 0;
	public AnimParams fadeParams;
	int originalCreditsY = 0;
	/// <summary>
	/// Starts true in OnStart, is flipped by ToggleTutorials, sets the creation checkbox and is
	/// passed to StartNewGame.
	/// </summary>
	bool tutorials;
	/// <summary>
	/// Zero-based slot, written only when a filled slot is chosen in Continue mode; FadeOutDone
	/// loads it.
	/// </summary>
	int selectedSlot;
	int slideIndex;
	public Texture2D[] helpSlides;
	MenuMode mode = MenuMode.Main;
	UIScrollList list;
	/// <summary>
	/// Set when ApplyOptions calls SetResolution; Update clears it once it has resized the GUI
	/// camera.
	/// </summary>
	bool resolutionChanged = false;
	/// <summary>
	/// Resolutions at least 600 pixels high; currentResolutionIndex points into this list.
	/// </summary>
	List<Resolution> resolutions;
	UIPanel fadePanel;
	UIPanel panel;
	
	protected override void OnAwake()
	{
		instance = this;
		// Routes the base class's slider callback to SlideValueChanged.
		slideValueChanged = SlideValueChanged;
	}
	void OnGUI()
	{
		GUI.Label(new Rect(10,10,200,100),"Demo v1.1");
	}
	public void ValidateName(){
	}
	/// <summary>
	/// Runs through UIParser.guiReady, so the named elements already exist when the Continue button
	/// is looked up.
	/// </summary>
	void GUIStarted()
	{
		UpdateMainMenu();
		UIParser.instance.GetPanel("Main").StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		UIParser.instance.GetPanel("Social").StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	protected override void OnStart ()
	{
		tutorials = true;
		Meta.saveGame = true;
		Settings.LoadSettings();

		SpriteCursor.instance.Create();
		Settings.SetCameraSettings(Camera.main.gameObject);
		// Sun shafts stay on only at Good quality or higher.
		if(QualitySettings.currentLevel< QualityLevel.Good){
			Camera.main.GetComponent<SunShafts>().enabled = false;
		}
		Camera.main.audio.volume = Settings.musicVolume;
		SaveGame.Load();
		QualitySettings.vSyncCount = Settings.vSync ? 1 : 0;
		UIParser.instance.guiReady = GUIStarted;
		// The fade panel plays its bring-in from fadeParams at start-up; FadeDone then deactivates
		// it and shows the cursor.
		fadePanel = CreateFullscreenPanel(null,fadeParams);
		fadePanel.SetTempTransitionDelegate(FadeDone);
		fadePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	
	public void FadeOut()
	{
		panelManager.Dismiss();
		fadePanel.gameObject.SetActiveRecursively(true);
		EZTransition transition = fadePanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
		transition.Add();
		// Reuses the fade-in parameters with the two colors swapped, no delay and a quarter of the
		// duration, e.g. a 2 s fade-in gives a 0.5 s fade-out.
		transition.animParams[0].Copy(fadeParams);
		transition.animParams[0].delay = 0;
		transition.animParams[0].duration = fadeParams.duration / 4;
		transition.animParams[0].color = fadeParams.color2;
		transition.animParams[0].color2 = fadeParams.color;
		transition.animationTypes[0] = EZAnimation.ANIM_TYPE.FadeSprite;
		fadePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		// FadeOutDone replaces FadeDone here, so the end of the dismiss starts or loads a game
		// instead of hiding the panel.
		fadePanel.SetTempTransitionDelegate(FadeOutDone);
		SpriteCursor.instance.Hide();
	}
	
	public void FadeOutDone(UIPanelBase panelBase, EZTransition transition)
	{
		// In CharacterCreation a new game starts in Meta.currentSlot with the typed name; in any
		// other mode the slot chosen for continuing is loaded.
		if(mode == MenuMode.CharacterCreation){
			
			UITextField chName = UIParser.instance.GetElement("Rose").GetComponent<UITextField>();
			string n = chName.Text;
			Meta.StartNewGame(Meta.currentSlot,n,this.tutorials);
		}else{
			Meta.LoadGame(selectedSlot);
		}
	}
	public void FadeDone(UIPanelBase panelBase, EZTransition transition)
	{
		panelBase.gameObject.SetActiveRecursively(false);
		SpriteCursor.instance.Show();
	}
	public void Continue()
	{
		UIParser.instance.GetText("Topic").Text = "Continue";
		UIParser.instance.GetText("Description").Text = "Choose the save slot you wish to load";
		mode = MenuMode.Continue;
		ShowSlots();
	}
	public void Options()
	{
		mode = MenuMode.Options;
		UIParser.instance.GetText("OTopic").SetColor(topicColor);
		panelManager.BringIn("Options",UIPanelManager.MENU_DIRECTION.Backwards);
	}
	public void Exit()
	{
		Application.Quit();
	}
	public void Credits()
	{
		mode = MenuMode.Credits;
		panelManager.BringIn("Credits",UIPanelManager.MENU_DIRECTION.Backwards);
		SpriteText text = UIParser.instance.GetText("CreditsText");
		text.alignment = SpriteText.Alignment_Type.Center;
		StartCoroutine(ScrollCredits(text));
	}
	public void Help()
	{
		mode = MenuMode.Help;
		UIParser.instance.GetText("HelpTopic").SetColor(topicColor);
		panelManager.BringIn("Help",UIPanelManager.MENU_DIRECTION.Backwards);
		SimpleSprite sprite = UIParser.instance.GetElement("Help.sprite").GetComponent<SimpleSprite>();
		// Help always restarts at the first slide, so helpSlides needs at least one entry.
		SetSpriteTexture(sprite,helpSlides[0]);	
		slideIndex = 0;
		
	}
	public void NextSlide()
	{
		// Wraps around, e.g. with 3 slides index 2 goes to 3 and back to 0; PrevSlide turns 0 into
		// -1 and then 2.
		slideIndex++;
		if(slideIndex >= helpSlides.Length){
			slideIndex = 0;
		}
		UpdateSlide();
	}
	public void PrevSlide()
	{
		slideIndex--;
		if(slideIndex < 0){
			slideIndex = helpSlides.Length - 1;
		}
		UpdateSlide();
	}
	void UpdateSlide()
	{
		SimpleSprite sprite = UIParser.instance.GetElement("Help.sprite").GetComponent<SimpleSprite>();
		SetSpriteTexture(sprite,helpSlides[slideIndex]);	
	}
	IEnumerator ScrollCredits(SpriteText text)
	{
		Debug.Log(text.UnclippedBottomRight.y);
		// Saved so Back can return the text to its starting position.
		originalCreditsY = (int)text.screenPos.y;
		while(mode == MenuMode.Credits)
		{
			// Moves Screen.height/35 pixels per second, e.g. 20 px/s on a 700-pixel screen, so it
			// covers one screen height in 35 s; the loop ends once mode leaves Credits.
			text.screenPos.y -= Time.deltaTime * Screen.height / 35f;
			text.PositionOnScreen();
			text.UpdateMesh();
			yield return null;
		}
	}
	/// <summary>
	/// -1 means the current screen size has not been matched to an entry in resolutions.
	/// </summary>
	int currentResolutionIndex = -1;
	
	public void GameOptions()
	{
		mode = MenuMode.OptionsSubMenu;
		UIParser.instance.GetText("Game_OTopic").SetColor(topicColor);
		panelManager.BringIn("Game Options",UIPanelManager.MENU_DIRECTION.Backwards);
		UpdateGameOptions();
	}
	void UpdateGameOptions()
	{
		string fastDiceState = Settings.fastDice ? "On" : "Off";
		string goreState = Settings.gore ? "On" : "Off";
		// Toggle states are named "On" and "Off", the same names GetCheckboxState reads.
		UIParser.instance.GetElement("FastRolls").GetComponent<UIStateToggleBtn>().SetToggleState(fastDiceState);
		UIParser.instance.GetElement("Gore").GetComponent<UIStateToggleBtn>().SetToggleState(goreState);
	}	
	public void ToggleFastRolls()
	{
		// Only flips the value in memory; Back from the submenu saves it.
		Settings.fastDice = !Settings.fastDice;
	}
	public void ToggleGore()
	{
		Settings.gore = !Settings.gore;
	}
	public void AudioOptions()
	{
		mode = MenuMode.OptionsSubMenu;
		UIParser.instance.GetText("Audio_OTopic").SetColor(topicColor);
		panelManager.BringIn("Audio Options",UIPanelManager.MENU_DIRECTION.Backwards);
		UISlider sliderAudio = UIParser.instance.GetElement("Volume").GetComponent<UISlider>();
		UISlider sliderMusic = UIParser.instance.GetElement("MusicVolume").GetComponent<UISlider>();
		// Later slider moves are written back in SlideValueChanged.
		sliderAudio.Value = Settings.audioVolume;
		sliderMusic.Value = Settings.musicVolume;
	}
	public void NextResolution()
	{
		// Stops at the last entry instead of wrapping; PreviousResolution stops at 0.
		if(currentResolutionIndex < resolutions.Count - 1){
			currentResolutionIndex++;
		}
		UpdateResolutionSelection();
	}
	public void PreviousResolution()
	{
		if(currentResolutionIndex > 0){
			currentResolutionIndex--;
		}
		UpdateResolutionSelection();		
	}
	public void GraphicOptions()
	{
		mode = MenuMode.OptionsSubMenu;
		UIParser.instance.GetText("Graphics_OTopic").SetColor(topicColor);
		panelManager.BringIn("Graphics Options",UIPanelManager.MENU_DIRECTION.Backwards);
		// UpdateResolutionState must come first because it rebuilds resolutions and the index that
		// UpdateResolutionSelection uses.
		UpdateResolutionState();
		UpdateResolutionSelection();
	
	}
	void UpdateCheckbox(string checkboxname, bool b)
	{
		string state = b ? "On": "Off";
		UIParser.instance.GetElement(checkboxname).GetComponent<UIStateToggleBtn>().SetToggleState(state);
	}
	void UpdateResolutionState()
	{
		
		UpdateCheckbox("FullScreen",Screen.fullScreen);
		UpdateCheckbox("HighEnd",Settings.highendEffects);
		UpdateCheckbox("SSAO",Settings.SSAO);
		UpdateCheckbox("Vignetting",Settings.vignetting);
		UpdateCheckbox("VSync",Settings.vSync);
		UpdateCheckbox("Hardware Cursor",Settings.hardwareCursor);
		
		Resolution[] resolutionsArray = Screen.GetResolution;
		resolutions = new List<Resolution>();
		foreach(Resolution res in resolutionsArray){
			// Only resolutions at least 600 pixels high are offered.
			if(res.height >= 600){
				resolutions.Add(res);
			}
		}
		// Picks the entry equal to the window size; with no match the index keeps its previous
		// value.
		for(int i = 0; i < resolutions.Count; i++){
			if(resolutions[i].width == Screen.width){
				if(resolutions[i].height == Screen.height){
					currentResolutionIndex = i;
					break;
				}
			}
		}
	}
	void UpdateResolutionSelection()
	{
		UIButton left = UIParser.instance.GetElement("Graphics Options.arrowleft").GetComponent<UIButton>();
		UIButton right = UIParser.instance.GetElement("Graphics Options.arrowright").GetComponent<UIButton>();
		// An arrow is hidden at its end of the list and shown again with a normal state when the
		// index moves away; with a single entry both stay hidden.
		if(currentResolutionIndex == resolutions.Count - 1){
			right.Hide(true);
		}else if(right.IsHidden()){
			right.Hide(false);
			right.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		if(currentResolutionIndex == 0){
			left.Hide(true);
		}else if(left.IsHidden()){
			left.Hide(false);
			left.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		SpriteText sItem = UIParser.instance.GetText("Resolution");
		// With no matched resolution the label keeps its old text.
		if(currentResolutionIndex != -1){
			sItem.Text = resolutions[currentResolutionIndex].width.ToString() + " x " + resolutions[currentResolutionIndex].height;
		}
	}
	void SetupResolutionsList()
	{
		UIPanel panel = UIParser.instance.GetPanel("Graphics Options");
		// Searches the Graphics Options panel's children for a scroll list and fills it with one
		// item per resolution, 30 pixels apart, selecting the one equal to the current resolution.
		foreach(Transform child in panel.transform)
		{
			UIScrollList childList = child.GetComponent<UIScrollList>();
			if(childList != null){
				list = childList;
			}
			UIListItem prefab = buttonPrefab.GetComponent<UIListItem>();
			if(list != null){
				Resolution[] resolutionsArray = Screen.GetResolution;
				resolutions = new List<Resolution>();
				foreach(Resolution res in resolutionsArray){
					if(res.height >= 600){
						resolutions.Add(res);
					}
				}
				int currentIndex = -1;
				for(int i = 0; i < resolutions.Count; i++){
					UIListItem item = Instantiate(prefab) as UIListItem;
					item.renderCamera = GUICamera;
					item.FindOuterEdges();
					item.UpdateCollider();
					item.screenPos = new Vector3(0,i*30,0);
					if(resolutions[i].width == Screen.currentResolution.width){
						if(resolutions[i].height == Screen.currentResolution.height){
							currentIndex = i;
						}
					}
					list.AddItem(item,resolutions[i].width  + " x " + resolutions[i].height);
				}
				list.RepositionItems();
				if(currentIndex != -1){
					list.SetSelectedItem(currentIndex);
				}
			}
		}
	}
	
	public void ApplyOptions()
	{
		// With no selection the current window size is used, so only the checkboxes can trigger a
		// change.
		Resolution r = currentResolutionIndex != -1 ? resolutions[currentResolutionIndex] : new Resolution { width = Screen.width, height = Screen.height };
		bool fullscreen = GetCheckboxState("FullScreen");
		bool wasOptionChanged = false;
		// Any checkbox that differs from Settings is copied over and marks wasOptionChanged.
		if(Settings.highendEffects != GetCheckboxState("HighEnd")){
			Settings.highendEffects = GetCheckboxState("HighEnd");
			wasOptionChanged = true;
		}
		if(Settings.SSAO != GetCheckboxState("SSAO")){
			Settings.SSAO = GetCheckboxState("SSAO");
			wasOptionChanged = true;
		}
		if(Settings.vignetting != GetCheckboxState("Vignetting")){
			Settings.vignetting = GetCheckboxState("Vignetting");
			wasOptionChanged = true;
		}
		if(Settings.vSync != GetCheckboxState("VSync")){
			Settings.vSync = GetCheckboxState("VSync");
			wasOptionChanged = true;
		}
		if(Settings.hardwareCursor != GetCheckboxState("Hardware Cursor")){
			Settings.hardwareCursor = GetCheckboxState("Hardware Cursor");
			wasOptionChanged = true;
		}
		
		// A different size, a different fullscreen state or any changed checkbox sets the
		// resolution and reloads the current level; settings are saved either way.
		if(r.width != Screen.currentResolution.width || 
		   r.height != Screen.currentResolution.height || 
		   fullscreen != Screen.fullScreen ||
		   wasOptionChanged){
			resolutionChanged = true;
			Screen.SetResolution(r.width,r.height,fullscreen);
			Application.LoadLevel(Application.loadedLevel);
		}
		Settings.SaveSettings();	
		// Reopens the graphics panel so its controls reflect the state just applied.
		GraphicOptions();
	}
	bool GetCheckboxState(string checkboxname)
	{
		return UIParser.instance.GetElement(checkboxname).GetComponent<UIStateToggleBtn>().StateName == "On";
	}
	public void ToggleHighEnd()
	{
	}
	public void Back()
	{
		// Character creation returns to the slot list in NewGame mode, an options submenu saves
		// and returns to Options, and everything else goes to Main.
		if(mode == MenuMode.CharacterCreation){
			mode = MenuMode.NewGame;
			ShowSlots();
		}else if(mode == MenuMode.OptionsSubMenu){
			Settings.SaveSettings();
			Options();
		}else{
			if(mode == MenuMode.Credits){
				StopCoroutine("ScrollCredits");
				// Puts the credits back where ScrollCredits found them, so the next visit starts
				// from the top.
				UIParser.instance.GetText("CreditsText").screenPos.y = originalCreditsY;
			}
			mode = MenuMode.Main;
			panelManager.BringIn("Main",UIPanelManager.MENU_DIRECTION.Backwards);
			UpdateMainMenu();
		}
	}
	void UpdateMainMenu()
	{
		// enable continue only when at least one slot holds a saved game
		UIButton btn = UIParser.instance.GetElement("Continue").GetComponent<UIButton>();
		
		bool canContinue = false;
		// Looks at slots 0 to saveSlots-1 and stops at the first filled one.
		for(int idx = 0; idx < Meta.saveSlots; idx++){
			if(Meta.IsEmptySlot(idx) == false){
				canContinue = true;
				break;
			}
		}
		// Keeps the text's current alpha and changes only its tint: grey when disabled, white when
		// enabled.
		float currentAlpha = btn.spriteText.color.a;
		if(canContinue == false){
			btn.spriteText.SetColor(new Color(0.5f,0.5f,0.5f,currentAlpha));      
			btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}else{
			btn.spriteText.SetColor(new Color(1f,1f,1f,currentAlpha)); 
			btn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}
	public void NewGame()
	{
		Debug.Log("New Game");
		mode = MenuMode.NewGame;
		UIParser.instance.GetText("Topic").Text = "New Game";
		ShowSlots();
		UIParser.instance.GetText("Description").Text = "Choose a save slot for your character";
	}
	public void Play()
	{	
		UITextField chName = UIParser.instance.GetElement("Rose").GetComponent<UITextField>();
		// An empty or whitespace-only name is replaced with a default before the fade starts.
		if(chName.text.Trim() == string.Empty){
			chName.Text = "Rose";
		}
		FadeOut();
	}
	public void ToggleTutorials()
	{
		this.tutorials = !tutorials;
		Debug.Log("toggle tutorials: " + tutorials);
	}
	void ShowSlots()
	{
		UIPanel panel = UIParser.instance.GetPanel("Slots");
		UIParser.instance.GetText("Topic").SetColor(topicColor);
		panelManager.BringIn("Slots",UIPanelManager.MENU_DIRECTION.Backwards);
		foreach(Transform child in panel.transform)
		{
			UIButton tfield = child.GetComponent<UIButton>();
			if(tfield != null && tfield.name.Contains("Slot ")){
				// Reads the number after the space, e.g. "Slot 2" gives " 2", then 2, and shows
				// GetSlotId(1) because slots are zero-based.
				int slot = int.Parse(tfield.name.Substring(tfield.name.IndexOf(" ")).Trim());
				tfield.Text = Meta.GetSlotId(slot-1);
				tfield.UpdateCollider();
				tfield.PositionOnScreen();
			}
		}
	}
	public override void InputDelegate(ref POINTER_INFO info)
	{
		
	}
	void OpenCharacterCreation()
	{
		mode = MenuMode.CharacterCreation;
		UIParser.instance.GetText("CCTopic").SetColor(topicColor);
		panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
		panelManager.BringIn("CreateChar",UIPanelManager.MENU_DIRECTION.Backwards);
		// Centres the name label, then sets the tutorial checkbox from the current tutorials flag.
		UIParser.instance.GetText("Name Label").anchor = SpriteText.Anchor_Pos.Middle_Center;
		UIParser.instance.GetElement("CreateChar.checkbox").GetComponent<UIStateToggleBtn>().SetToggleState(tutorials ? "On" : "Off");
		UITextField text = UIParser.instance.GetElement("Rose").GetComponent<UITextField>();
		text.HideCaret();
	}
	public void DoneTyping(IKeyFocusable field)
	{
		((UITextField)field).Text += " Cristo";
	}
	void ChooseSlot(int slotNumber)
	{
		// Records the slot first, because character creation and StartNewGame both read
		// Meta.currentSlot.
		Meta.currentSlot = slotNumber;
		if(mode == MenuMode.NewGame){
			if(Meta.IsEmptySlot(slotNumber)){
				OpenCharacterCreation();
			}else{
				// For a filled slot, the player must confirm first: Accept opens character
				// creation and overwrites the slot, while Cancel brings the slot panel back.
				string msg = "Are you sure you want to overwite save slot: " + Meta.GetSlotId(slotNumber) + "? All data in this slot will be erased.";
				ShowConfirm(msg);
			}
		}else{
			// In Continue mode an empty slot is ignored; a filled one is loaded after the fade.
			if(!Meta.IsEmptySlot(slotNumber)){
				Meta.continueGame = true;
				selectedSlot = slotNumber;
				FadeOut();				
			}
		}
	}
	public void Accept()
	{
		CloseConfirm();
		OpenCharacterCreation();
	}
	public void Cancel()
	{
		CloseConfirm();
		panelManager.CurrentPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
	}
	public void SlideValueChanged(IUIObject obj)
	{
		UISlider slider = (UISlider)obj;
		if(slider.name == "Volume"){
			Settings.audioVolume = slider.Value;
			// The effects slider sets the global listener volume and plays the hover sound as a
			// preview; the music slider changes only the main camera's source.
			AudioListener.volume = Settings.audioVolume;
			onOverSource.Play();
			Settings.SaveSettings();
		}
		if(slider.name == "MusicVolume"){
			Camera.main.audio.volume = slider.Value;
			Settings.musicVolume = slider.Value;
			Settings.SaveSettings();
		}
	}
	public void ConfirmTransitionDone(UIPanelBase panel, EZTransition transition)
	{
	}
	public void Slot1()
	{
		// Slot buttons are numbered from one and map to zero-based slots.
		ChooseSlot(0);
	}
	public void Slot2()
	{
		ChooseSlot(1);
	}
	public void Slot3()
	{
		ChooseSlot(2);
	}
	void Update()
	{
		// Runs only after the graphics options have built the resolution list and matched an
		// entry.
		if(resolutions != null && currentResolutionIndex != -1){
			
		
		bool changed = false;
		changed = (Screen.width != resolutions[currentResolutionIndex].width || Screen.height != resolutions[currentResolutionIndex].height);
		if (resolutionChanged && changed)
		{
			// Half the screen height as orthographic size gives one world unit per pixel at the
			// new size.
			GUICamera.orthographicSize =  Screen.height/2;
			UpdateResolutionState();
			UpdateResolutionSelection();
			resolutionChanged = false;
		}
		}
	}
	public void SetupText(SpriteText spriteText)
	{
		
	}
	
}
