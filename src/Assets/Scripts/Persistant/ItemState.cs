/// <summary>
/// Per-item stack count and broken flag; defaults to one unbroken item.
/// </summary>
public class ItemState
{
	public int quantity;
	public bool broken;
	
	public ItemState()
	{
		quantity = 1;
		broken = false;
	}
		
	public ItemState(int quantity, bool broken)
	{
		this.quantity = quantity;
		this.broken = broken;
	}
}
