// Stand-in for EZ GUI's control base (AutoSpriteControlBase): state, label, delegates and the tap that the host gives.
using System.Reflection;
using UnityEngine;

public class ControlBase : SpriteRoot, IUIObject
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }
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
		get { return Label.Text; }
		set { Label.Text = value; }
	}

	public CONTROL_STATE controlState
	{
		get { return state; }
	}

	public bool controlIsEnabled
	{
		get { return state != CONTROL_STATE.DISABLED; }
		set { state = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED; }
	}

	public void SetControlState(CONTROL_STATE s)
	{
		state = s;
	}

	public override void Hide(bool hide)
	{
		base.Hide(hide);
		Label.Hide(hide);
	}

	public void UpdateCollider()
	{
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	// Host: a tap as EZ GUI delivers it. Ignored when the control is disabled or not visible.
	public void Tap()
	{
		if (!Usable())
			return;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.targetObj = this;
		ptr.hitInfo.collider = collider != null ? collider : gameObject.AddComponent<Collider>();
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		OnTap();
	}

	protected bool Usable()
	{
		return state != CONTROL_STATE.DISABLED && IsVisible();
	}

	protected virtual void OnTap()
	{
		Changed();
	}

	// The change delegate, then methodToInvoke on scriptWithMethodToInvoke.
	protected void Changed()
	{
		if (changeDelegate != null)
			changeDelegate(this);
		Call(scriptWithMethodToInvoke, methodToInvoke, this);
	}

	// Invokes a method by name (private ones and those of base classes too); a one-parameter method gets arg.
	public static void Call(MonoBehaviour script, string method, object arg)
	{
		if (script == null || string.IsNullOrEmpty(method))
			return;
		for (System.Type t = script.GetType(); t != null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] p = m.GetParameters();
				if (m.Name != method || p.Length > 1 || (p.Length == 1 && !p[0].ParameterType.IsInstanceOfType(arg)))
					continue;
				m.Invoke(script, BindingFlags.DoNotWrapExceptions, null, p.Length == 0 ? null : new object[] { arg }, null);
				return;
			}
		Debug.LogWarning("Trying to Invoke method: " + script.GetType().Name + "." + method + " couldn't be called.");
	}
}
