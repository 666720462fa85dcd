/*
 * Fades music by coroutine. FadeOut silences this object's AudioSource over one second, then calls
 * back. FadeTo fades out for half a second, swaps the clip and fades up to Settings.musicVolume.
 * The static FadeOut fades any source, running on the shared instance or on a controller added to
 * that source. Instance fades first stop its coroutines, so the newest fade wins.
 */
using UnityEngine;
using System.Collections;

// The music of a level: fades out before a level change, fades over to another track
public class AudioController : MonoBehaviour
{
	public delegate void FadeDone();

	public static AudioController instance;

	void Awake()
	{
		instance = this;
	}

	public void FadeOut(FadeDone callback)
	{
		StopAllCoroutines();
		StartCoroutine(Fade(audio, 1, 0, callback));
	}

	public void FadeTo(AudioClip clip)
	{
		if (clip == null || (audio.clip == clip && audio.isPlaying))
		{
			return;
		}
		StopAllCoroutines();
		StartCoroutine(SwitchTo(clip));
	}

	public static void FadeOut(AudioSource source, float duration, float endVolume)
	{
		AudioController controller = instance != null ? instance : (AudioController)source.gameObject.AddComponent(typeof(AudioController));
		controller.StartCoroutine(Fade(source, duration, endVolume, null));
	}

	IEnumerator SwitchTo(AudioClip clip)
	{
		float volume = Settings.musicVolume;
		yield return StartCoroutine(Fade(audio, 0.5f, 0, null));
		Debug.Log("Music: " + clip.name);
		audio.clip = clip;
		audio.Play();
		yield return StartCoroutine(Fade(audio, 0.5f, volume, null));
	}

	static IEnumerator Fade(AudioSource source, float duration, float endVolume, FadeDone callback)
	{
		float startVolume = source.volume;
		// t grows by deltaTime/duration each frame, so 0.5 s at 0.02 s frames takes 25 steps and
		// ends just short of 1; hence the exact end volume is set afterwards.
		for (float t = 0; t < 1; t += Time.deltaTime / duration)
		{
			source.volume = Mathf.Lerp(startVolume, endVolume, t);
			yield return null;
		}
		source.volume = endVolume;
		if (callback != null)
		{
			callback();
		}
	}
}
