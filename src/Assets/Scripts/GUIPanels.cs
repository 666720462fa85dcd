/*
 * Reads a line-based text layout and builds lookup tables of texture regions, sizes, colors, named
 * panels and named elements, then creates GUISprite objects from them and registers each with
 * GUISpriteUI. Parsing is a small state machine: the top-level commands "panel", "uv" and
 * "elements" switch the mode, "end" returns to the top level, and "#" lines define constants or
 * skip blocks. An element's screen position comes from its GUIPanel, using the panel's anchor
 * type, its margin and the static screen limits. Element offsets and sizes are scaled by multi,
 * which is 2 when Settings.DoubleSize is set. Reload reparses into fresh tables, and
 * RepositionSprite or RepositionAllSprites reapplies the layout to sprites that already exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GUIPanels
{
    /// <summary>
    /// Layout source text; ParseLayout reads it again on every Reload.
    /// </summary>
    TextAsset layout;
    /// <summary>
    /// Starts at the screen size and can only be lowered by a "limits" line. It is static so nested
    /// GUIPanel objects can read it. Reload does not reset it.
    /// </summary>
    static Rect guiExtends;
    /// <summary>
    /// Set by the constructor. GUIPanel reads sizes through it when the panel is flipped.
    /// </summary>
    static GUIPanels _instance;

    /// <summary>
    /// Element structs keyed by their lowercased uv name. Lookups in the Create and Get methods
    /// must use that lowercase form.
    /// </summary>
    Hashtable elements;
    Dictionary<string, UVRect> uvRects;
    Dictionary<string, GUIPanel> nameToPanel;
    Dictionary<string, Vector2> sizes;
    Dictionary<string, Color> elementColors;
    /// <summary>
    /// Texture size from the last "uv:" line; it normalizes every UVRect built from later UV
    /// entries.
    /// </summary>
    Vector2 textureSize;
    /// <summary>
    /// Filled by "#define" lines; "$name" arguments are replaced with these values.
    /// </summary>
    Dictionary<string, string> constants;
    List<GUITouchableSprite> buttons;

    /// <summary>
    /// Holds every sprite created, in creation order. GetSprite searches it and
    /// RepositionAllSprites walks it.
    /// </summary>
    ArrayList guiSprites;


    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    private enum PanelType
    {
        Absolute,
        Relative,
        Auto

    }

    private enum ParseMode
    {
        UV,
        Panel,
        Elements,
        None
    }

    /// <summary>
    /// guiExtends is reset before parsing so that "limits" compares against the current screen
    /// size.
    /// </summary>
    public GUIPanels(TextAsset layout)
    {
        this.layout = layout;
        _instance = this;
        guiSprites = new ArrayList();
        guiExtends = new Rect(0, 0, Screen.width, Screen.height);

        ParseLayout();
    }


    public static GUIPanels instance
    {
        get { return _instance; }
    }


    /// <summary>
    /// Builds a plain sprite straight from a UV entry. The size is unscaled and the sprite is never
    /// treated as a button. A name missing from sizes or uvRects throws KeyNotFoundException.
    /// </summary>
    public GUISprite CreateElement(string uvname, Vector2 pos, int depth)
    {
        GUISprite makeMe = null;
        Rect screenPosition = new Rect(pos.x, pos.y, sizes[uvname].x, sizes[uvname].y);
        makeMe = new GUISprite(uvname, screenPosition, depth, uvRects[uvname]);
        guiSprites.Add(makeMe);
        GUISpriteUI.instance.addSprite(makeMe);


        return makeMe;

    }
    /// <summary>
    /// The name is not lowercased here, so it must already match a parsed element key. Button
    /// elements are also added to the list that GetButtons returns.
    /// </summary>
    public GUISprite CreateElement(string name)
    {
        if (!elements.ContainsKey(name))
        {
            Debug.LogError("Element " + name + " not found!");
            return null;
        }

        Element element = (Element)elements[name];

        if (elements == null)
            return null;

        GUISprite makeMe = null;

        if (element.isButton)
        {
            makeMe = new GUISpriteButton(name, GetElementRect(element), element.depth, element.uv);
            buttons.Add((GUITouchableSprite)makeMe);
        }
        else
        {
            makeMe = new GUISprite(name, GetElementRect(element), element.depth, element.uv);
        }

        GUISpriteUI.instance.addSprite(makeMe);
        guiSprites.Add(makeMe);
        return makeMe;
    }


    /// <summary>
    /// Builds item pos of a list element. The list's itemSize steps along x when isVertical is true
    /// and along y otherwise. Example: itemSize 40, vertical, pos 2 gives an offset of (80, 0)
    /// times multi from the list origin.
    /// </summary>
    public GUISprite CreateListElement(string name, UVRect uvRect, int width, int height, int pos)
    {
        name = name.ToLower();
        if (elements == null)
            return null;

        Element element = (Element)elements[name];

        // Overwrites the stored size so a later RepositionSprite applies this width and height.
        sizes[name] = new Vector2(width, height);



        GUISprite makeMe = null;

        if (element.isButton)
        {
            makeMe = new GUISpriteButton(name, GetElementRect(element, width, height, pos), element.depth, uvRect);
            buttons.Add((GUITouchableSprite)makeMe);
        }
        else
        {
            makeMe = new GUISprite(name, GetElementRect(element, width, height, pos), element.depth, uvRect);
        }

        GUISpriteUI.instance.addSprite(makeMe);
        guiSprites.Add(makeMe);
        return makeMe;
    }
    /// <summary>
    /// Same as CreateListElement, but the sprite sits at the element's own position with no list
    /// offset.
    /// </summary>
    public GUISprite CreateElement(string name, UVRect uvRect, int width, int height)
    {
        name = name.ToLower();
        Element element = (Element)elements[name];
        if (elements == null)
            return null;

        sizes[name] = new Vector2(width, height);



        GUISprite makeMe = null;

        if (element.isButton)
        {
            makeMe = new GUISpriteButton(name, GetElementRect(element, width, height), element.depth, uvRect);
            buttons.Add((GUITouchableSprite)makeMe);
        }
        else
        {
            makeMe = new GUISprite(name, GetElementRect(element, width, height), element.depth, uvRect);
        }

        GUISpriteUI.instance.addSprite(makeMe);
        guiSprites.Add(makeMe);
        return makeMe;
    }

    /// <summary>
    /// Replaces every table, including the buttons list. Sprites created earlier keep their UVs and
    /// are no longer returned by GetButtons.
    /// </summary>
    public void Reload()
    {
        ParseLayout();
    }

    /// <summary>
    /// Sprites that have no parsed element of the same name are left unchanged.
    /// </summary>
    public void RepositionSprite(GUISprite sprite)
    {
        if (!elements.ContainsKey(sprite.name))
            return;
        Element el = (Element)elements[sprite.name];

        // List items and overlays are not moved, because their slot index is not stored in the
        // Element.
        if (!el.isList && el.overlayTarget == string.Empty)
            sprite.SetPosition(el.myPanel.GetElementPosition(el));

        if (sizes.ContainsKey(el.name))
        {
            Vector2 size = sizes[el.name] * multi;
            sprite.setSize(size.x, size.y);
        }
    }
    public void RepositionAllSprites()
    {
        foreach (GUISprite sprite in guiSprites)
            RepositionSprite(sprite);
    }

    /// <summary>
    /// Colors come only from "elements" blocks. A missing name logs an error and falls back to
    /// white.
    /// </summary>
    public Color GetColor(string name)
    {
        if (elementColors.ContainsKey(name))
            return elementColors[name];

        Debug.LogError("Color for element not found: " + name);
        return Color.white;
    }

    /// <summary>
    /// baseElement is set only for label elements; every other element returns an empty string.
    /// </summary>
    public string GetElementBase(string name)
    {
        if (elements.Contains(name))
            return ((Element)elements[name]).baseElement;

        Debug.LogError("Element not found: " + name);
        return string.Empty;
    }

    /// <summary>
    /// Linear search that returns the first sprite with that name.
    /// </summary>
    public GUISprite GetSprite(string name)
    {
        foreach (GUISprite sprite in guiSprites)
            if (sprite.name == name)
                return sprite;

        return null;
    }

    Rect GetElementRect(Element element)
    {
        Vector2 pos = element.myPanel.GetElementPosition(element);
        Vector2 size = sizes[element.name] * multi;
        return new Rect(pos.x, pos.y, size.x, size.y);
    }

    /// <summary>
    /// Does nothing if the sprite or the UV name is not found.
    /// </summary>
    public void SetUVs(string name, string uvs)
    {
        GUISprite sprite = GetSprite(name);
        if (sprite != null && uvRects.ContainsKey(uvs))
            sprite.uvFrame = uvRects[uvs];
    }
    public Vector2 GetElementPosition(string name)
    {
        Element element = (Element)elements[name];
        // The width and height of 0 only discard the size; the x and y of the rect are the
        // element's position.
        Rect rect = GetElementRect(element, 0, 0);
        return new Vector2(rect.x, rect.y);
    }

    /// <summary>
    /// Hashtable key order is unspecified, so the result order is too. Each key is logged as it is
    /// checked.
    /// </summary>
    public string[] GetAllElements(string startsWith)
    {
        List<string> lista = new List<string>();

        foreach (string element in elements.Keys)
        {
            Debug.Log(element);
            if (element.StartsWith(startsWith))
                lista.Add(element);
        }

        return lista.ToArray();
    }
    public Vector2[] GetAllElementPositions(string startsWith)
    {
        List<Vector2> lista = new List<Vector2>();
        foreach (string element in elements.Keys)
        {
            if (element.StartsWith(startsWith))
                lista.Add(GetElementPosition(element));
        }
        return lista.ToArray();
    }

    /// <summary>
    /// For overlays, the position is taken from the target list's slot and then offset by the
    /// overlay's own position. Slots above 4 move back by 3 into a second row offset by minus the
    /// target's itemSize. Example: target itemSize 50, vertical, ipos 6 gives ipos 3 and rowOffset
    /// -50, so the offset is (150, -50), times multi, plus the overlay position times multi.
    /// </summary>
    Rect GetElementRect(Element element, int width, int height, int ipos)
    {
        Vector2 pos;
        int rowOffset = 0;
        if (element.overlayTarget == string.Empty)
        {
            pos = element.myPanel.GetElementPosition(element);
            Vector2 xPos = element.isVertical ? new Vector2(element.itemSize * ipos, rowOffset) : new Vector2(rowOffset, element.itemSize * ipos);
            pos += (xPos * multi);
        }
        else
        {
            Element targetElement = (Element)elements[element.overlayTarget];
            if (ipos > 4)
            {
                ipos -= 3;
                rowOffset = -targetElement.itemSize;
            }
            // The overlay's own panel computes where the target sits.
            pos = element.myPanel.GetElementPosition(targetElement);
            Vector2 xPos = targetElement.isVertical ? new Vector2(targetElement.itemSize * ipos, rowOffset) : new Vector2(rowOffset, targetElement.itemSize * ipos);
            pos += (xPos * multi) + (element.position * multi);

        }
        return new Rect(pos.x, pos.y, width * multi, height * multi);
    }
    Rect GetElementRect(Element element, int width, int height)
    {
        Vector2 pos = element.myPanel.GetElementPosition(element);
        return new Rect(pos.x, pos.y, width * multi, height * multi);
    }

    /// <summary>
    /// Scale factor for layout units: 2 when Settings.DoubleSize is set, otherwise 1.
    /// </summary>
    static float multi
    {
        get
        {
            if (isDoubleSize)
                return 2;
            return 1;
        }
    }

    static bool isDoubleSize
    {
        get { return Settings.DoubleSize; }
    }

    /// <summary>
    /// Returns the live list, so callers see buttons created later, up to the next Reload.
    /// </summary>
    public List<GUITouchableSprite> GetButtons()
    {
        return buttons;
    }
    /// <summary>
    /// A missing id logs an error and returns a zero-sized UV.
    /// </summary>
    public UVRect GetUV(string id)
    {
        if (uvRects.ContainsKey(id))
            return uvRects[id];
        else
        {
            Debug.LogError("Missing uv: " + id);
            return new UVRect(0, 0, 0, 0, new Vector2(0, 0));
        }
    }

    /// <summary>
    /// Panel names are lowercased when they are parsed, so the lookup needs the lowercase form.
    /// </summary>
    public GUIPanel GetPanel(string name)
    {
        if (nameToPanel.ContainsKey(name))
            return nameToPanel[name];

        Debug.LogError("Panel not found: " + name);
        return null;
    }

    #region Parser
    void ParseLayout()
    {
        elements = new Hashtable();
        constants = new Dictionary<string, string>();
        uvRects = new Dictionary<string, UVRect>();
        sizes = new Dictionary<string, Vector2>();
        buttons = new List<GUITouchableSprite>();
        elementColors = new Dictionary<string, Color>();
        nameToPanel = new Dictionary<string, GUIPanel>();

        // Trim below also removes any trailing '\r' left by Windows line endings.
        string[] lines = layout.text.Split('\n');
        ParseMode mode = ParseMode.None;
        GUIPanel currentPanel = null;
        int depth = 0;
        bool ifNDef = false;

        foreach (string line in lines)
        {
            string cleanLine = line.Trim();

            if (cleanLine == string.Empty)
                continue;

            string[] arguments = null;
            string command = string.Empty;

            // Lines starting with ';' are comments.
            if (cleanLine.StartsWith(";"))
                continue;

            // "#if NAME" skips the following lines when NAME is not defined, "#else" inverts that
            // and "#endif" stops skipping. The flag is a single bool, so blocks do not nest.
            // "#define NAME VALUE" throws if NAME is already defined.
            if (cleanLine.StartsWith("#"))
            {
                string[] singleCommand = cleanLine.Substring(1).Split(' ');
                if (singleCommand[0] == "if")
                    ifNDef = !constants.ContainsKey(singleCommand[1]);
                if (singleCommand[0] == "endif")
                    ifNDef = false;
                if (singleCommand[0] == "else")
                    ifNDef = !ifNDef;
                if (singleCommand[0] == "define")
                    constants.Add(singleCommand[1], singleCommand[2]);
                continue;
            }

            if (ifNDef)
                continue;

            // "end" closes a UV, panel or elements block. Depth is reset so the next panel's
            // elements start again at 0.
            if (cleanLine.ToLower() == "end")
            {
                mode = ParseMode.None;
                depth = 0;
                continue;
            }

            // Every remaining line must contain ':'. The text before it, lowercased, is the
            // command and the text after it holds the comma-separated arguments.
            command = cleanLine.Substring(0, cleanLine.IndexOf(":")).ToLower();
            command = command.ToLower();
            string innerLine = cleanLine.Substring(cleanLine.IndexOf(":") + 1);



            arguments = innerLine.Split(',');

            for (int i = 0; i < arguments.Length; i++)
            {
                arguments[i] = arguments[i].Trim();

                // An unknown "$name" is left as it is, including the '$'.
                if (arguments[i].StartsWith("$"))
                {
                    string constant = arguments[i].Substring(1);
                    if (constants.ContainsKey(constant))
                        arguments[i] = constants[constant];
                }
            }

            // Mode, panel and depth are passed by ref because commands such as "panel" or "end"
            // change the state that later lines are parsed with.
            ParseLine(ref mode, ref currentPanel, ref depth, command, arguments);

        }

    }

    /// <summary>
    /// Position comes from the element itself, and the size comes from its baseElement, which only
    /// labels have.
    /// </summary>
    public Rect GetRect(string name)
    {
        Vector2 pos = GetElementPosition(name);
        Vector2 size = GetSize(((Element)elements[name]).baseElement);
        return new Rect(pos.x, pos.y, size.x, size.y);
    }

    public string GetText(string name)
    {
        return ((Element)elements[name]).text;
    }

    /// <summary>
    /// Returns the unscaled size; a missing name logs an error and returns zero.
    /// </summary>
    public Vector2 GetSize(string name)
    {
        if (sizes.ContainsKey(name))
            return sizes[name];
        Debug.LogError("Missing size for : " + name);
        return new Vector2(0, 0);
    }

    void ParseLine(ref ParseMode mode, ref GUIPanel panel, ref int depth, string command, string[] arguments)
    {
        switch (mode)
        {
            // UV line format is "name: x, y, w, h". The size is recorded as w by h in texture
            // pixels, and a later entry with the same name replaces an earlier one.
            case ParseMode.UV:
                int[] rects = new int[4];

                for (int i = 0; i < 4; i++)
                    rects[i] = int.Parse(arguments[i]);

                UVRect uv = new UVRect(rects[0], rects[1], rects[2], rects[3], textureSize);
                uvRects[command.Trim()] = uv;


                sizes[command.Trim()] = new Vector2(rects[2], rects[3]);
                break;
            case ParseMode.Panel:
                // Dictionary.Add throws if two panels share a name.
                if (command == "name")
                    nameToPanel.Add(arguments[0].ToLower(), panel);
                else
                if (command == "margin")
                    panel.margin = int.Parse(arguments[0]);
                else
                if (command == "resize")
                    sizes[arguments[0]] = new Vector2(float.Parse(arguments[1], CultureInfo.InvariantCulture), float.Parse(arguments[2], CultureInfo.InvariantCulture));
                else
                {
                    // Any other command is an element. depth is decremented after each one, so
                    // elements in a panel get depths 0, -1, -2 and so on in file order.
                    ParseElement(panel, depth, command, arguments);
                    depth--;
                }
                break;
            case ParseMode.Elements:
                // Color line format is "name: r;g;b[;a], w, h" with float components. Alpha
                // defaults to 1.
                string ogComponents = arguments[0];
                string[] components = ogComponents.Split(';');
                if (components.Length < 3 || components.Length > 4)
                {
                    Debug.LogError("Invalid number of components: " + command);
                    return;
                }

                float[] validComponents = new float[components.Length];
                for (int i = 0; i < components.Length; i++)
                    validComponents[i] = float.Parse(components[i].Trim(), CultureInfo.InvariantCulture);

                Color newColor = new Color(validComponents[0], validComponents[1], validComponents[2], validComponents.Length > 3 ? validComponents[3] : 1);


                // Both Adds throw on a duplicate name, and sizes.Add also throws if a UV entry
                // already used that name.
                elementColors.Add(command, newColor);
                sizes.Add(command, new Vector2(float.Parse(arguments[1], CultureInfo.InvariantCulture), float.Parse(arguments[2], CultureInfo.InvariantCulture)));
                break;
            case ParseMode.None:
                if (command == "limits")
                {
                    int x = int.Parse(arguments[0]);
                    int y = int.Parse(arguments[1]);

                    // Limits can only lower the extents. For example, "limits: 1024, 768" on a
                    // 1280x720 screen sets only the width to 1024.
                    if (x < guiExtends.width)
                        guiExtends.width = x;

                    if (y < guiExtends.height)
                        guiExtends.height = y;
                }
                if (command == "panel")
                {
                    // An absolute panel takes integer pixel coordinates. A relative panel takes
                    // fractions of guiExtends. An auto panel takes a vertical alignment, a
                    // horizontal alignment, a width and a height.
                    if (arguments[0] == "absolute")
                        panel = new GUIPanel(int.Parse(arguments[1]), int.Parse(arguments[2]));
                    if (arguments[0] == "relative")
                        panel = new GUIPanel(float.Parse(arguments[1], CultureInfo.InvariantCulture), float.Parse(arguments[2], CultureInfo.InvariantCulture));
                    if (arguments[0] == "auto")
                        panel = new GUIPanel(ParseVertical(arguments[1]), ParseHorizontal(arguments[2]), int.Parse(arguments[3]), int.Parse(arguments[4]));
                    mode = ParseMode.Panel;
                }

                if (command == "uv")
                {
                    // Must come before the UV entries it normalizes.
                    textureSize = new Vector2(int.Parse(arguments[0]), int.Parse(arguments[1]));
                    mode = ParseMode.UV;
                }

                if (command == "elements")
                {
                    mode = ParseMode.Elements;
                }
                break;
        }

    }

    /// <summary>
    /// Unrecognized text falls back to Top.
    /// </summary>
    VerticalAlignment ParseVertical(string argument)
    {
        VerticalAlignment vAlign = VerticalAlignment.Top;
        if (argument == "center")
            vAlign = VerticalAlignment.Center;
        if (argument == "top")
            vAlign = VerticalAlignment.Top;
        if (argument == "bottom")
            vAlign = VerticalAlignment.Bottom;

        return vAlign;
    }

    /// <summary>
    /// Unrecognized text, including "left", falls back to Left.
    /// </summary>
    HorizontalAlignment ParseHorizontal(string argument)
    {
        HorizontalAlignment align = HorizontalAlignment.Left;
        if (argument == "center")
            align = HorizontalAlignment.Center;
        if (argument == "right")
            align = HorizontalAlignment.Right;

        return align;
    }

    /// <summary>
    /// Plain element lines are "kind: uvname, x, y" with an optional itemSize and an isVertical
    /// value ("true" or "false"). Overlay and label lines add a target name, and labels also add
    /// text. The kinds "button" and "buttonlist" become buttons. An unknown uv name gets a 1x1 UV.
    /// </summary>
    Element ParseElement(GUIPanel panel, int depth, string command, string[] arguments)
    {
        string uvString = arguments[0].ToLower();
        Vector2 pos = new Vector2(float.Parse(arguments[1], CultureInfo.InvariantCulture), float.Parse(arguments[2], CultureInfo.InvariantCulture));

        bool isButton = false;
        if (command == "button" || command == "buttonlist")
            isButton = true;

        UVRect uv;

        if (uvRects.ContainsKey(uvString))
            uv = uvRects[uvString];
        else
            uv = new UVRect(0, 0, 1, 1, textureSize);

        Element el;

        if (command != "overlay" && command != "label")
        {
            if (arguments.Length == 3)
                el = new Element(uvString, panel, depth, uv, pos, isButton);
            else
                el = new Element(uvString, panel, depth, uv, pos, isButton, int.Parse(arguments[3]), bool.Parse(arguments[4]));
        }
        else
            el = new Element(uvString, panel, depth, uv, pos, arguments[3]);


        // For a label, arguments[3] is both the overlay target and the base element whose size
        // GetRect uses.
        if (command == "label")
        {
            el.baseElement = arguments[3];
            el.text = arguments[4];
        }
        // The key is the lowercased uv name, so two elements with the same uv name make
        // Hashtable.Add throw.
        elements.Add(uvString, el);
        return el;

    }
    #endregion
    /// <summary>
    /// Value type: the Hashtable holds boxed copies, while myPanel is a shared reference to the
    /// owning panel.
    /// </summary>
    public struct Element
    {
        public bool isButton;
        public Vector2 position;
        public UVRect uv;
        public GUIPanel myPanel;


        public string name;
        public int depth;

        public bool isList;
        public int itemSize;
        public bool isVertical;
        public string overlayTarget;
        public string baseElement;
        public string text;

        /// <summary>
        /// A list element: itemSize is the distance between slots, and isVertical selects the axis
        /// as described in GetElementRect.
        /// </summary>
        public Element(string name, GUIPanel panel, int depth, UVRect uv, Vector2 position, bool isButton, int itemSize, bool isVertical)
            : this(name, panel, depth, uv, position, isButton)
        {
            this.isList = true;
            this.itemSize = itemSize;
            this.isVertical = isVertical;
        }

        /// <summary>
        /// An overlay is never a button, and its position is relative to a slot of the target list.
        /// </summary>
        public Element(string name, GUIPanel panel, int depth, UVRect uv, Vector2 position, string overlayTarget)
            : this(name, panel, depth, uv, position, false)
        {

            this.overlayTarget = overlayTarget;
        }
        /// <summary>
        /// Assigns every field, as a struct constructor must, so list and overlay fields start off
        /// empty.
        /// </summary>
        public Element(string name, GUIPanel panel, int depth, UVRect uv, Vector2 position, bool isButton)
        {
            this.myPanel = panel;
            isList = false;
            this.overlayTarget = string.Empty;
            this.itemSize = 0;
            this.isVertical = false;
            this.baseElement = string.Empty;
            this.text = string.Empty;

            this.name = name;
            this.uv = uv;
            this.depth = depth;
            this.position = position;
            this.isButton = isButton;

        }
    }
    /// <summary>
    /// Anchor that turns an element's offset into a screen position. The anchor is a pixel point, a
    /// fraction of the screen, or an alignment to an edge or the center.
    /// </summary>
    public class GUIPanel
    {
        PanelType type;
        VerticalAlignment verticalAlignment;
        HorizontalAlignment horizontalAlignment;
        Vector2 position;
        Vector2 size;

        /// <summary>
        /// When set, element x offsets are mirrored across the panel width.
        /// </summary>
        public bool flipped;
        public int margin;
        public GUIPanel(int x, int y)
        {
            this.type = PanelType.Absolute;
            position = new Vector2(x, y);
        }
        public GUIPanel(float x, float y)
        {
            this.type = PanelType.Relative;
            position = new Vector2(x, y);
        }

        /// <summary>
        /// An auto panel has no stored position; it is placed from guiExtends, its alignment, its
        /// size and its margin.
        /// </summary>
        public GUIPanel(VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment, int width, int height)
        {
            this.type = PanelType.Auto;
            this.verticalAlignment = verticalAlignment;
            this.horizontalAlignment = horizontalAlignment;
            size = new Vector2(width, height);
        }

        public void SetAlignment(VerticalAlignment vAlign, HorizontalAlignment hAlign)
        {
            verticalAlignment = vAlign;
            horizontalAlignment = hAlign;
        }

        /// <summary>
        /// Example, auto panel, bottom and right, size (200,100), margin 10, extents 800x600, multi
        /// 1: y = 600 - 110 = 490 and x = 800 - 210 = 590. An element offset of (20,5) then gives
        /// (610,495). For a relative panel at (0.5,0.25) with margin 4, the base is (404,154);
        /// there the margin is not scaled.
        /// </summary>
        public Vector2 GetElementPosition(Element element)
        {



            Vector2 pos = Vector2.zero;
            switch (type)
            {
                case PanelType.Absolute:
                    pos = (position + new Vector2(margin, margin)) * multi;
                    break;
                case PanelType.Relative:
                    pos = new Vector2(guiExtends.width * position.x, guiExtends.height * position.y) +
                        new Vector2(margin, margin);
                    break;
                case PanelType.Auto:
                    float x;
                    float y;

                    if (verticalAlignment == VerticalAlignment.Top)
                        y = 0 + (margin * multi);
                    else
                    if (verticalAlignment == VerticalAlignment.Center)
                        y = (guiExtends.height / 2);
                    else
                        y = guiExtends.height - ((size.y + margin) * multi);

                    if (horizontalAlignment == HorizontalAlignment.Left)
                        x = 0 + (margin * multi);
                    else
                    if (horizontalAlignment == HorizontalAlignment.Center)
                        x = (guiExtends.width / 2);
                    else
                        x = guiExtends.width - ((size.x + margin ) * multi);

                    pos = new Vector2(x, y);
                    break;
            }

            Vector2 elementPosition = element.position;


            if (flipped)
            {
                float elementWidth = GUIPanels.instance.sizes[element.name].x;
                // Example: panel width 200, element x 20, element width 50 gives a mirrored x of
                // 130. The element must have an entry in sizes.
                elementPosition.x = size.x - element.position.x - elementWidth;
            }


            return pos + (elementPosition * multi);
        }

        /// <summary>
        /// Unscaled size; it stays zero for absolute and relative panels.
        /// </summary>
        public Vector2 GetSize()
        {
            return size;
        }
    }


}
