/*
 * Shows a hilight sprite through the GUI camera and plays its fade and scale animations on spawn.
 * Each frame its visibility follows ControlLogic.Instance.visible. Three seconds after Expire, it
 * asks ControlLogic to remove it by name.
 */
using UnityEngine;

public class GUIHilight : MonoBehaviour {
	public AnimParams scaleParams, fadeParams;
	float startTime;
	bool expire;

	void Awake() {
		EZAnimation fade = new FadeSprite();
		EZAnimation scale = new AnimateScale();
		
		fade.Start(gameObject, fadeParams);
		scale.Start(gameObject, scaleParams);
		fade.CompletedDelegate = null;
		scale.CompletedDelegate = null;

		SimpleSprite sprite = GetComponent<SimpleSprite>();
		sprite.renderCamera = IngameUI.instance.GUICamera;
		sprite.SetUVs(new Rect(0f, 0f, 1f, 1f));
	}

	public static GUIHilight Create(Vector2 position, string name) {
		// Flips y and moves the origin to the screen centre; on 800x600, (100,50) becomes
		// (-300,250).
		position.y = -position.y;
		position.y += Screen.height / 2;
		position.x -= Screen.width / 2;
		GUIHilight hilight = (GUIHilight)Instantiate(ControlLogic.Instance.hilightPrefab);
		hilight.name = name;
		hilight.transform.position = new Vector3(position.x, position.y, 9);
		hilight.GetComponent<SimpleSprite>().onStart = new SimpleSprite.OnStart(hilight.OnStart);
		// Starts hidden; Update shows it on a later frame if ControlLogic is visible.
		hilight.renderer.enabled = false;
		return hilight;
	}

	public void Expire() {
		// Repeated calls keep the first start time, so removal is not postponed.
		if(!expire) {
			expire = true;
			startTime = Time.time;
		}
	}

	public void SetPosition(Vector2 position) {
		position.y = -position.y;
		position.y += Screen.height / 2;
		position.x -= Screen.width / 2;
		transform.position = new Vector3(position.x, position.y, 9);
	}

	public void OnStart(GameObject go) {
		
	}
	void Update() {
		if(ControlLogic.Instance != null) {
			if(ControlLogic.Instance.visible) {
				if(!renderer.enabled) {
					renderer.enabled = true;
				}
			} else {
				if(renderer.enabled) {
					renderer.enabled = false;
				}
			}
		}
		if(expire && Time.time > startTime + 3) {
			ControlLogic.Instance.RemoveHilight(name);
		}
	}
}
