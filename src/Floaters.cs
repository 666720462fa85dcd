/*
 * Queues floating text messages and shows them one at a time, animating each one upward while it
 * fades out. The Create methods only add definitions to a pending list, and Update takes the first
 * one every half second unless the loading screen or the in-game UI is showing. CreateFloater
 * reuses an inactive SpriteText from the pool or builds a new one. A reused text starts animating
 * at once, while a new one starts through its OnStart callback, TextStarted. When AnimateFloater
 * finishes, it deactivates the text so the pool can reuse it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Floaters : MonoBehaviour {
	public GameObject floaterPrefab;
	public static Floaters instance = null;

	/// <summary>
	/// Every SpriteText created so far; CreateFloater reuses the first inactive entry before
	/// creating another.
	/// </summary>
	private List<SpriteText> floaters;
	private float lastFloaterTime;
	/// <summary>
	/// Definitions currently on screen, added in CreateFloater and removed when their animation
	/// ends.
	/// </summary>
	private List<FloaterDefinition> currentDefinitions;
	/// <summary>
	/// Holds a new SpriteText's definition until its OnStart callback reaches TextStarted.
	/// </summary>
	private Dictionary<GameObject, FloaterDefinition> goToDefinition;
	private int count;
	/// <summary>
	/// Pending queue; Update consumes index 0, so Insert(0) jumps ahead of everything Add appended.
	/// </summary>
	private List<FloaterDefinition> floaterDefinitions;

	/// <summary>
	/// A struct, so every assignment or argument pass copies it; AnimateFloater's position updates
	/// stay in its own copy.
	/// </summary>
	struct FloaterDefinition {
		public string text;
		public Color color;
		public Vector3 position;
		/// <summary>
		/// True means position is a world point projected to the screen every frame; false means it
		/// is used directly as a screen position.
		/// </summary>
		public bool isWorldPosition;
		public SpriteText spriteText;
		public MapEntity mapEntity;

		public FloaterDefinition(string text, Color color, Vector3 position, bool isWorldPosition) {
			this.text = text;
			this.color = color;
			this.position = position;
			this.isWorldPosition = isWorldPosition;
			this.spriteText = null;
			this.mapEntity = null;
		}
	}
	
	protected void Awake() {
		instance = this;

		count = 0;
		currentDefinitions = new List<FloaterDefinition>();
		goToDefinition = new Dictionary<GameObject, FloaterDefinition>();
		floaters = new List<SpriteText>();
		if(Settings.HD)
			floaterPrefab = (GameObject)Resources.Load("FloaterHD");

		floaterDefinitions = new List<FloaterDefinition>();
	}

	public static void CleanUp() {
		instance = null;
	}

	public void CreatePrioritized(string text, Color colour) {
		// Screen floaters start at (0.5, 0.5).
		floaterDefinitions.Insert(0, new FloaterDefinition(text, colour, new Vector3(0.5f, 0.5f, 0), false));
	}
	public void Create(string text, Color colour) {
		floaterDefinitions.Add(new FloaterDefinition(text, colour, new Vector3(0.5f, 0.5f, 0), false));
	}
	public void CreateStatic(string text, Color colour) {
		IngameUI.instance.ShowNotice(text, colour);
	}

	public void Create(Vector3 worldPosition, string text, Color colour) {
		floaterDefinitions.Add(new FloaterDefinition(text, colour, worldPosition, true));
	}
	public void Create(MapEntity entity, string text, Color color) {
		// AnimateFloater replaces position every frame with the entity's position plus 0.5 on y.
		FloaterDefinition def = new FloaterDefinition(text, color, Vector3.zero, true);
		def.mapEntity = entity;
		floaterDefinitions.Add(def);
	}

	public void Hide(){
		foreach(SpriteText s in floaters)
			s.gameObject.SetActiveRecursively(false);
	}
	
	private void CreateFloater(FloaterDefinition floaterDefinition) {
		SpriteText floater = null;
		currentDefinitions.Add(floaterDefinition);
		foreach(SpriteText t in floaters) {
			if(!t.gameObject.active) {
				floater = t;
				break;
			}
		}
		if(floater == null) {
			// A new text cannot animate yet; TextStarted starts it once the text's OnStart
			// callback fires, using the goToDefinition entry added below.
			floater = IngameUI.instance.CreateSpriteText(floaterDefinition.text, null, new SpriteText.OnStart(TextStarted), floaterDefinition.position.x, floaterDefinition.position.y, 900 + count);
			floater.alignment = SpriteText.Alignment_Type.Center;
			floater.SetColor(floaterDefinition.color);
			floater.UpdateMesh();
			floaterDefinition.spriteText = floater;

			floaters.Add(floater);
			goToDefinition.Add(floater.gameObject, floaterDefinition);
		} else {
			// A pooled text only needs its fields reset and reactivating, so its animation can
			// start right away.
			floater.screenPos.x = floaterDefinition.position.x;
			floater.screenPos.y = floaterDefinition.position.y;
			floater.Text = floaterDefinition.text;
			floater.gameObject.active = true;
			floater.SetColor(floaterDefinition.color);
			floaterDefinition.spriteText = floater;
			StartCoroutine(AnimateFloater(floaterDefinition));
		}
	}

	private IEnumerator AnimateFloater(FloaterDefinition definition) {
		SpriteText floater = definition.spriteText;

		float distance = IngameUI.instance.floaterDistance;
		float duration = IngameUI.instance.floaterDuration;
		EZAnimation.EASING_TYPE easing = IngameUI.instance.floaterEasing;
		float start = floater.screenPos.y;
		// WorldToScreenPoint measures from the bottom-left corner, and screenPos here is offset
		// from the screen centre. At 1920x1080, a point projected to (960, 540) becomes screenPos
		// (0, 0) with z raised by 500.
		Vector3 offsetVector = new Vector3(Screen.width / 2, Screen.height / 2, -500);

		float t = 0;
		while(t < 1 && floater.gameObject.active) {
			// While the UI is open nothing moves, but t keeps advancing, so the floater can expire
			// unseen.
			if(!IngameUI.instance.isOpen) {
				if(definition.isWorldPosition) {
					if(definition.mapEntity != null)
						definition.position = definition.mapEntity.transform.position + new Vector3(0, 0.5f, 0);
					Vector3 worldPos = Camera.main.WorldToScreenPoint(definition.position);
					worldPos.y = Screen.height - worldPos.y;
					floater.screenPos = worldPos - offsetVector;
					floater.screenPos.y += EZAnimation.GetInterpolator(easing)(t, 0, distance, 1);
				} else {
					floater.screenPos.y = EZAnimation.GetInterpolator(easing)(t, start, distance, 1);
				}
				Color c = floater.renderer.material.GetColor("_TintColor");
				// Alpha eases from 1 down toward 0 over the same curve as the rise.
				c.a = EZAnimation.GetInterpolator(easing)(t, 1, -1, 1);
				floater.renderer.material.SetColor("_TintColor", c);
				
				floater.PositionOnScreen();
			}
			yield return null;
			// Advancing by deltaTime/duration makes the loop last about duration seconds. Hide
			// ends it early by deactivating the text.
			t += Time.deltaTime / duration;
		}
		floater.gameObject.active = false;
		// Removes the first on-screen definition whose text matches.
		currentDefinitions.Remove(currentDefinitions.Find(d => d.text == definition.text));
	}

	/// <summary>
	/// Falls back to the first on-screen definition, and throws if the list is empty.
	/// </summary>
	private FloaterDefinition GetDefinitionFor(SpriteText text) {
		foreach(FloaterDefinition def in currentDefinitions)
			if(def.spriteText == text)
				return def;
		return currentDefinitions[0];
	}

	public void TextStarted(GameObject go) {
		// The entry is needed only once; reused texts never go through this path.
		StartCoroutine(AnimateFloater(goToDefinition[go]));
		goToDefinition.Remove(go);
	}

	private void Update() {
		if(Meta.loadingScreenVisible || IngameUI.instance.isOpen)
			return;
		
		// At most one new floater every 0.5 seconds, so bursts of messages are spread out.
		if(floaterDefinitions.Count > 0 && Time.time > lastFloaterTime + 0.5f) {
			lastFloaterTime = Time.time;
			CreateFloater(floaterDefinitions[0]);
			floaterDefinitions.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Pops the first element; throws on an empty list.
	/// </summary>
	public System.Object Dequeue(System.Collections.ArrayList list) {
		System.Object tmp = list[0];
		list.RemoveAt(0);
		return tmp;
    }
}
