// Stand-in for EZ GUI's UISlider, written from the game's calls.
using UnityEngine;

public class UISlider : AutoSpriteControlBase
{
	float sliderValue;

	public float Value
	{
		get { return sliderValue; }
		set { sliderValue = Mathf.Clamp01(value); }
	}

	protected override void OnTap()
	{
	}

	// Host: the user drags the knob to v (0..1).
	public void Slide(float v)
	{
		if (!Usable())
			return;
		Value = v;
		Changed();
	}
}
