/*
 * Plays a cutscene from a text script that OnStart splits on ';' into trimmed lines. Update starts
 * ProcessLine for one line at a time, because ProcessLine marks its line as in progress and
 * advances currentLine only once its command finishes. Lines beginning with '!' are commands with
 * optional arguments after ':', split on commas, that drive comic panels, backgrounds, fades,
 * audio, captions and GUI buttons. Other non-blank lines that do not begin with '//' are shown as
 * the main text. Key presses other than Escape set the shared tapped flag, which waits and fades
 * consume. Escape jumps past the next !SKIP line, and reaching the end calls EndCutscene to load
 * nextScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryLogic : UIBase {

   public TextAsset script;
   /// <summary>
   /// Index of the next script line to run; it equals lines.Length once the script is finished.
   /// </summary>
   private int currentLine;
   private string[] lines;

   private int processingLine;
   public Texture2D[] backgrounds;

   public AudioClip[] voiceOvers;
   public AudioSource voiceOverSource;

   public bool quickSkip = false;

   private int scroll = 0;
   private int scrollText = 0;

   /// <summary>
   /// An empty value makes EndCutscene return without loading anything.
   /// </summary>
   public string nextScene;

   public bool noSkip;

   private SimpleSprite previousText;
   /// <summary>
   /// Set by Update on any key press except Escape, and cleared by whichever wait or fade consumes
   /// it.
   /// </summary>
   private bool tapped = false;
   private bool waitForTap = false;

   private SimpleSprite previousPanel;
   private SimpleSprite backgroundSprite;
   private UIPanel backgroundPanel;

   public StoryCharacter[] characters;
   private StoryCharacter currentCharacter;
   private bool dialogue = false;
   public int boxLeft = 30;

   public Texture2D skipTexture;
   private bool showSkip = false;
   private Rect skipRect;

   /// <summary>
   /// Panel sprites added by COMICPANEL since the last CLEARCOMIC, and text sprites added by
   /// COMICTEXT since the last REMOVETEXTS; both lists are created on first use.
   /// </summary>
   private List<SimpleSprite> panels;
   private List<SimpleSprite> paneltexts;

   /// <summary>
   /// Source texture for COMICPANEL sprites; TEXTURE fills this slot first.
   /// </summary>
   private Texture2D texture;

   /// <summary>
   /// Source texture for COMICTEXT sprites; TEXTURE fills this slot once the first one is taken.
   /// </summary>
   private Texture2D texture2;

   public bool dontUseLoadingScene = false;
   public bool saveNextLevel = false;

   public AudioClip[] otherTracks;

   /// <summary>
   /// Set by a BUTTON command. OnGUI draws buttons only while it is true, and WAIT:BUTTON blocks
   /// while it stays true.
   /// </summary>
   private bool buttonsVisible;
   public AnimParams backgroundFadeParams;
   
   /// <summary>
   /// Button structs in the order BUTTON added them; a button's position in this list sets its
   /// vertical offset.
   /// </summary>
   private ArrayList buttons;

   private struct Button {
      public Rect rect;
      public ButtonType type;
      /// <summary>
      /// The address opened by a URL button; exit buttons leave it unset.
      /// </summary>
      public string parameter;
      public string title;
   }

   enum ButtonType {
      URLButton,
      ExitButton
   }

   /// <summary>
   /// Frees assets that are no longer referenced before the cutscene starts.
   /// </summary>
   protected override void OnAwake() {
      Resources.UnloadUnusedAssets();
   }

   public override void InputDelegate(ref POINTER_INFO info)
   {
   }

   protected override void OnStart() {
      processingLine = -1;
      currentLine = 0;
      // A trailing ';' yields an empty last entry. For example, "A; B;" gives "A", "B" and "", and
      // the empty line is still processed and counted but shows nothing.
      lines = script.text.Split(';');
      
      for(int i = 0; i < lines.Length; i++) {
         lines[i] = lines[i].Trim();
      }

      tapped = false;
      waitForTap = false;

      // The player object is hidden during the cutscene; EndCutscene turns it back on unless
      // dontUseLoadingScene is set.
      if(PlayerLogic.Instance != null)
         PlayerLogic.Instance.gameObject.SetActiveRecursively(false);
   }

   public void Survey() {
      Application.OpenURL("http://www.game.example");
   }
   
   public void MainMenu() {
      Application.LoadLevel("mainmenu");
   }

   void Update() {
      // No lines run and no input is read while a loading screen is up.
      if(Meta.loadingScreenVisible)
         return;

      // ProcessLine sets processingLine before its first yield, so a line whose coroutine is still
      // waiting is not started again on later frames.
      if(currentLine < lines.Length && processingLine != currentLine) {
         StartCoroutine(ProcessLine(lines[currentLine]));
      } else if(currentLine == lines.Length) {
         EndCutscene();
      }

      if(Input.anyKeyDown) {
         // quickSkip ends the cutscene on any key, but the rest of the key handling still runs in
         // this frame.
         if(quickSkip)
            EndCutscene();

         Vector2 mousePos = Input.mousePosition;
         mousePos.y = Screen.height - mousePos.y;

         // Escape searches from the current line for a !SKIP marker. If one is found, all of this
         // component's coroutines, including the running line and its fades, are stopped, and the
         // line after the marker starts on the next frame. For example, lines A, !WAIT:TAP, !SKIP,
         // B with currentLine 1 jump to B. Without a marker, the cutscene ends.
         if(Input.GetKey(KeyCode.Escape)) {
            bool skipped = false;

            for(int i = currentLine; i < lines.Length; i++)
               if(lines[i].Trim() == "!SKIP") {
                  skipped = true;
                  StopAllCoroutines();
                  currentLine = i + 1;
                  break;
               }

            if(!skipped)
               EndCutscene();

            // Returning here keeps Escape from also counting as a tap.
            return;
         }
         tapped = true;
      }
   }

   /// <summary>
   /// With the loading scene, the player object is reactivated and Meta.LoadLevel is used;
   /// otherwise LevelLoader loads the scene directly and is passed saveNextLevel.
   /// </summary>
   public void EndCutscene() {
      if(nextScene == string.Empty)
         return;

      if(PlayerLogic.Instance != null  && !dontUseLoadingScene)
         PlayerLogic.Instance.gameObject.SetActiveRecursively(true);

      if(!dontUseLoadingScene)
         Meta.LoadLevel(nextScene);
      else
         LevelLoader.LoadLevel(nextScene, true, saveNextLevel);
   }

   /// <summary>
   /// Fades a sprite's alpha from fromAlpha to toAlpha over time seconds; t grows by deltaTime
   /// divided by time, so a time of 2 takes about two seconds. A pending tap ends the fade at once
   /// at toAlpha and clears tapped, so only the first running fade to see a key press uses it.
   /// </summary>
   IEnumerator AnimatePanel(SimpleSprite sprite, float fromAlpha, float toAlpha, float time) {
      sprite.SetColor(new Color(1, 1, 1, fromAlpha));

      float speed = 1f / time;
      float t = 0;

      while(t <= 1) {
         sprite.SetColor(new Color(1, 1, 1, Mathf.Lerp(fromAlpha, toAlpha, t)));

         if(tapped) {
            tapped = false;
            break;
         }
         yield return null;
         t += Time.deltaTime * speed;
      }

      sprite.SetColor(new Color(1, 1, 1, toAlpha));
   }

   /// <summary>
   /// Scales relative to the sprite's scale at call time and ignores taps. With localScale 2,
   /// fromScale 0.5 and toScale 1, the scale goes from 1 to 2; a second call on the same sprite
   /// starts from the already scaled value.
   /// </summary>
   IEnumerator ScalePanel(SimpleSprite sprite, float fromScale, float toScale, float time) {
      Vector3 originalScale = sprite.transform.localScale;
      sprite.transform.localScale = originalScale * fromScale;

      float speed = 1f / time;
      float t = 0;

      while(t <= 1) {
         sprite.transform.localScale = Vector3.Lerp(originalScale * fromScale, originalScale * toScale, t);

         yield return null;
         t += Time.deltaTime * speed;
      }

      sprite.transform.localScale = originalScale * toScale;
   }

   /// <summary>
   /// A URL button opens its address and then quits the application; an exit button ends the
   /// cutscene just as running out of lines does.
   /// </summary>
   private void HandleButton(Button button) {

      switch(button.type) {
         case ButtonType.URLButton:
            Application.OpenURL(button.parameter);
            Application.Quit();
            break;
         case ButtonType.ExitButton:
            EndCutscene();
            break;
      }
   }

   public void OnGUI() {

      if(Application.isEditor)
         GUI.Label(new Rect(10, 10, 200, 30), "Time elapsed: " + Time.timeSinceLevelLoad);

      // GUI.Button returns true on the frame a button is clicked, and that is when its action
      // runs.
      if(buttonsVisible)
         foreach(Button button in buttons)
            if(GUI.Button(button.rect, button.title))
               HandleButton(button);
   }

   /// <summary>
   /// Lerps the label colour using speed as a rate per second, so a speed of 0.5 takes two seconds;
   /// taps do not interrupt it.
   /// </summary>
   public IEnumerator FadeLabel(GUIText label, Color start, Color end, float speed) {
      label.material.color = start;
      float t = 0;
      while(t < 1) {
         label.material.color = Color.Lerp(start, end, t);
         yield return null;
         t += Time.deltaTime * speed;
      }

      label.material.color = end;
   }

   /// <summary>
   /// The background panel is built once, with a BringInForward transition whose first animation is
   /// a sprite fade using backgroundFadeParams. The sprite is parented to it, and BGSpriteStarted
   /// hides the panel as soon as the sprite starts, so the image stays hidden until a FADE:IMAGE
   /// command.
   /// </summary>
   private void CreateBackgroundSprite() {
      if(backgroundPanel == null) {
         backgroundPanel = UIPanel.Create("Background", Vector3.zero);
         var bgTransition = backgroundPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
         bgTransition.Add();
         bgTransition.animParams[0] = backgroundFadeParams;
         bgTransition.animationTypes[0] = EZAnimation.ANIM_TYPE.FadeSprite;
      }

      backgroundSprite = SimpleSprite.Create("Background Sprite", new Vector3(0, 0, 300f));
      
      backgroundSprite.positionInScreenSpace = true;
      backgroundSprite.SetDrawLayer(LayerMask.NameToLayer("UILayer"));
      backgroundSprite.SetCamera(GUICamera);

      backgroundSprite.SetUVs(new Rect(0, 0, 1f, 1f));
      
      backgroundSprite.renderer.material.shader = Shader.Find("Transparent/Vertex Colored");
      backgroundSprite.renderer.material.color = Color.gray;

      backgroundPanel.AddChild(backgroundSprite.gameObject);

      backgroundSprite.transform.parent = backgroundPanel.transform;

      backgroundSprite.SetOffset(new Vector3(0, 0, 600));
      backgroundSprite.onStart = BGSpriteStarted;
   }

   /// <summary>
   /// Keeps the background panel inactive until FADE:IMAGE reactivates it and runs its transition.
   /// </summary>
   public void BGSpriteStarted(GameObject go)
   {
      backgroundPanel.gameObject.SetActiveRecursively(false);
   }

   /// <summary>
   /// Builds a transparent screen-space sprite from a rectangle of tex, ready to fade in. Arguments
   /// 0 and 1 give the screen position and 4 and 5 the size, in 1080-pixel-high units scaled by
   /// Screen.height/1080; arguments 2 and 3 give the rectangle's left and top in texture pixels.
   /// The top is flipped because UVs start at the bottom: a 512x256 rectangle at 0,0 of a 1024x1024
   /// texture gives the UV rect 0, 0.75, 0.5, 0.25, and the sprite is 256x128 on a 540-high screen.
   /// </summary>
   private SimpleSprite CreatePanelSprite(Texture tex, string[] arguments) {
      float scale = Screen.height / (float) 1080;
      SimpleSprite sprite = CreateSprite(UIParser.instance.GetPanel("Base").transform);

      sprite.renderer.material.mainTexture = tex;
      sprite.SetColor(Color.clear);
      sprite.positionInScreenSpace = true;
      // Each new sprite's z is the negative of the current panel count, so it goes one lower with
      // every panel added.
      sprite.screenPos = new Vector3(float.Parse(arguments[0]) * scale, float.Parse(arguments[1]) * scale, panels == null ? 0 : -panels.Count);


      int width = int.Parse(arguments[4]);
      int height = int.Parse(arguments[5]);
      
      float ratio_w = width / (float)tex.width;
      float ratio_h = height / (float)tex.height;

      float left = float.Parse(arguments[2]) / tex.width;
      float top = 1 - ratio_h - (float.Parse(arguments[3]) / tex.height);

      sprite.SetUVs(new Rect(left, top, ratio_w, ratio_h));
      sprite.UpdateUVs();
      sprite.SetSize(width * scale, height * scale);

      return sprite;
   }

   /// <summary>
   /// Runs one script line: it sets processingLine, parses the command, runs each matching branch,
   /// and then increments currentLine so Update starts the next line on a later frame. For example,
   /// "!FADE: TEXT, 2, IN" gives the command FADE and the arguments TEXT, 2 and IN. A command
   /// written without ':' has null arguments, so only commands that read no arguments can be
   /// written that way. Names match case-sensitively, and unknown ones such as SKIP just advance.
   /// </summary>
   IEnumerator ProcessLine(string line) {

      processingLine = currentLine;

      if(line.StartsWith("!")) {

         string command = line.Substring(1);

         string[] arguments = null;
         string parameters = string.Empty;

         if(command.IndexOf(":") != -1) {
            parameters = command.Substring(command.IndexOf(":") + 1);

            arguments = parameters.Split(',');

            for(int i = 0; i < arguments.Length; i++)
               arguments[i] = arguments[i].Trim();

            command = command.Substring(0, command.IndexOf(":"));
         }

         // BUTTON:type,title[,url] adds a 351x40 button centred horizontally, starting one sixth
         // of the screen height below centre and stacked 60 pixels apart. On a 1920x1080 screen,
         // the first button sits at 785,720 and the second at 785,780.
         if(command == "BUTTON") {
            SpriteCursor.instance.Show();

            Button button = new Button();

            int buttonIndex = 0;
            if(buttons == null)
               buttons = new ArrayList();
            else
               buttonIndex = buttons.Count;

            if(arguments[0] == "URL") {
               button.type = ButtonType.URLButton;
               button.parameter = arguments[2];
            }
            if(arguments[0] == "EXIT") {
               button.type = ButtonType.ExitButton;
            }
            button.title = arguments[1];
            button.rect = new Rect(Screen.width / 2 - 175, Screen.height / 2 + Screen.height / 6 + buttonIndex * 60, 351, 40);

            buttons.Add(button);
            buttonsVisible = true;
         }

         if(command == "VOICEOVER") {
            int index = int.Parse(arguments[0]);
            voiceOverSource.PlayOneShot(voiceOvers[index]);
         }

         if(command == "BGCOLOR") {
            float[] colors = new float[arguments.Length];

            for(int i = 0; i < colors.Length; i++)
               colors[i] = float.Parse(arguments[i]);

            Color color;

            // Three values give an opaque colour, a fourth sets alpha, and any further values are
            // ignored.
            if(colors.Length == 3)
               color = new Color(colors[0], colors[1], colors[2]);
            else
               color = new Color(colors[0], colors[1], colors[2], colors[3]);

            Camera.main.backgroundColor = color;
         }

         if(command == "PLAY") {
            // Plays this object's own AudioSource, whose clip can be set by a MUSIC line with a
            // track index.
            audio.Play();
         }

         if(command == "BGIMAGE") {
            int index = int.Parse(arguments[0]);
            bool noScale = false;

            if(arguments.Length > 1 && arguments[1] == "NOSCALE") {
               noScale = true;
            }

            Texture2D bgTexture = backgrounds[index];

            if(backgroundSprite == null)
               CreateBackgroundSprite();

            // The scaled mode fits the screen height and keeps the aspect ratio, so a 2048x1024
            // image on a 1080-high screen becomes 2160x1080. NOSCALE uses the texture's pixel
            // size.
            if(!noScale) {
               float ratio = bgTexture.width / (float) bgTexture.height;

               backgroundSprite.SetSize(Screen.height * ratio, Screen.height);
               backgroundSprite.renderer.material.mainTexture = bgTexture;
            }else {

               backgroundSprite.SetSize(bgTexture.width, bgTexture.height);
               backgroundSprite.renderer.material.mainTexture = bgTexture;
            }
         }

         // Loads from Resources/Cutscenes/<current scene>/<name>. The first load fills texture for
         // panels and the second fills texture2 for texts; a third logs an error. "clear", in any
         // letter case, empties both.
         if(command == "TEXTURE") {
            if(arguments[0].ToLower() == "clear") {
               texture = null;
               texture2 = null;
            } else if(texture == null) {
               texture = (Texture2D) Resources.Load("Cutscenes/" + Application.loadedLevelName + "/" + arguments[0]);
            } else if(texture2 == null) {
               texture2 = (Texture2D) Resources.Load("Cutscenes/" + Application.loadedLevelName + "/" + arguments[0]);
            } else {
               Debug.LogError("Out of texture slots on line: " + line);
            }
         }

         if(command == "CLEARCOMIC") {
            // Fades out each panel, the dimmed ones from half alpha and the latest from full, then
            // empties the list; panels exists only after a COMICPANEL line.
            foreach(SimpleSprite sprite in panels)
               if (sprite != previousPanel)
                  StartCoroutine(AnimatePanel(sprite, 0.5f, 0, 1));
               else
                  StartCoroutine(AnimatePanel(sprite, 1, 0, 1));
            previousPanel = null;
            panels.Clear();
         }

         if(command == "COMICTEXT") {
            if(paneltexts == null)
               paneltexts = new List<SimpleSprite>();

            SimpleSprite paneltext = CreatePanelSprite(texture2, arguments);
            paneltexts.Add(paneltext);
            previousText = paneltext;
            float time = 1f;

            // An optional seventh argument sets the fade-in time in seconds, which defaults to
            // one.
            if(arguments.Length > 6)
               time = float.Parse(arguments[6]);

            StartCoroutine(AnimatePanel(paneltext, 0, 1, time));
         }

         if(command == "REMOVETEXTS") {
            if(paneltexts != null) {
               foreach(SimpleSprite paneltext in paneltexts) {
                  StartCoroutine(AnimatePanel(paneltext, 1, 0, 1));
               }

               paneltexts.Clear();
            }
         }

         if(command == "COMICPANEL") {
            if(panels == null)
               panels = new List<SimpleSprite>();

            // The previous panel dims to half alpha while the new one fades in over one second.
            if(previousPanel != null)
               StartCoroutine(AnimatePanel(previousPanel, 1, 0.5f, 1));

            SimpleSprite panel = CreatePanelSprite(texture, arguments);
            previousPanel = panel;
            panels.Add(panel);
            StartCoroutine(AnimatePanel(panel, 0, 1, 1f));
         }

         if(command == "SCALETEXT") {
            // SCALETEXT and FADETEXT act on the most recent COMICTEXT sprite, taking from, to and
            // seconds arguments.
            StartCoroutine(ScalePanel(previousText, float.Parse(arguments[0]), float.Parse(arguments[1]), float.Parse(arguments[2])));
         }

         if(command == "FADETEXT") {
            StartCoroutine(AnimatePanel(previousText, float.Parse(arguments[0]), float.Parse(arguments[1]), float.Parse(arguments[2])));
         }

         if(command == "SCROLLBG") {
            scroll = int.Parse(arguments[0]);
         }

         if(command == "SCROLLTEXT") {
            scrollText = int.Parse(arguments[0]);
         }

         if(command == "ALIGN") {
            SpriteText mainText = UIParser.instance.GetText("MainText");

            if(arguments[0] == "TOP") {
               mainText.anchor = SpriteText.Anchor_Pos.Upper_Center;
            }

            if(arguments[0] == "MIDDLE") {
               mainText.anchor = SpriteText.Anchor_Pos.Middle_Center;
            }
         }

         if(command == "PANEL") {
            UIParser.instance.GetPanel(arguments[0]).StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
         }

         if(command == "FADE") {
            bool fadeIn = false;
            float speed = 1;

            // Speed is read only when there are exactly three arguments. The last argument sets
            // the direction: IN fades in and anything else fades out. For example, FADE:TEXT,2,IN
            // sets the fade durations to 2, and the wait below then lasts half a second.
            if(arguments.Length == 3)
               speed = float.Parse(arguments[1]);

            if(arguments[arguments.Length - 1] == "IN")
               fadeIn = true;

            if(arguments[0] == "TEXT") {
               EZTransition transition = UIParser.instance.GetPanel("Main").GetTransition(fadeIn ? UIPanelManager.SHOW_MODE.BringInBack : UIPanelManager.SHOW_MODE.DismissBack);
               
               if(!fadeIn)
                  UIParser.instance.GetPanel("Main").deactivateAllOnDismiss = false;
               
               for(int i = 0; i < transition.animationTypes.Length; i++) {
                  if(transition.animationTypes[i] == EZAnimation.ANIM_TYPE.FadeText || transition.animationTypes[i] == EZAnimation.ANIM_TYPE.FadeSprite) {
                     transition.animParams[i].duration = speed;
                  }
               }

               UIParser.instance.GetPanel("Main").StartTransition(fadeIn ? UIPanelManager.SHOW_MODE.BringInBack : UIPanelManager.SHOW_MODE.DismissBack);
            }

            if(arguments[0] == "IMAGE") {
               // Reactivates the background panel hidden by BGSpriteStarted; an earlier BGIMAGE
               // must have created it.
               backgroundPanel.gameObject.SetActiveRecursively(true);
               backgroundPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
            }

            // The line then blocks for 1/speed seconds, and taps do not shorten it.
            float time = 0;
            while(time < 1) {
               yield return null;
               time += Time.deltaTime * speed;
            }
         }

         if(command == "WAIT") {
            // WAIT:TAP clears any earlier tap first, so only a new key press continues.
            if(arguments[0] == "TAP") {
               waitForTap = true;
               tapped = false;
               while(!tapped)
                  yield return null;

               waitForTap = false;
               tapped = false;
            } else if(arguments[0] == "BUTTON") {
               while(buttonsVisible)
                  yield return null;
            } else {
               // A number waits that many seconds. A tap ends the wait early, and tapped is
               // cleared either way.
               float seconds = float.Parse(arguments[0]);
               
               float t = 0;
               while(t < seconds) {
                  yield return null;
                  if(tapped)
                     break;
                  t += Time.deltaTime;
               }
               tapped = false;
            }
         }

         if(command == "CHARACTER") {
            // The second argument is an index into characters; HIDE leaves currentCharacter as it
            // is.
            if(arguments[1] != "HIDE") {
               int index = int.Parse(arguments[1]);

               currentCharacter = characters[index];
            }
         }

         if(command == "SAY") {
            // Blocks until a tap, with dialogue set to true meanwhile. Because tapped is not
            // cleared beforehand, a tap already pending ends it at once.
            dialogue = true;
            while(!tapped)
               yield return null;

            dialogue = false;
            tapped = false;
         }

         if(command == "SUBTITLE") {
            UIPanel subtitlePanel = UIParser.instance.GetPanel("Subtitles");
            // Uses the whole text after ':' rather than the split arguments, so commas survive:
            // "!SUBTITLE: Hello, world" shows "Hello, world".
            UIParser.instance.GetText("Subtitle").Text = parameters.Trim();

            if(!subtitlePanel.gameObject.active)
               subtitlePanel.gameObject.SetActiveRecursively(true);
         }

         if(command == "CAPTION") {
            UIPanel subtitlePanel = UIParser.instance.GetPanel("Captions");
            UIParser.instance.GetText("Caption").Text = parameters.Trim();
            UIParser.instance.GetText("Caption").SetColor(Color.white);

            // The captions panel's transition runs only when the panel is being activated.
            if(!subtitlePanel.gameObject.active) {
               subtitlePanel.gameObject.SetActiveRecursively(true);
               subtitlePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
            }
         }

         if(command == "MUSIC") {
            // Acts on the object named Audio. IN restores the music volume when there is no save
            // game or sound is enabled, OUT fades to an optional end volume over 1/speed, and PLAY
            // restarts the track. A number instead puts that otherTracks clip on this object's own
            // source, for the PLAY command.
            AudioSource source = GameObject.Find("Audio").audio;
            if(arguments[0] == "IN") {
               if (!Meta.saveGame || Settings.sound)
                  source.volume = Settings.musicVolume;
            } else if(arguments[0] == "OUT") {
               float speed = 1;
               float end = 0;
               if(arguments.Length > 1)
                  speed = float.Parse(arguments[1]);
               if(arguments.Length > 2)
                  end = float.Parse(arguments[2]);

               AudioController.FadeOut(source, 1 / speed, end);

            } else if(arguments[0] == "PLAY") {
               source.Play();
            } else {
               audio.clip = otherTracks[int.Parse(arguments[0])];
            }
         }

         if(command == "VOLUME") {
            // Sets this object's own source volume from the raw parameter text.
            audio.volume = float.Parse(parameters);
         }
      } else if(line.Trim() != string.Empty && !line.StartsWith("//")) {
         UIParser.instance.GetText("MainText").Text = line;
      }

      // Advancing only here, after every wait above, is what lets Update start the next line.
      currentLine++;

      yield return 0;
   }
}
