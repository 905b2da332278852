/// <summary>
/// Pairs a passive table entry with an order value, both assigned together through Set.
/// </summary>
public class UIPassiveInfo
{
	public TablePassive tblPassive;
	public int order;

	public UIPassiveInfo()
	{
		
	}
	
	public void Set(TablePassive tblPassive, int order)
	{
		this.tblPassive = tblPassive;
		this.order = order;
	}
}
