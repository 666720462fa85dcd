// Stand-in for EZ GUI's UITextField, written from the game's calls.
public class UITextField : ControlBase, IKeyFocusable
{
	EZKeyboardCommitDelegate commitDelegate;

	public void SetCommitDelegate(EZKeyboardCommitDelegate del)
	{
		commitDelegate = del;
	}

	public void HideCaret()
	{
	}

	protected override void OnTap()
	{
	}

	// Host: the user types text and commits it.
	public void Type(string typed)
	{
		if (!Usable())
			return;
		Text = typed;
		if (commitDelegate != null)
			commitDelegate(this);
		Changed();
	}
}
