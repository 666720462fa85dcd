// Stand-in for EZ GUI's UIListItem (a button in a UIScrollList), written from the game's calls.
public class UIListItem : UIButton
{
	public void FindOuterEdges()
	{
	}
}
