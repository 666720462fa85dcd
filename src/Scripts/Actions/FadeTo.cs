/*
 * Creates a black or white screen overlay. When a delay argument is given, it fades the overlay
 * out after that many seconds before ending the action.
 */
using UnityEngine;

/// <summary>
/// Fade screen to a solid colour. Used in cutscenes mostly
/// </summary>
[AddComponentMenu("Actions/Fade To")]
public class FadeTo : MapAction
{
	public Color fadeToColor;
	public bool fadeOut = false;
	public float fadeOutDelay;
	
	public bool dontFadeIn = false;
	
	public override void Create (string[] arguments)
	{
		// Any other colour word leaves fadeToColor at its current value.
		if(arguments[0].ToLower() == "black") fadeToColor = Color.black;
		if(arguments[0].ToLower() == "white") fadeToColor = Color.white;
		
		if(arguments.Length > 1)
		{
			fadeOut = true;
			fadeOutDelay = float.Parse(arguments[1]);
		}
	}
	
	public override bool OnRun ()
	{
		Overlay o = Overlay.Create (fadeToColor);
		o.dontFadeIn = dontFadeIn;
		
		if(fadeOut)
		{
			Overlay.FadeOutIn(fadeOutDelay);
			// EndAction is invoked by name after the same delay, so the event resumes when the
			// fade-out is due.
			Invoke ("EndAction",fadeOutDelay);
			
			return false;
		}
		
		return true;
	}
}
