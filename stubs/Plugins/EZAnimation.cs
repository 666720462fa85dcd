// Stand-in for EZ GUI's EZAnimation with its FadeSprite and AnimateScale animations and AnimParams, written from the game's calls.
using UnityEngine;

public class EZAnimation
{
	public enum ANIM_TYPE { FadeSprite, FadeText }
	public enum EASING_TYPE { CircularIn }
	public delegate void CompletionDelegate(EZAnimation anim);
	public delegate float Interpolator(float time, float start, float delta, float duration);
	public CompletionDelegate CompletedDelegate;

	// Nothing is drawn, and the game sets no CompletedDelegate to wait for the end.
	public void Start(GameObject target, AnimParams parms)
	{
	}

	// CircularIn, the one easing that the game names.
	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		return delegate(float t, float b, float c, float d)
		{
			t /= d;
			return -c * ((float)System.Math.Sqrt(1 - t * t) - 1) + b;
		};
	}
}

public class FadeSprite : EZAnimation
{
}

public class AnimateScale : EZAnimation
{
}

[System.Serializable]
public class AnimParams
{
	public float delay, duration;
	public Color color, color2;

	public void Copy(AnimParams src)
	{
		delay = src.delay;
		duration = src.duration;
		color = src.color;
		color2 = src.color2;
	}
}
