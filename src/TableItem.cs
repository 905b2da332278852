/*
 * Item table row whose name and description come from looking up NameKey and DescKey through
 * Tm.Text.
 */
using UnityEngine;

public class TableItem
{
	public int		Index;
	public string	NameKey;
	public string	DescKey;
	public string	IconName;
	public string	IconDisableName;
	public int		ItemType;
	public int		SkillIndex;
	public int		ConsumeGold;

	public string GetItemName()
	{
		return Tm.Text (NameKey);
	}

	public string GetItemDesc()
	{
		return Tm.Text (DescKey);
	}
}
