// Stand-in for EZ GUI's input types (POINTER_INFO, IUIObject, IKeyFocusable and the control delegates), written from the game's calls.
using UnityEngine;

public interface IUIObject
{
}

public interface IKeyFocusable
{
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(IUIObject obj);

public struct POINTER_INFO
{
	public enum INPUT_EVENT { TAP, DRAG, RELEASE, RELEASE_OFF }
	public INPUT_EVENT evt;
	public RaycastHit hitInfo;
}
