/*
 * Carries one action: whether it is a talent, the talent, and a control type.
 */
using UnityEngine;

public class ActionData {

	public bool isTalent;
	public Talent talent;
	public ControlLogic.ControlType controlType;
	
}
