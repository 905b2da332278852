/*
 * Passive table row whose ten UseCount fields are read from data and then copied by
 * TableReaderPassive into UseCounts after a leading zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class TablePassive
{
	public int		Index;
	public string	NameKey;
	public string	DescCurKey;
	public string	DescNextKey;
	public string	IconName;
	public int		Use;
	public float	Increase;
	public int		MaxLevel;
	public int		ConsumeType;

	public int		UseCount1;
	public int		UseCount2;
	public int		UseCount3;
	public int		UseCount4;
	public int		UseCount5;
	public int		UseCount6;
	public int		UseCount7;
	public int		UseCount8;
	public int		UseCount9;
	public int		UseCount10;

	/// <summary>
	/// TableReaderPassive.LoadDatas fills this with 0 at position 0, so UseCounts[3] equals
	/// UseCount3.
	/// </summary>
	public List<int> UseCounts = new List<int> ();

	public string GetPassiveName()
	{
		return Tm.Text (NameKey);
	}
}
