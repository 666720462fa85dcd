// Stand-in for EZ GUI's AutoSpriteControlBase (the base of its controls): state, label, delegates and the taps and drags that the host gives.
using UnityEngine;

public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	public enum CONTROL_STATE { NORMAL, DISABLED }
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public object data;
	public SpriteText spriteText;
	CONTROL_STATE state;
	EZInputDelegate inputDelegate;
	EZValueChangedDelegate changeDelegate;

	protected override void Awake()
	{
		base.Awake();
		spriteText = Label;
	}

	// The label is a SpriteText on the control's own GameObject (made on first use, so a builder may set text before Awake).
	SpriteText Label
	{
		get
		{
			if (spriteText == null)
				spriteText = GetComponent<SpriteText>();
			if (spriteText == null)
				spriteText = gameObject.AddComponent<SpriteText>();
			return spriteText;
		}
	}

	public string Text
	{
		get { return Label.Text; }
		set { Label.Text = value; }
	}

	public string text
	{
		get { return Text; }
		set { Text = value; }
	}

	public CONTROL_STATE controlState
	{
		get { return state; }
	}

	public bool controlIsEnabled
	{
		set { state = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED; }
	}

	public void SetControlState(CONTROL_STATE s)
	{
		state = s;
	}

	public void UpdateCollider()
	{
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	// Host: a tap as EZ GUI delivers it. Ignored when the control is disabled or not visible.
	public void Tap()
	{
		if (Pointer(POINTER_INFO.INPUT_EVENT.TAP))
			OnTap();
	}

	// Host: a pointer event (TAP, DRAG, RELEASE) on this control, to its input delegates.
	public bool Pointer(POINTER_INFO.INPUT_EVENT evt)
	{
		if (!Usable())
			return false;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.hitInfo.collider = collider != null ? collider : gameObject.AddComponent<Collider>();
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		return true;
	}

	protected bool Usable()
	{
		return state != CONTROL_STATE.DISABLED && IsVisible();
	}

	protected virtual void OnTap()
	{
		Changed();
	}

	// The change delegate, then methodToInvoke on scriptWithMethodToInvoke by MonoBehaviour.Invoke, as EZ GUI does.
	protected void Changed()
	{
		if (changeDelegate != null)
			changeDelegate(this);
		if (scriptWithMethodToInvoke != null && methodToInvoke != "")
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
	}
}
