// The host's input script: one step a line (see README). It sets Unity's input frame by frame and prints what is shown.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// Drives the engine from script lines. Start must run first, since it sets the print callback and
/// loads the main menu that every later step acts on; Run and its helpers then advance Engine frame
/// by frame.
/// </summary>
public static class Host
{
	static Action<string> print;

	public static void Start(string persistentDataPath, Action<string> output)
	{
		// The invariant culture is set on this thread and as the default for new ones, so
		// float.Parse reads "0.5" in wait, click and slide steps, and printed numbers use a dot
		// whatever the machine's culture.
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		print = output;
		Engine.Reset(persistentDataPath);
		Engine.log = output;
		Scenes.Register();
		Engine.LoadScene("mainmenu");
		Engine.Frame();
	}

	public static void Frames(int n)
	{
		// Stops early once Engine.quit is set, so frames asked for after a quit step are skipped;
		// an n of zero or less runs none.
		for (int i = 0; i < n && !Engine.quit; i++)
			Engine.Frame();
	}

	public static void Run(string line)
	{
		line = line.Trim();
		if (line == "" || line.StartsWith("#"))
			return;
		print("> " + line);
		// The command is the first space-separated word and rest is everything after it, trimmed,
		// so names with spaces survive in rest; steps that take numbers read them from words
		// instead.
		string[] words = line.Split(' ');
		string cmd = words[0];
		string rest = line.Substring(cmd.Length).Trim();
		switch (cmd)
		{
		case "frames": Frames(int.Parse(rest)); break;
		// Seconds become whole frames, rounded up: 0.25 seconds at a frame time of 0.1 gives
		// ceil(2.5) = 3 frames.
		case "wait": Frames(Mathf.CeilToInt(float.Parse(rest) / Engine.frameTime)); break;
		case "press": Input.SetButton(rest, true); Frames(1); Input.SetButton(rest, false); Frames(1); break;
		case "key":
			// Key names match KeyCode members ignoring case, so "escape" finds Escape; an unknown
			// name throws.
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
			Input.SetKey(key, true); Frames(1); Input.SetKey(key, false); Frames(1);
			break;
		case "click": Click(0, float.Parse(words[1]), float.Parse(words[2])); break;
		case "rclick": Click(1, float.Parse(words[1]), float.Parse(words[2])); break;
		case "tap": Tap(rest); break;
		case "type":
			// A named EZ GUI text field is typed into first, else the GUI's own text entry. The
			// text is the remaining words joined with single spaces, and a frame runs either way.
			if (Control(words[1]) != null)
				Control(words[1]).GetComponent<UITextField>().Type(string.Join(" ", words.Skip(2)));
			else if (!GUI.Type(words[1], string.Join(" ", words.Skip(2))))
				print("Nothing to type into: " + words[1]);
			Frames(1);
			break;
		case "slide":
			if (Control(words[1]) != null)
				Control(words[1]).GetComponent<UISlider>().Slide(float.Parse(words[2]));
			else
				print("Nothing to slide: " + words[1]);
			Frames(1);
			break;
		case "screen": Screen(); break;
		case "map": Map(); break;
		case "level": Meta.LoadLevel(rest); Frames(1); break;
		case "seed": UnityEngine.Random.seed = int.Parse(rest); break;
		case "xp": PlayerLogic.Instance.AwardXP(int.Parse(rest)); break;
		// The name is every word between the command and the last two, which are x and y: "drag
		// Slot Icon 120 300" gives the name "Slot Icon", x 120 and y 300.
		case "drag": Drag(string.Join(" ", words.Skip(1).Take(words.Length - 3)), float.Parse(words[words.Length - 2]), float.Parse(words[words.Length - 1])); break;
		case "quit": Engine.Quit(); break;
		default: print("Unknown step: " + line); break;
		}
	}

	/// <summary>
	/// The pointer moves a frame before the button goes down and is let go a frame later, three
	/// frames in all, so the position is in place when the press is read.
	/// </summary>
	static void Click(int button, float x, float y)
	{
		Input.SetMousePosition(new Vector3(x, y, 0));
		Frames(1);
		Input.SetMouseButton(button, true);
		Frames(1);
		Input.SetMouseButton(button, false);
		Frames(1);
	}

	// An EZ GUI control by its name among the visible ones, else the visible control under a sprite of that name (a talent's
	// icon on its slot), else one hidden.
	static GameObject Control(string name)
	{
		SimpleSprite icon = Engine.AllObjects().Where(o => o.name == name).Select(o => o.GetComponent<SimpleSprite>()).FirstOrDefault(s => s != null && s.IsVisible());
		// Returns null when none of the three lookups finds a control. The Vector2 casts compare
		// only screen x and y. The last lookup ignores visibility, so a caller that needs a
		// visible control checks again, as Tap does.
		return Engine.AllObjects().FirstOrDefault(o => o.name == name && o.GetComponent<AutoSpriteControlBase>() != null && o.GetComponent<AutoSpriteControlBase>().IsVisible())
			?? (icon == null ? null : Engine.AllObjects().FirstOrDefault(o => o.GetComponent<AutoSpriteControlBase>() != null && o.GetComponent<AutoSpriteControlBase>().IsVisible()
				&& (Vector2)o.GetComponent<AutoSpriteControlBase>().screenPos == (Vector2)icon.screenPos))
			?? Engine.AllObjects().FirstOrDefault(o => o.name == name && o.GetComponent<AutoSpriteControlBase>() != null);
	}

