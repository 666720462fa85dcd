// Stand-in for EZ GUI's EZTransition (the animations of one panel transition), written from the game's calls.
public class EZTransition
{
	public AnimParams[] animParams = new AnimParams[0];
	public EZAnimation.ANIM_TYPE[] animationTypes = new EZAnimation.ANIM_TYPE[0];

	public void Add()
	{
		int n = animParams.Length;
		System.Array.Resize(ref animParams, n + 1);
		System.Array.Resize(ref animationTypes, n + 1);
		animParams[n] = new AnimParams();
	}

	// Until the last animation ends; 0 without animations.
	public float Duration
	{
		get
		{
			float d = 0f;
			foreach (AnimParams p in animParams)
				d = System.Math.Max(d, p.delay + p.duration);
			return d;
		}
	}
}
