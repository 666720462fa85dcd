// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	// Silent: a played clip counts as playing until its length has passed in Time.time.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		float clipEnd = float.NegativeInfinity, shotEnd = float.NegativeInfinity;

		public bool isPlaying { get { return Time.time < Mathf.Max(clipEnd, shotEnd); } }

		public void Play()
		{
			if (clip == null)
				return;
			clipEnd = Time.time + clip.length;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// <summary>
		/// volumeScale is ignored here; Unity scales the shot's volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null)
				shotEnd = Mathf.Max(shotEnd, Time.time + clip.length);
		}
	}
}
