// Stand-in for EZ GUI's EZAnimation with its FadeSprite and AnimateScale animations and AnimParams, written from the game's calls.
using UnityEngine;

public class EZAnimation
{
	public enum ANIM_TYPE { AnimatePosition, AnimateScale, FadeSprite, FadeText }
	public enum EASING_TYPE { Linear, CircularIn }
	public delegate void CompletionDelegate(EZAnimation anim);
	public delegate float Interpolator(float time, float start, float delta, float duration);
	public CompletionDelegate CompletedDelegate;

	// Runs for the params' delay and duration, then calls CompletedDelegate.
	public EZAnimation Start(GameObject target, AnimParams parms)
	{
		EZAnimator.Run(this, parms.delay + parms.duration, delegate
		{
			if (CompletedDelegate != null)
				CompletedDelegate(this);
		});
		return this;
	}

	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		if (type == EASING_TYPE.CircularIn)
			return delegate(float t, float b, float c, float d)
			{
				t /= d;
				return -c * ((float)System.Math.Sqrt(1 - t * t) - 1) + b;
			};
		return delegate(float t, float b, float c, float d) { return c * t / d + b; };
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
