/*
 * Draws a full-screen tint over the GUI and fades it in or out, reusing one shared GameObject
 * across calls. Create builds or reactivates that object, bakes the requested colour into a
 * one-pixel texture and restarts the fade-in coroutine. FadeOutIn later finds the object by name,
 * fades the tint away and deactivates the object at the end. OnGUI draws every frame and scales
 * the texture by overlayColor, so white shows the colour fully and clear hides it.
 */
using UnityEngine;
using System.Collections;

public class Overlay : MonoBehaviour {
	private static GameObject overlayObject;
	private Texture2D fadeOverlay;
	private Rect fullscreenRect;
	private Color overlayColor;
	private Color destColor;
	
	public bool dontFadeIn;
	
	public static Overlay Create(Color dest) {
		return Create(dest, false);	
	}
	public static Overlay Create() {
		return Create(Color.black);	
	}
	public static Overlay Create(Color dest, bool dontFadeIn) {
		Overlay instance;
		// The first call creates the object and caches it in the static field; later calls reuse
		// and reactivate it.
		GameObject overlay = overlayObject;
		if(overlay == null) {
			GameObject go = overlayObject = new GameObject("Overlay");
			instance = (Overlay)go.AddComponent(typeof(Overlay));	
		} else {
			instance = (Overlay)overlay.GetComponent(typeof(Overlay));	
			overlay.active = true;
		}
		
		instance.dontFadeIn = dontFadeIn;
		
		instance.destColor = dest;
		instance.Setup();
		if(dontFadeIn) {
			instance.overlayColor = Color.white;
		}
		// Stops a fade-out left over from a previous use, which would otherwise deactivate the
		// reused object during the new fade-in.
		instance.StopAllCoroutines();
		instance.StartCoroutine(instance.FadeIn());
		return instance;
	}
	
	void OnEnable() {
	}
	
	/// <summary>
	/// Raises the alpha from clear to white over about one second of frame time. With dontFadeIn it
	/// jumps straight to white and schedules a fade-out 0.1 seconds later.
	/// </summary>
	IEnumerator FadeIn() {
		overlayColor = Color.clear;
		
		if(!dontFadeIn) {
			float t = 0f;
			while(t < 1f) {
				overlayColor = Color.Lerp(Color.clear, Color.white, t);
				yield return null;
				t += Time.deltaTime;
			}
		} else {
			StartCoroutine(FadeOut(0.1f));	
		}
		overlayColor = Color.white;
	}
	
	public static void FadeOutIn(float delay) {
		Overlay instance;
		var overlay = GameObject.Find("Overlay");
		instance = (Overlay)overlay.GetComponent(typeof(Overlay));	
		instance.StartCoroutine(instance.FadeOut(delay));
	}
	
	private IEnumerator FadeOut(float delay) {		
		yield return new WaitForSeconds(delay);
		
		overlayColor = Color.white;
				
		float t = 0f;
		while(t < 1f) {
			overlayColor = Color.Lerp(Color.white, Color.clear, t);
			yield return null;
			t += Time.deltaTime;
		}
		overlayColor = Color.clear;
		gameObject.active = false;
	}
	
	void Setup() {
		if(fadeOverlay == null)
			fadeOverlay = new Texture2D(1,1);
		fadeOverlay.SetPixel(0, 0, destColor);
		fadeOverlay.Apply();
	}
	void Awake() {
		fullscreenRect = new Rect(0,0,Screen.width,Screen.height);
	}
	void OnGUI() {
		GUI.color = overlayColor;
		GUI.DrawTexture(fullscreenRect, fadeOverlay);
	}
}
