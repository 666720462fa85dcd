/*
 * After a half-second wait, raises the object three units, then deactivates it and its children
 * when fading out.
 */
using UnityEngine;
using System.Collections;

public class DiceLogic: MonoBehaviour {
	void Start () {
	}

	public void Fade(bool fadeOut) {
		StartCoroutine(RunFade(fadeOut));
	}

	private IEnumerator RunFade(bool fadeOut) {
		yield return new WaitForSeconds(0.5f);

		Vector3 start = transform.position;
		Vector3 end = start + new Vector3(0, 3, 0);

		// The step is twice the frame time, so the rise takes about half a second.
		for (float i = 0; i <= 1f; i += Time.deltaTime * 2f) {
			transform.position = Vector3.Lerp(start, end, i);
			yield return null;
		}

		if (fadeOut) gameObject.SetActiveRecursively(false);
	}
}
