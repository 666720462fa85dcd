/*
 * Drives the talent-tree window. The text asset is parsed once into one 5-by-3 grid of talent
 * nodes per path. For the selected path, the window rebuilds node states and the icon and button
 * objects, and lets the player pick, acquire and slot talents. OnOpen places the panel, reads the
 * player's talent points, builds the skill bar and selector, then calls OpenPath. OpenPath resets
 * nodes to Locked, unlocks the path's first talent, and marks each talent held by TalentLogic as
 * Acquired with its linked neighbours unlocked, all before icons are made. Taps select or acquire
 * nodes; outside level-up mode, drags put acquired active talents onto skill-bar slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TalentsUI : WindowBaseUI {
	
	TalentLogic talentLogic;
	/// <summary>
	/// Same array object as PlayerLogic.Instance.talentPoints, taken in OnOpen and indexed by path,
	/// so decrements made through PlayerLogic in Acquire are read here by UpdateTalentPoints.
	/// </summary>
	int[] points;		// Player talent points
	/// <summary>
	/// Index into pathNames, firstTalents, treeBackgrounds and talentNodes, from 0 to 2.
	/// </summary>
	int currentTree;	// Current SELECTED tree
	
	public TextAsset talentTrees;
	public Texture2D emptyIcon;
	public Texture2D lockedIcon;
	public Texture2D lockedBuffIcon;
	public Texture2D[] treeBackgrounds;
	public Texture2D selectorTexture;
	
	/// <summary>
	/// The order fixes path indices: the Barbarian, Assassin and Shaman handlers open 0, 1 and 2,
	/// and firstTalents, treeBackgrounds and the '!End' blocks in the asset follow the same order.
	/// </summary>
	string [] pathNames = new string [] {"Barbarian", "Assassin", "Shaman"};
	
	enum TalentState {
		Locked,
		Unlocked,
		Acquired
	};
	
	/// <summary>
	/// One cell of a path grid: the four flags tell whether a '*' in the diagram links it to the
	/// neighbouring cell, x and y are its column and row, and button is the click area
	/// GenerateIcons made for it.
	/// </summary>
	class TalentNode {
		public Talent talent;
		public bool up, down, left, right;
		public TalentState state;
		public int x,y;
		public UIButton button;
		
		public TalentNode (Talent talent) {
			this.talent = talent;
		}
	}
	
	/// <summary>
	/// Setting only stores the index; nothing is redrawn until the next OnOpen or OpenPath.
	/// </summary>
	public int talentTree {
		get { return currentTree; }
		set { currentTree = value; }
	}
	
	/// <summary>
	/// Parsing runs at most once per component: talentNodes stays set after the first
	/// LoadTalentTree, so later opens reuse the grids and only reset their states.
	/// </summary>
	void ParseTalentTrees() {
		
		// Already parsed
		if ( talentNodes != null ) {
			return;
		}
		
		LoadTalentTree();
	}
	
	/// <summary>
	/// Like the talentTree setter, this only takes effect on the next OnOpen.
	/// </summary>
	public void SetPath(int path) {
		currentTree = path;
	}
	
	/// <summary>
	/// When true the window opens in spending mode: the panel shifts by levelUpMenuX, the points
	/// text, Acquire and Done show, the skill bar hides, and other paths are dimmed with their
	/// buttons deactivated.
	/// </summary>
	[System.NonSerialized]
	public bool levelUp;
	public float levelUpMenuX = 0.5f;
	/// <summary>
	/// Pixel step between grid cells; with (60,60) the node at column 2, row 1 sits +120 in x and
	/// +60 in y from the start point computed in GenerateIcons.
	/// </summary>
	public Vector2 talentSpacing = new Vector2 (60,60);
	public Vector3 talentOffset = new Vector3 (25,25,0);
	
	SimpleSprite selector;
	[System.NonSerialized]
	Dictionary<string, SimpleSprite> currentIcons;
	/// <summary>
	/// First talent of each path, in pathNames order; it is set Unlocked on every open and receives
	/// the selector, so each name must exist in its own tree.
	/// </summary>
	string [] firstTalents = new string [] {"Battle Charge", "Aim", "Wind Strike"};
	Transform[] firstTalentTransforms;
	
	[System.NonSerialized]
	Dictionary<string, Talent> talentDictionary;
	[System.NonSerialized]
	Dictionary<GameObject, TalentNode> goToNode;
	
	public override void OnOpen () {
		
		if (levelUp) {
			// Level-up mode moves the panel sideways by levelUpMenuX from the screen-centre
			// position.
			UIParser.instance.GetPanel("Talents").transform.position = UIParser.GetScreenPosition(new Vector3(0.5f, 0.5f, 400)) + new Vector3(levelUpMenuX,0,0);
		} else {
			UIParser.instance.GetPanel("Talents").transform.position = UIParser.GetScreenPosition(new Vector3(0.5f, 0.5f, 400));
		}
		
		talentLogic = PlayerLogic.Instance.GetComponent<TalentLogic>();
		points = PlayerLogic.Instance.talentPoints;
		
		// Order matters: the skill bar and selector must exist before OpenPath schedules the
		// selector move, and UpdateSkillBar reads the slots CreateSkillBar filled.
		ParseTalentTrees();
		
		CreateSkillBar();
		CreateSelector();
		OpenPath(currentTree);
		UpdateSkillBar();
		
		// The drag sprite is made once and reused across opens, staying hidden until a drag
		// starts.
		if ( draggedIcon == null ) {
			draggedIcon = IngameUI.instance.CreateSprite(null);
		}
		draggedIcon.Hide(true);
		
		if ( levelUp ) {
			UIParser.instance.GetElement("Skill Bar Text").SetActiveRecursively(false);
			UIParser.instance.GetElement("Talent Points BG").SetActiveRecursively(true);
			UIParser.instance.GetElement("Talent Points Text").SetActiveRecursively(true);
			UIParser.instance.GetElement("Acquire").SetActiveRecursively(true);
			GameObject go = UIParser.instance.GetElement("Done");
			go.SetActiveRecursively(true);
			go.GetComponent<UIButton>().Text = "Back";
		} else {
			UIParser.instance.GetText("Skill Bar Text").gameObject.SetActiveRecursively(true);
			UIParser.instance.GetElement("Talent Points BG").SetActiveRecursively(false);
			UIParser.instance.GetElement("Talent Points Text").SetActiveRecursively(false);
			UIParser.instance.GetElement("Acquire").SetActiveRecursively(false);
			UIParser.instance.GetElement("Done").SetActiveRecursively(false);
		}
		
	}
	
	/// <summary>
	/// Created once and kept across opens; its texture is applied through the onStart callback.
	/// </summary>
	void CreateSelector () {
		if ( selector == null ) {
			selector = IngameUI.instance.CreateSprite(UIParser.instance.GetPanel("Talents").transform);
			selector.onStart = SelectorStarted;
		}
	}
	
	public void SelectorStarted (GameObject go) {
		UIBase.SetSpriteTexture(selector, selectorTexture);
	}
	
	void UpdateTalentPoints () {
		// For example, "Assassin points: 2" when the current tree is 1 and points[1] is 2.
		UIParser.instance.GetText("Talent Points Text").Text = pathNames[currentTree] + " points: " + points[currentTree];
	}
	
	/// <summary>
	/// Indexed [path][column, row]; each grid is 5 by 3 and cells without a 't' in the diagram stay
	/// null.
	/// </summary>
	TalentNode [][,] talentNodes;
	
	/// <summary>
	/// Blank lines are skipped. A line of '!Talents' starts comma-separated rows of talent names,
	/// where '-' leaves a cell empty, and '!Diagram' starts character rows. A line of '!End' turns
	/// the gathered list and diagram into the next path's grid, so blocks must come in pathNames
	/// order.
	/// </summary>
	void LoadTalentTree () {
		
		string text = talentTrees.text;
		string [] lines = text.Split('\n');
		int state = 0;
		int lineCount = 0;
		
		// The diagram is 9 by 5 characters: talents sit on even columns and rows and the odd cells
		// between them hold '*' links, giving the 5-by-3 talent grid.
		int diagW = 9;
		int diagH = 5;
		string [,] diagram = new string [diagW, diagH];
		Talent [,] talentList = new Talent [5,3];
		talentNodes = new TalentNode[pathNames.Length][,];
		
		int talentLine = 0;
		int currentTalent = 0;
		
		talentDictionary = new Dictionary<string, Talent>();

		foreach (string line in lines) {
			
			// Because blank lines are dropped before talentLine advances, each diagram row needs a
			// non-space character or the rows after it move up.
			if (line.Trim() == string.Empty) {
				continue;
			}
			
			if (line.StartsWith("!")) {
				if ( (line.Trim()) == "!Talents" ) {
					talentLine = 0;
					state = 1;
				}
				if ( (line.Trim()) == "!Diagram" ) {
					talentLine = 0;
					state = 2;
				}
				if ( (line.Trim()) == "!End") {
					talentNodes[currentTalent] = ParseTalents(talentList, diagram);
					talentList = new Talent [5,3];
					diagram = new string [diagW, diagH];
					currentTalent++;
					
					state = 0;
				}
				continue;
			}
			
			if ( state == 1 ) {
				// Parsing talentas
				string [] talents = line.Split(',');
				for (int i = 0; i < talents.Length; i++) {
					if ( talents[i].Trim() != "-" ) {
						// A name with no asset under Resources/Talents is logged and still stored
						// as null, leaving that cell without a talent.
						Talent t = (Talent)Resources.Load("Talents/" + talents[i].Trim(), typeof(Talent));
						if ( t == null ) {
							Debug.LogError("Talent " + talents[i].Trim() + " not found!");
						}
						// Column i of row talentLine, so the third name on the second row lands in
						// talentList[2,1].
						talentList[i, talentLine] = t;
						talentDictionary.Add(talents[i].Trim(), talentList[i,talentLine]);
					}
					
				}
				talentLine++;
			}
			
			if ( state == 2 ) {
				// Parsing diagram
				
				for (int i = 0; i < diagW; i++) {
					// Rows shorter than nine characters are padded with spaces, and characters
					// past the ninth are ignored.
					diagram[i, talentLine] = i < line.Length ? line[i].ToString() : " ";
				}
				talentLine++;
			}
			
		}
	}
	
	/// <summary>
	/// Each 't' at diagram cell (x, y) becomes the node at (x/2, y/2). For example, a 't' at column
	/// 4, row 2 is talent (2,1), and a '*' at column 5, row 2 sets its right flag. Nodes start
	/// Locked, and a 't' whose list cell was '-' yields a node with a null talent.
	/// </summary>
	TalentNode [,] ParseTalents (Talent [,] talentList, string [,] diagram) {
		TalentNode [,] nodes = new TalentNode[5,3];
		
		for (int x = 0; x < diagram.GetLength(0); x++) {
			for (int y = 0; y < diagram.GetLength(1); y++) {
				
				if ( diagram[x, y] == "t" ) {
					
					int talentX = x/2;
					int talentY = y/2;
					
					TalentNode node = new TalentNode(talentList[talentX, talentY]);
					node.left = IsConnection(diagram, x-1, y);
					node.right = IsConnection(diagram, x+1, y);
					node.up = IsConnection(diagram, x, y-1);
					node.down = IsConnection(diagram, x, y+1);
					node.x = talentX;
					node.y = talentY;
					node.state = TalentState.Locked;
					
					nodes[x/2, y/2] = node;
				}
				
			}
		}
		
		return nodes;
	}
	
	/// <summary>
	/// Cells outside the diagram count as unlinked, so edge nodes can test one cell past the border
	/// without an index error.
	/// </summary>
	bool IsConnection (string [,] diagram, int x, int y) {
		if (x < 0 || y < 0 || x >= diagram.GetLength(0) || y >= diagram.GetLength(1)) {
			return false;
		}
		if (diagram[x, y] == "*") {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same 5-by-3 limits as the node grids; UnveilTalent checks it before indexing.
	/// </summary>
	bool CheckBounds (int x, int y) {
		if ( x < 0 || y < 0 || x >= 5 || y >= 3 ) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Only the current path's background is shown. In level-up mode the other paths' icons drop to
	/// half alpha and all path buttons are deactivated; otherwise every icon is drawn at full
	/// white.
	/// </summary>
	void UpdatePathIcons () {
		for (int i = 0; i < pathNames.Length; i++) {
			
			bool isActive = false;
			if ( i == currentTree ) {
				isActive = true;
			} 
			
			UIParser.instance.GetElement(pathNames[i] + " BG").active = isActive;
			
			// Dim opposite icons
			if ( levelUp ) {
				SimpleSprite icon = UIParser.instance.GetElement(pathNames[i] + " Talents Icon").GetComponent<SimpleSprite>();
				if ( i != currentTree ) {
					icon.SetColor(new Color(1, 1, 1, 0.5f));
					icon.maxAlpha = 0.5f;
				} else {
					icon.SetColor(new Color(1, 1, 1, 1.5f));
					icon.maxAlpha = 1.0f;
				}
				UIParser.instance.GetElement("#" + pathNames[i] + " Button").SetActiveRecursively(false);
			} else {
				SimpleSprite icon = UIParser.instance.GetElement(pathNames[i] + " Talents Icon").GetComponent<SimpleSprite>();
				icon.SetColor(Color.white);
				icon.maxAlpha = 1.0f;
			}
			
		}
	}
	
	/// <summary>
	/// States are reset and re-derived before GenerateIcons, since new icons read node state when
	/// they start. The first talent is then selected, and Acquire shows only if that talent is
	/// still Unlocked and the path has points.
	/// </summary>
	void OpenPath (int path) {
		
		currentTree = path;
		
		SimpleSprite sprite = UIParser.instance.GetElement("Talent Path BG").GetComponent<SimpleSprite>();
		UIBase.SetSpriteTexture(sprite, treeBackgrounds[path]);
		
		UIParser.instance.GetText("Path Title").Text = "Path of the " + pathNames[currentTree];
		
		ResetNodes();
		UnveilTalents();
		GenerateIcons();
		
		
		if ( levelUp ) {
			UpdateTalentPoints();
		}

		UpdatePathIcons();
		
		selectedNode = FindNode(firstTalents[currentTree]);
		
		if ( levelUp ) {
			if ( selectedNode.state == TalentState.Unlocked && PlayerLogic.Instance.talentPoints[currentTree] > 0 ) {
				UIParser.instance.GetElement("Acquire").SetActiveRecursively(true);
			} else {
				UIParser.instance.GetElement("Acquire").SetActiveRecursively(false);
			}
		}
		SelectTalent(selectedNode.talent);
		
		
		// Runs on IngameUI's coroutine runner so the selector moves a frame later, after the new
		// buttons exist.
		IngameUI.instance.StartCoroutine(SetSelector());
	}
	
	/// <summary>
	/// Waits one frame, then snaps the selector onto the first talent's button created by
	/// GenerateIcons.
	/// </summary>
	IEnumerator SetSelector() {
		yield return null;
		Transform button = FindNode(firstTalents[currentTree]).button.transform;
		selector.transform.position = button.position;
	}
	
	/// <summary>
	/// Repaints existing icons from node state without recreating them: Locked uses lockedBuffIcon
	/// for boost talents and lockedIcon otherwise, while Unlocked and Acquired use the talent's own
	/// textures.
	/// </summary>
	void UpdateIcons () {
		TalentNode [,] nodes = talentNodes[currentTree];
		// Update states
		for (int x = 0; x < nodes.GetLength(0); x++) {
			for (int y = 0; y < nodes.GetLength(1); y++) {
				
				if ( nodes[x,y] != null && nodes[x,y].talent != null ) {
					
					TalentNode node = nodes[x,y];
					SimpleSprite icon = currentIcons[node.talent.name];
					
					if ( node.state == TalentState.Locked ) {
						UIBase.SetSpriteTexture(icon, node.talent.isBoost ? lockedBuffIcon : lockedIcon);
					} 
					else if ( node.state == TalentState.Unlocked ) {
						UIBase.SetSpriteTexture(icon, node.talent.unlockedIcon);
					} else {
						UIBase.SetSpriteTexture(icon, node.talent.acquiredIcon);
					}
				}
				
			}
		}
	}
	
	void GenerateIcons () {
		goToNode = new Dictionary<GameObject, TalentNode>();
		SimpleSprite sprite = UIParser.instance.GetElement("Talent Path BG").GetComponent<SimpleSprite>();
		// The start point is half a background width left of and a full background height away
		// from its centre, plus talentOffset; node offsets are added to it.
		Vector3 startPos = sprite.GetCenterPoint() - new Vector3 (sprite.width/2, sprite.height, 0) + talentOffset;
		
		
		// Icons and buttons from the previously opened path are removed from the panel and
		// destroyed first, so switching paths does not stack them.
		if ( currentIcons != null ) {
			// Remove those casted icons
			foreach (SimpleSprite s in currentIcons.Values) {
				if ( s != null ) {
					UIParser.instance.GetPanel("Talents").RemoveChild(s.gameObject);
					Destroy(s.gameObject);
				}
				
			}
			currentIcons.Clear();
		} else {
			currentIcons = new Dictionary<string, SimpleSprite>();
		}
		
		if ( allButtons != null ) {
			foreach (GameObject go in allButtons) {
				if ( go != null ) {
					UIParser.instance.GetPanel("Talents").RemoveChild(go);
					Destroy(go);
				}
			}
			allButtons.Clear();
		} else {
			allButtons = new List<GameObject>();
		}
		
		
		TalentNode [,] nodes = talentNodes[currentTree];
		UIPanel panel = UIParser.instance.GetPanel("Talents");
		
		for (int x = 0; x < nodes.GetLength(0); x++) {
			for (int y = 0; y < nodes.GetLength(1); y++) {
				
				if ( nodes[x,y] != null && nodes[x,y].talent != null ) {
					Vector3 pos = startPos + new Vector3 (x*talentSpacing.x, y*talentSpacing.y, 300);
					
					// Each node gets an itemslot button whose data is the node, so ButtonDelegate
					// can recover the node from the tapped collider.
					GameObject button = UIParser.instance.CreateCustomElement(panel, -200, "itemslot", new string [] { pos.x.ToString(), pos.y.ToString(), "None", "SelectSlot" }, "Talents");
					allButtons.Add(button);
					UIButton clickArea = button.GetComponent<UIButton>();
					nodes[x,y].button = clickArea;
					clickArea.AddInputDelegate(ButtonDelegate);
					clickArea.data = nodes[x,y];
					
					SimpleSprite icon = IngameUI.instance.CreateSprite(panel.transform);
					panel.AddChild(icon.gameObject);
					icon.name = nodes[x,y].talent.name;
					icon.positionInScreenSpace = true;
					icon.screenPos = pos;
					icon.onStart = IconStarted;
					
					// Keyed by talent name, so two nodes with the same name in one path would make
					// Add throw.
					currentIcons.Add(nodes[x,y].talent.name, icon);
					goToNode.Add(icon.gameObject, nodes[x,y]);
					
				}
				
			}
		}
		
	}
	
	[System.NonSerialized]
	SimpleSprite[] skillbar;
	[System.NonSerialized]
	Rect[] skillRects;
	
	/// <summary>
	/// Builds one hit rectangle per slot, centred on the slot's screenPos and sized like emptyIcon;
	/// a 64x64 icon at (100,200) gives Rect(68,168,64,64). Drops are tested against these
	/// rectangles in ButtonDelegate.
	/// </summary>
	void CreateSkillBar () {
		skillbar = new SimpleSprite [TalentLogic.maxSkills];
		skillRects = new Rect [TalentLogic.maxSkills];
		
		for (int i = 0; i < TalentLogic.maxSkills; i++) {
			SimpleSprite sprite = UIParser.instance.GetElement("Skill Slot " + i).GetComponent<SimpleSprite>();
			skillbar[i] = sprite;
			
			int w = emptyIcon.width; int h = emptyIcon.height;
			skillRects[i] = new Rect (sprite.screenPos.x-w/2, sprite.screenPos.y-h/2, w, h);
		}
	}
	
	/// <summary>
	/// Outside level-up mode, each slot shows its active talent's acquired icon, or emptyIcon when
	/// the slot holds null; in level-up mode the slots are hidden.
	/// </summary>
	void UpdateSkillBar () {
		Talent [] activeTalents = talentLogic.GetActiveTalents();
		
		for (int i = 0; i < TalentLogic.maxSkills; i++) {
			
			if ( !levelUp ) {
				skillbar[i].gameObject.SetActiveRecursively(true);
				Texture2D icon = emptyIcon;
				if ( activeTalents[i] != null ) {
					icon = activeTalents[i].acquiredIcon;
				}
				UIBase.SetSpriteTexture (skillbar[i], icon);
			} else {
				skillbar[i].gameObject.SetActiveRecursively(false);
			}
			
		}
	}

	/// <summary>
	/// Acquires the selected talent, then restores the name label and path icons.
	/// </summary>
	public override void Accept () {
		Acquire();
		DialogClosed();
	}
	
	public override void Cancel () {
		DialogClosed();
	}
	
	/// <summary>
	/// SelectTalent rebuilds the name label that ButtonDelegate replaced with plain text before the
	/// confirm prompt, so selected must be set here.
	/// </summary>
	void DialogClosed () {
		SelectTalent(selected);
		UIParser.instance.GetElement("Skill Bar Text").SetActiveRecursively(false);
		UpdatePathIcons();
	}
	
	
	[System.NonSerialized]
	Talent selected;
	[System.NonSerialized]
	TalentNode selectedNode;
	[System.NonSerialized]
	SimpleSprite draggedIcon;
	[System.NonSerialized]
	Talent dragged;
	
	/// <summary>
	/// Handles tap, drag and release on node buttons. Tapping an Unlocked node with points left
	/// shows Acquire, and a second tap on the already selected talent opens the confirm prompt.
	/// Acquired nodes are just described, while Locked nodes show a Hidden text and clear selected;
	/// Acquire ignores them since they are not Unlocked.
	/// </summary>
	public void ButtonDelegate (ref POINTER_INFO ptr) {
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
			
			UIButton clicked = ptr.hitInfo.collider.GetComponent<UIButton>();
			TalentNode node = (TalentNode)clicked.data;
			selector.transform.position = clicked.transform.position;
			selectedNode = node;
			
			if ( node.state == TalentState.Unlocked ) {
				// Second tap
				if ( PlayerLogic.Instance.talentPoints[currentTree] > 0 ) {
					UIParser.instance.GetElement("Acquire").SetActiveRecursively(true);
					if ( selected == node.talent ) {
						UIParser.instance.GetText("Talent Name Label").Text = UIParser.instance.GetText("Talent Name Label").PlainText;
						IngameUI.instance.ShowConfirm(node.talent.name, "Acquire this talent?");
					} else {
						SelectTalent(node.talent);
					}
				} else {
					SelectTalent(node.talent);
				}
			} else if ( node.state == TalentState.Acquired )	{
				if ( levelUp ) {
					UIParser.instance.GetElement("Acquire").SetActiveRecursively(false);
				}
				SelectTalent(node.talent);
				
			} else {
				if ( levelUp ) {
					UIParser.instance.GetElement("Acquire").SetActiveRecursively(false);
				}
				UIParser.instance.GetText("Talent Name Label").Text = IngameUI.instance.topicColor + "Hidden";
				string text = "Unlock any adjacent talent to see this talent.";
				UIParser.instance.GetText("Talent Desc").Text  = text;
				SpriteText manaCostText = UIParser.instance.GetText("Mana Cost Text");
				manaCostText.gameObject.active = false;
				selected = null;
			}
		}
		
		// The first drag event starts a drag only for an acquired active talent; later drag events
		// move the drag icon to the cursor.
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG && !levelUp ) {
			if ( dragged == null ) {
				Debug.Log ("Drag!");
				// Check if dragged an active skill
				UIButton clicked = ptr.hitInfo.collider.GetComponent<UIButton>();
				TalentNode node = (TalentNode)clicked.data;
				
				if ( node != null ) {
					// Can drag!
					Talent t = node.talent;
					if ( t.isActive && node.state == TalentState.Acquired ) {
						dragged = t;
						draggedIcon.Hide(false);
						UIBase.SetSpriteTexture(draggedIcon, t.acquiredIcon);
					}
				}
			} else {
				draggedIcon.transform.position = SpriteCursor.instance.transform.position;
			}
		}
		
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ) {
			if ( dragged != null ) {
				Debug.Log ("Drag Ended");
				draggedIcon.Hide(true);
				// check if dropped on a free space
				
				Vector2 pos = new Vector2 (Input.mousePosition.x-Screen.width/2, Screen.height-Input.mousePosition.y -Screen.height/2);
				
				// Only the first slot hit is used; a drop outside every slot just ends the drag.
				for (int i = 0; i < skillRects.Length; i++) {
					if ( skillRects[i].Contains(pos) ) {
						Debug.Log ("Hit box " + i);
						talentLogic.Activate(dragged, i);
						UpdateSkillBar();
						break;
					}
				}
				
				dragged = null;
			}
		}
		
	}
	
	/// <summary>
	/// Fills the name, description and mana cost texts, showing mana cost only for active talents;
	/// talent must not be null.
	/// </summary>
	void SelectTalent (Talent talent) {
		
		// Update text
		string t = talent.isActive ? " (Skill)" : " (Passive)";
		UIParser.instance.GetText("Talent Name Label").Text = IngameUI.instance.topicColor + talent.name + Color.white + t;
		
		string text = talent.description;
		
		UIParser.instance.GetText("Talent Desc").Text  = text;
		
		SpriteText manaCostText = UIParser.instance.GetText("Mana Cost Text");
		if ( talent.isActive ) {
			manaCostText.gameObject.active = true;
			manaCostText.Text = "Mana Cost: " + talent.manaCost;
		} else {
			manaCostText.gameObject.active = false;
		}
		
		selected = talent;
	}
	
	/// <summary>
	/// Spends a point only when the selected node is Unlocked and the path has points. It relies on
	/// selected being selectedNode's talent, which OpenPath and the second-tap rule keep together.
	/// After the node is marked Acquired and added to TalentLogic, UnveilTalents re-walks all owned
	/// talents to unlock neighbours. The talent is then slotted unless GetNextFreeSkillSlot returns
	/// -1.
	/// </summary>
	public void Acquire () {
		
		if ( selectedNode.state == TalentState.Unlocked && PlayerLogic.Instance.talentPoints[currentTree] > 0) {
			
			PlayerLogic.Instance.talentPoints[currentTree] -= 1;
			
			if ( PlayerLogic.Instance.talentPoints[currentTree] == 0 ) {
				UIParser.instance.GetElement("Acquire").SetActiveRecursively(false);
			}
			
			// Relabels the button from Back, set in OnOpen, to Done once a point is spent.
			UIParser.instance.GetElement("Done").GetComponent<UIButton>().Text = "Done";
			
			UpdateTalentPoints();
			
			// Do tree diagram stuff here
			selectedNode.state = TalentState.Acquired;
			
			// Add the acquired talent to the tree
			talentLogic.AddTalent(selected);
			
			UnveilTalents();
			
			// Activate talent in the skill bar if possible
			int freeSlot = talentLogic.GetNextFreeSkillSlot();
			if ( freeSlot != -1 ) {
				talentLogic.Activate(selected, freeSlot);
			}
			
			UpdateIcons();
			UpdateSkillBar();
		}
		
	}
	
	/// <summary>
	/// Clearing levelUp makes the next open a plain view.
	/// </summary>
	public void Done () {
		levelUp = false;
		IngameUI.instance.CloseCharacterMenu();
	}
	
	/// <summary>
	/// Talents from other paths find no node in this tree and are skipped by SetAcquired.
	/// </summary>
	void UnveilTalents () {
		FindNode(firstTalents[currentTree]).state = TalentState.Unlocked;
		
		foreach (Talent talent in talentLogic) {
			if ( talent != null ) {
				SetAcquired(talent.name);
			}
		}
	}
	
	/// <summary>
	/// Needed because the grids persist across opens; without it, states derived on an earlier open
	/// would remain.
	/// </summary>
	void ResetNodes () {
		TalentNode [,] nodes = talentNodes[currentTree];
		for (int x = 0, w = nodes.GetLength(0); x < w; x++) {
			for (int y = 0, h = nodes.GetLength(1); y < h; y++) {
				
				TalentNode node = nodes[x,y];
				if ( node != null ) {
					node.state = TalentState.Locked;
				}
				
			}
		}
	}
	
	/// <summary>
	/// Linear scan of the current path only; returns null when the name is absent.
	/// </summary>
	TalentNode FindNode (string name) {
		TalentNode [,] nodes = talentNodes[currentTree];
		for (int x = 0, w = nodes.GetLength(0); x < w; x++) {
			for (int y = 0, h = nodes.GetLength(1); y < h; y++) {
				
				TalentNode node = nodes[x,y];
				if ( node != null && name == node.talent.name ) {
					return node;
				}
				
			}
		}
		return null;
	}
	
	/// <summary>
	/// Marks the node Acquired and unlocks each neighbour its link flags point to.
	/// </summary>
	void SetAcquired (string name) {
		
		TalentNode node = FindNode(name);
			
		if ( node != null ) {
				
			node.state = TalentState.Acquired;
			Debug.Log ("Acquired: " + name + " (" + node.x + ", " + node.y + ")");
			
			// Unveil connecting talents
			if ( node.up ) {
				UnveilTalent (node.x, node.y-1);
			}
			if ( node.down ) {
				UnveilTalent (node.x, node.y+1);
			}
			if ( node.left ) {
				UnveilTalent (node.x-1, node.y);
			}
			if ( node.right ) {
				UnveilTalent (node.x+1, node.y);
			}
		}
		
	}
	
	/// <summary>
	/// Only Locked neighbours change, so an Acquired neighbour is not set back to Unlocked.
	/// </summary>
	void UnveilTalent (int x, int y) {
		if ( CheckBounds(x,y) && talentNodes[currentTree][x,y] != null ) {
			if ( talentNodes[currentTree][x,y].state == TalentState.Locked ) {
				talentNodes[currentTree][x,y].state = TalentState.Unlocked;
			}
		}
	}
	
	[System.NonSerialized]
	List<GameObject> allButtons;
	
	/// <summary>
	/// Runs as each icon's onStart callback and picks the texture by the same rule as UpdateIcons.
	/// </summary>
	public void IconStarted (GameObject go) {
		
		// Set texture
		SimpleSprite icon = go.GetComponent<SimpleSprite>();
		TalentNode talent = goToNode[go];
			
		if ( talent.state == TalentState.Locked ) {
			UIBase.SetSpriteTexture(icon, talent.talent.isBoost ? lockedBuffIcon : lockedIcon);
		} 
		else if ( talent.state == TalentState.Unlocked ) {
			UIBase.SetSpriteTexture(icon, talent.talent.unlockedIcon);
		} else {
			UIBase.SetSpriteTexture(icon, talent.talent.acquiredIcon);
		}
		
	}
	
	/// <summary>
	/// Path indices match pathNames: 0 Barbarian, 1 Assassin, 2 Shaman.
	/// </summary>
	public void Barbarian () {
		OpenPath(0);
	}
	public void Assassin () {
		OpenPath(1);
	}
	public void Shaman () {
		OpenPath(2);
	}
	
}