	// A control dragged with the mouse button held and let go at a screen point.
	static void Drag(string name, float x, float y)
	{
		GameObject dragged = Control(name);
		if (dragged == null)
		{
			print("Nothing to drag: " + name);
			return;
		}
		AutoSpriteControlBase control = dragged.GetComponent<AutoSpriteControlBase>();
		// The mouse state is set and the control is also sent the matching pointer event directly:
		// at the start point, at the drop point and on release, with a frame after each.
		Input.SetMouseButton(0, true);
		control.Pointer(POINTER_INFO.INPUT_EVENT.DRAG);
		Frames(1);
		Input.SetMousePosition(new Vector3(x, y, 0));
		control.Pointer(POINTER_INFO.INPUT_EVENT.DRAG);
		Frames(1);
		Input.SetMouseButton(0, false);
		control.Pointer(POINTER_INFO.INPUT_EVENT.RELEASE);
		Frames(1);
	}

	static void Tap(string name)
	{
		GameObject control = Control(name);
		// A control that Control found only hidden is not tapped; the step then falls back to the
		// IMGUI buttons recorded in GUI.buttons, matched by label.
		if (control != null && control.GetComponent<AutoSpriteControlBase>().IsVisible())
		{
			control.GetComponent<AutoSpriteControlBase>().Tap();
			Frames(1);
			return;
		}
		foreach (var button in GUI.buttons)
		{
			if (button.Value == name)
			{
				Rect r = button.Key;
				// The rect's centre is clicked with y flipped from top-down rect coordinates to
				// bottom-up mouse coordinates: y 100 and height 40 on a 600-pixel screen give 600
				// - 120 = 480.
				Click(0, r.x + r.width / 2, UnityEngine.Screen.height - (r.y + r.height / 2));
				return;
			}
		}
		print("Nothing to tap: " + name);
	}

	static void Screen()
	{
		foreach (GameObject o in Engine.AllObjects().Where(o => o.GetComponent<UIPanelBase>() != null && o.GetComponent<UIPanelBase>().IsShown))
			print("panel " + o.name);
		foreach (GameObject o in Engine.AllObjects())
		{
			SpriteText text = o.GetComponent<SpriteText>();
			AutoSpriteControlBase control = o.GetComponent<AutoSpriteControlBase>();
			if (control != null && control.IsVisible())
			{
				string state = control is UIStateToggleBtn ? " [" + ((UIStateToggleBtn)control).StateName + "]"
					: control is UISlider ? " [" + ((UISlider)control).Value + "]" : "";
				string disabled = control.controlState == AutoSpriteControlBase.CONTROL_STATE.DISABLED ? " (disabled)" : "";
				print("  " + control.GetType().Name + " " + o.name + ": " + control.Text + state + disabled);
			}
			else if (control == null && text != null && text.IsVisible() && text.Text != "")
				print("  text " + o.name + ": " + text.Text + " (y " + text.screenPos.y + ")");
			SimpleSprite sprite = o.GetComponent<SimpleSprite>();
			if (sprite != null && sprite.IsVisible() && sprite.renderer.material.mainTexture != null)
				print("  sprite " + o.name + ": " + sprite.renderer.material.mainTexture.name);
		}
		if (GUISpriteUI.instance != null)
		{
			string hud = string.Join(", ", GUISpriteUI.instance.sprites.Where(s => !s.hidden && s.name != "").Select(s => s.name).Distinct());
			if (hud != "")
				print("  hud " + hud);
		}
		Levels.CombatScreen(print);
		Levels.TalentsScreen(print);
		foreach (string drawn in GUI.drawn)
			print("  gui " + drawn);
	}

	// The level grid as the camera sees it (the Up key goes up a row, Left a column left): # wall, . floor, D closed door, / open door, C chest, E exit, ^ trap, B bookstand,
	// T trigger, V valve, P prop, @ the player, M a hostile, N another entity, * a storm, ! lightning; ? a tile not unveiled yet.
	static void Map()
	{
		TilemapLogic map = TilemapLogic.Instance;
		if (map == null)
		{
			print("(no map in this scene)");
			return;
		}
		// x runs from Width - 1 down and y from Height - 1 down, each y placed at index Height - 1
		// - y. With Width 7 and Height 14, the first line is x 6 and its first character is y 13.
		for (int x = map.Width - 1; x >= 0; x--)
		{
			char[] row = new char[map.Height];
			for (int y = map.Height - 1; y >= 0; y--)
				row[map.Height - 1 - y] = Glyph(map, new Vector2(x, y));
			print(new string(row));
		}
	}

	static char Glyph(TilemapLogic map, Vector2 pos)
	{
		// Precedence: no tile prints a blank; then come the player, an active entity, a storm
		// mark, an unveiled tile, a door or other active thing, an exit and a trap, and last floor
		// or wall. So an entity shows even on a tile not yet unveiled.
		Tile tile = map.GetTileAt(pos);
		if (tile == null)
			return ' ';
		MapEntity entity = EntitiesLogic.Instance == null ? null : EntitiesLogic.Instance.EntityAt(pos);
		if (PlayerLogic.Instance != null && PlayerLogic.Instance.entity.Position == pos)
			return '@';
		if (entity != null && entity.gameObject.active)
			return entity.type == EntityType.Hostile ? 'M' : 'N';
		char storm = Levels.Storm(pos);
		if (storm != ' ')
			return storm;
		if (!tile.gameObject.active)
			return '?';
		InteractiveEntity thing = map.EntityAt(pos);
		if (thing is Door)
			return thing.isActive ? 'D' : '/';
		if (thing != null && thing.isActive)
			return thing is Treasure ? 'C' : char.ToUpper(thing.type[0]);
		if (tile.hasExit || (tile.mapEvent != null && tile.mapEvent.actions.Any(a => a is ExitLevel)))
			return 'E';
		if (tile.HasTrap())
			return '^';
		return tile.walkable ? '.' : '#';
	}
}
