/*
 * Tracks the blueprints the player knows and three crafting resources (amber, brass, gears), and
 * turns a known blueprint into an inventory item by spending them. Blueprints arrive either as
 * components or by name, resolved to prefabs under the Blueprints resource folder. Save and load
 * go through Toolbox string tables: blueprints are stored as a name list and turned back into
 * prefab components on load. Build checks costs through CanBuild and hands the item to the
 * CharacterSheet fetched in Awake.
 */
using UnityEngine;
using System.Collections;

public class BlueprintLogic : MonoBehaviour, Savable {
	public Blueprint[] blueprints;
	public int amber;
	public int brass;
	public int gears;
	/// <summary>
	/// Set in Awake, so it points at whichever instance woke last.
	/// </summary>
	public static BlueprintLogic instance;
	private CharacterSheet mySheet;
	
	protected void Awake() {
		instance = this;
		mySheet = (CharacterSheet) GetComponent(typeof(CharacterSheet));
	}
	
	private void Start() {
	}
	
	private void Update() {
	}
	
	/// <summary>
	/// Order is brass, gears, amber, unlike the text version and the field order, so callers must
	/// index by this position.
	/// </summary>
	public int[] GetResources() {
		return new int[] { brass, gears, amber };
	}
	
	public string GetResourcesString() {
		return "Amber: " + amber + "\n" +
			   "Brass: " + brass + "\n" +
			   "Gears: " + gears;
	}
	
	/// <summary>
	/// Duplicates are detected by name rather than by reference. The array grows by copying into
	/// one longer by one, e.g. 3 entries become 4 with the new one at index 3. The notice is shown
	/// only when something is actually added.
	/// </summary>
	public void AddBlueprint(Blueprint blueprint) {
		foreach (Blueprint bp in blueprints) {
			if (bp.name == blueprint.name) {
				return;
			}
		}
		
		IngameUI.instance.ShowNotice("New blueprint: " + blueprint.name, GUILogic.GetColour(Colours.BLUEPRINT));
		
		Blueprint[] newbp = new Blueprint[blueprints.Length + 1];
		System.Array.Copy(blueprints, newbp, blueprints.Length);
		newbp[blueprints.Length] = blueprint;
		blueprints = newbp;
	}
	
	public void AddBlueprint(string bpName) {
		// Loads the prefab at "Blueprints/" plus the name and passes on its Blueprint component.
		AddBlueprint(((GameObject) Resources.Load("Blueprints/" + bpName)).GetComponent(typeof(Blueprint)) as Blueprint);
	}
	
	public string GetID() {
		return "BlueprintLogic";
	}
	
	public string GetSaveString() {
		Hashtable table = new Hashtable();
		// A null array leaves out the blueprints key, while the three counts are always written.
		if (blueprints != null) {
			table.Add("blueprints", Toolbox.CreateList(blueprints));
		}
		table.Add("amber", amber);
		table.Add("brass", brass);
		table.Add("gears", gears);
		
		return Toolbox.ConvertToString("Component", table);
	}
	
	public void LoadFromString(string saveString) {
		Hashtable sheetTable = Toolbox.ParseString(saveString, Toolbox.ParseOptions.ParseComponent);
		
		// The outer table holds one entry per component ID, and this component's entry is parsed
		// again for its own fields.
		if (sheetTable["BlueprintLogic"] != null) {
			Hashtable table = Toolbox.ParseString(sheetTable["BlueprintLogic"].ToString(), Toolbox.ParseOptions.ParseComponent);
			amber = Toolbox.ParseInt(table["amber"].ToString());
			brass = Toolbox.ParseInt(table["brass"].ToString());
			gears = Toolbox.ParseInt(table["gears"].ToString());
			
			// If the key is missing or blank, the blueprints already held are kept.
			if (table["blueprints"] != null && table["blueprints"].ToString().Trim() != string.Empty) {
				string[] bp = Toolbox.ParseList(table["blueprints"].ToString());
				blueprints = new Blueprint[bp.Length];
				for (int i = 0; i < bp.Length; i++) {
					// Blank names leave null slots, which FindAll then strips, e.g. the names "A",
					// "", "B" end up as an array of two.
					if (bp[i].Trim() == string.Empty) {
						continue;
					}
					blueprints[i] = ((GameObject) Resources.Load("Blueprints/" + bp[i])).GetComponent(typeof(Blueprint)) as Blueprint;
				}
				blueprints = System.Array.FindAll(blueprints, blueprint => blueprint != null);
			}
		}
	}
	
	/// <summary>
	/// Matches by name, the same rule AddBlueprint uses to reject duplicates.
	/// </summary>
	public bool Has(Blueprint blueprint) {
		foreach (Blueprint bp in blueprints) {
			if (bp.name == blueprint.name) {
				return true;
			}
		}
		
		return false;
	}
	
	public bool CanBuild(Blueprint blueprint) {
		if (blueprint == null) {
			return false;
		}
		
		// Every resource must cover its cost. For example, brass 5 against a cost of 3 passes that
		// check.
		if (brass >= blueprint.brass && amber >= blueprint.amber && gears >= blueprint.gears) {
			return true;
		}
		
		return false;
	}
	
	public void Build(Blueprint blueprint) {
		// Does nothing when CanBuild fails. Otherwise each cost is subtracted, e.g. brass 5 minus
		// 3 leaves 2, and the blueprint's item goes into the inventory.
		if (CanBuild(blueprint)) {
			amber -= blueprint.amber;
			brass -= blueprint.brass;
			gears -= blueprint.gears;
			mySheet.AddToInventory(blueprint.item);
			IngameUI.instance.ShowNotice("New item: " + blueprint.item.name, GUILogic.GetColour(blueprint.item));
		}
	}
}
