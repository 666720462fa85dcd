/*
 * Shows a short-lived text or icon that eases upward by floatDistance. After floatTime it fades
 * the text colour to clear over about one second, then destroys its GameObject. Create picks text
 * or texture; with dontFloat the text stays put and fades in instead.
 */
using UnityEngine;
using System.Collections;

public class FloaterLogic : MonoBehaviour {

	Vector3 target;
	public Texture2D[] textures;
	
	public float speed = 1.5f;
	public float floatDistance = 0.1f;
	
	public bool dontFloat = false;
	public float floatTime = 2.0f;
	bool fading = false;
	
	// Use this for initialization
	void Start () {
		target = new Vector3 (transform.position.x, transform.position.y+floatDistance, transform.position.z);
	}
	
	public void Create (int texID, Color colour) {
		guiText.material.color = colour;
		guiText.enabled = false;
		
		guiTexture.enabled = true;
		
		Texture2D tex = textures[texID];
		// Centres the texture on its position; for example, a 32x16 texture gives an inset of
		// (-16,-8,32,16).
		guiTexture.pixelInset = new Rect (-tex.width/2, -tex.height/2, tex.width, tex.height);
		guiTexture.texture = tex;
	}
	
	public void Create (string text, Color colour) {
		guiTexture.enabled = false;
		
		guiText.enabled = true;
		guiText.material.color = colour;
		guiText.text = text;
		
		if ( dontFloat ) {
			StartCoroutine(FadeIn(colour));
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if ( dontFloat == false ) {
			// Lerping by deltaTime covers a fraction of the remaining distance each frame, so
			// movement slows as it nears target.
			transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime);
		}
	
		floatTime -= Time.deltaTime;
		if ( floatTime <= 0.0f && !fading ) {
			fading = true;
			StartCoroutine(FadeOut());
		}
	}
	
	IEnumerator FadeIn (Color targetColor) {
		float t = 0;
		while ( t < 1.0f ) {
			guiText.material.color = Color.Lerp(Color.clear, targetColor, t);
			yield return null;
			t += Time.deltaTime;
		}
		guiText.material.color = targetColor;
	}
	
	IEnumerator FadeOut () {
		Color start = guiText.material.color;
		float t = 0;
		while ( t < 1.0f ) {
			guiText.material.color = Color.Lerp(start, Color.clear, t);
			yield return null;
			t += Time.deltaTime;
		}
		Destroy(gameObject);
	}
}
