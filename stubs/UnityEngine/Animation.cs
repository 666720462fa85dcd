// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip, WrapMode and PlayMode (Unity engine), written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1, Loop = 2, ClampForever = 8
	}

	public enum PlayMode
	{
		StopAll = 4
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	// Time runs lazily with Time.time; a Once (or unset) state stops and rewinds at its end, others keep playing.
	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public WrapMode wrapMode;
		bool playing;
		float t, last;

		public float length { get { return clip.length; } }
		public float time { get { Sync(); return t; } set { Sync(); t = value; } }
		public float normalizedTime { get { return length > 0 ? time / length : 1f; } set { time = value * length; } }
		public bool enabled { get { Sync(); return playing; } set { Sync(); playing = value; } }

		internal AnimationState Copy()
		{
			return (AnimationState)MemberwiseClone();
		}

		internal void Play()
		{
			if (!enabled)
				playing = true;
		}

		internal void Stop()
		{
			playing = false;
			t = 0f;
		}

		void Sync()
		{
			float now = Time.time;
			if (playing)
			{
				t += (now - last) * speed;
				bool ended = speed >= 0 ? t >= length : t <= 0f;
				if (wrapMode == WrapMode.ClampForever)
					t = Mathf.Clamp(t, 0f, length);
				else if (ended && wrapMode != WrapMode.Loop)
					Stop();
			}
			last = now;
		}
	}

	public class Animation : Behaviour
	{
		List<AnimationState> list = new List<AnimationState>();
		int listOf;
		WrapMode mode;

		// A clone shares the original's list after the field copy: it takes copies of the states first.
		List<AnimationState> states
		{
			get
			{
				if (listOf != GetInstanceID())
				{
					list = list.ConvertAll(s => s.Copy());
					listOf = GetInstanceID();
				}
				return list;
			}
		}

		public void AddClip(AnimationClip clip, string name)
		{
			states.RemoveAll(s => s.name == name);
			states.Add(new AnimationState { name = name, clip = clip, wrapMode = mode });
		}

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public WrapMode wrapMode
		{
			get { return mode; }
			set
			{
				mode = value;
				foreach (AnimationState s in states)
					s.wrapMode = value;
			}
		}

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }

		// The default clip: the first one added.
		public bool Play()
		{
			return states.Count > 0 && Play(states[0].name);
		}

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				return false;
			foreach (AnimationState other in states)
				if (other != s)
					other.Stop();
			s.Play();
			return true;
		}

		public void CrossFade(string name)
		{
			Play(name);
		}

		public void CrossFade(string name, float fadeLength, PlayMode mode)
		{
			Play(name);
		}
	}
}
