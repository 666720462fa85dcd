using UnityEngine;
using System.Collections.Generic;

// Builds the EZ GUI panels and controls of a screen from its layout text (src/Resources/UI/*.txt), one line each:
//   "; comment"
//   "panel: Name"                           a new panel (a child of the screen's panelManager; hidden until brought in)
//   "kind: x, y, name, method[, receiver]"  an element of the current panel at (x, y)
// kinds: button, arrowleft, arrowright, itemslot (UIButton); checkbox (UIStateToggleBtn, states On/Off);
// slider (UISlider, reports to the screen's slideValueChanged); textfield (UITextField); sprite (SimpleSprite);
// scrolllist (UIScrollList); text (SpriteText; from the fourth argument on, the text itself).
// name is the GameObject's name, the key of GetElement and GetText and a control's label; "None" keys it "<panel>.<kind>".
// method is called by name on the screen, or on the alternate receiver named last; "None" or nothing calls nothing.
public class UIParser : MonoBehaviour
{
	public delegate void GUIReadyDelegate();
	public static UIParser instance;
	public TextAsset layout;
	public GUIReadyDelegate guiReady;
	public bool isReady;
	UIBase screen;
	Dictionary<string, UIPanel> panels = new Dictionary<string, UIPanel>();
	Dictionary<string, GameObject> elements = new Dictionary<string, GameObject>();

	void Awake()
	{
		instance = this;
	}
	public void Build(UIBase screen)
	{
		this.screen = screen;
		UIPanel panel = null;
		// panel stays null until the first panel line, so an element line before it throws.
		foreach(string line in layout.text.Split('\n'))
		{
			string cleanLine = line.Trim();
			if(cleanLine == string.Empty || cleanLine.StartsWith(";"))
			{
				continue;
			}
			string command;
			string[] arguments;
			ParseIntoCommand(cleanLine, out command, out arguments, true);
			if(command == "panel")
			{
				panel = UIPanel.Create(arguments[0], Vector3.zero);
				// A later panel with the same name replaces this entry, and only panels still
				// listed get hidden at the end.
				panels[panel.name] = panel;
				if(screen.panelManager != null)
				{
					panel.transform.parent = screen.panelManager.transform;
				}
			}
			else
			{
				// Text lines get no receiver, since everything from their fourth argument is text.
				GameObject element = CreateCustomElement(panel, 0, command, arguments, command != "text" && arguments.Length > 4 ? arguments[4] : null);
				// A repeated element name replaces the earlier entry for GetElement, but both
				// GameObjects remain.
				elements[element.name] = element;
			}
		}
		foreach(UIPanel p in panels.Values)
		{
			p.gameObject.SetActiveRecursively(false);
		}
	}
	public void Ready()
	{
		// Set before the callbacks, so they already see isReady as true.
		isReady = true;
		screen.GUIReady();
		if(guiReady != null)
		{
			guiReady();
		}
	}
	public GameObject CreateCustomElement(UIPanel panel, float z, string kind, string[] arguments, string receiver)
	{
		string elementName = arguments[2] != "None" ? arguments[2] : panel.name + "." + kind;
		GameObject go = new GameObject(elementName);
		go.transform.parent = panel.transform;
		go.transform.localPosition = new Vector3(float.Parse(arguments[0]), float.Parse(arguments[1]), z);
		// A scroll list returns before the camera and screen position are set.
		if(kind == "scrolllist")
		{
			go.AddComponent<UIScrollList>();
			return go;
		}
		if(kind == "text")
		{
			// Rejoins text that the comma split cut up. "text: 0, 0, Title, Hello, world" shows
			// "Hello, world", and spacing around each comma becomes a single space.
			go.AddComponent<SpriteText>().Text = string.Join(", ", arguments, 3, arguments.Length - 3);
		}
		else if(kind == "sprite")
		{
			go.AddComponent<SimpleSprite>();
		}
		else
		{
			AutoSpriteControlBase control;
			if(kind == "checkbox")
			{
				control = go.AddComponent<UIStateToggleBtn>();
			}
			else if(kind == "slider")
			{
				control = go.AddComponent<UISlider>();
				control.AddValueChangedDelegate(screen.slideValueChanged);
			}
			else if(kind == "textfield")
			{
				control = go.AddComponent<UITextField>();
			}
			else
			{
				control = go.AddComponent<UIButton>();
			}
			// A "None" name gets no label text.
			if(arguments[2] != "None")
			{
				control.Text = elementName;
			}
			control.AddInputDelegate(screen.InputDelegate);
			control.scriptWithMethodToInvoke = receiver == null ? screen : screen.GetAlternateReceiver(receiver);
			// The method name is empty when none is given.
			control.methodToInvoke = arguments.Length > 3 && arguments[3] != "None" ? arguments[3] : "";
		}
		SpriteRoot sprite = go.GetComponent<SpriteRoot>();
		sprite.SetCamera(screen.GUICamera);
		sprite.screenPos = go.transform.localPosition;
		return go;
	}
	// Takes the elements that a window made with CreateCustomElement off their panel again.
	public void RemoveElements(UIPanel panel, List<GameObject> made)
	{
		foreach(GameObject element in made)
		{
			panel.RemoveChild(element);
			Destroy(element);
		}
		// Cleared so the same list can collect the next window's elements.
		made.Clear();
	}
	public UIPanel GetPanel(string panelName)
	{
		UIPanel panel;
		panels.TryGetValue(panelName, out panel);
		return panel;
	}
	// A control, text or sprite by name; else the panel of that name.
	public GameObject GetElement(string elementName)
	{
		GameObject element;
		if(elements.TryGetValue(elementName, out element))
		{
			return element;
		}
		UIPanel panel = GetPanel(elementName);
		return panel == null ? null : panel.gameObject;
	}
	public SpriteText GetText(string textName)
	{
		GameObject element = GetElement(textName);
		return element == null ? null : element.GetComponent<SpriteText>();
	}
	// The world position under the GUI camera of a viewport point (x, y) at distance z.
	public static Vector3 GetScreenPosition(Vector3 viewportPoint)
	{
		Camera camera = instance.screen.GUICamera;
		// The ray starts on the near plane, so nearClipPlane is subtracted from z: z 10 with near
		// 0.3 gives 9.7 along the ray.
		return camera.ViewportPointToRay(viewportPoint).GetPoint(viewportPoint.z - camera.nearClipPlane);
	}
	// "Command: a, b" gives the command (lower-cased if asked) and the trimmed arguments.
	public static void ParseIntoCommand(string line, out string command, out string[] arguments, bool toLower)
	{
		// A line without a colon makes Substring throw, and a line ending in the colon gives one
		// empty argument.
		int colon = line.IndexOf(':');
		command = line.Substring(0, colon).Trim();
		if(toLower)
		{
			command = command.ToLower();
		}
		arguments = line.Substring(colon + 1).Split(',');
		for(int i = 0; i < arguments.Length; i++)
		{
			arguments[i] = arguments[i].Trim();
		}
	}
}
