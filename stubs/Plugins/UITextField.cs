// Stand-in for EZ GUI's UITextField, written from the game's calls.
public class UITextField : AutoSpriteControlBase, IKeyFocusable
{
	public void HideCaret()
	{
	}

	protected override void OnTap()
	{
	}

	// Host: the user types text.
	public void Type(string typed)
	{
		if (!Usable())
			return;
		Text = typed;
		Changed();
	}
}
