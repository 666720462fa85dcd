// Stand-in for EZ GUI's UIListItem (a button in a UIScrollList), written from the game's calls.
public class UIListItem : UIButton
{
	public void FindOuterEdges()
	{
	}

	// A tap also selects the item in its list.
	protected override void OnTap()
	{
		base.OnTap();
		UIScrollList list = transform.parent != null ? transform.parent.GetComponent<UIScrollList>() : null;
		if (list != null)
			list.Select(this);
	}
}
