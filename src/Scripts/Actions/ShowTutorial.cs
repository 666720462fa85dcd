/*
 * Opens the named tutorial and, if hilightButton is set, highlights that control; only the
 * tutorial name comes from the arguments.
 */
using UnityEngine;

[AddComponentMenu("Actions/Show Tutorial")]
public class ShowTutorial : MapAction 
{
	public string tutorialName;
	public string hilightButton;
	public override void Create (string[] arguments)
	{
		tutorialName = arguments[0];
	}

	public override bool OnRun ()
	{
		IngameUI.instance.ShowTutorial(tutorialName);
		
		if(!string.IsNullOrEmpty(hilightButton))
		{
			ControlLogic.Instance.Hilight(hilightButton);
		}
		
		return true;
	}
}
