/*
 * Loads passive rows and drops those whose Use is 0. The rest are kept both in load order and
 * keyed by Index. Each kept row gets its UseCounts list built from its ten UseCount fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableReaderPassive : TableReader
{
	private List<TablePassive> list = new List<TablePassive> ();
	private Dictionary<int, TablePassive> hash = new Dictionary<int, TablePassive> ();

	public override void LoadDatas(string jsonValue)
	{
		TablePassive[] tempArray = LoadDataListT<TablePassive>(jsonValue);

		TablePassive tempData = null;
		for (int i = 0; i < tempArray.Length; i++) {
			tempData = tempArray [i];
			// Skipped rows are absent from both list and hash, so GetCount and GetTable never see
			// them.
			if (tempData.Use == 0)
				continue;
			hash.Add (tempData.Index, tempData);
			list.Add (tempData);
			// The leading 0 makes UseCounts 1-based: UseCounts[n] holds UseCountn, and the list
			// ends up with 11 entries.
			tempData.UseCounts.Add (0);
			tempData.UseCounts.Add (tempData.UseCount1);
			tempData.UseCounts.Add (tempData.UseCount2);
			tempData.UseCounts.Add (tempData.UseCount3);
			tempData.UseCounts.Add (tempData.UseCount4);
			tempData.UseCounts.Add (tempData.UseCount5);
			tempData.UseCounts.Add (tempData.UseCount6);
			tempData.UseCounts.Add (tempData.UseCount7);
			tempData.UseCounts.Add (tempData.UseCount8);
			tempData.UseCounts.Add (tempData.UseCount9);
			tempData.UseCounts.Add (tempData.UseCount10);
		}
	}

	/// <summary>
	/// Counts only kept rows; list holds the same rows, so this is also list's length.
	/// </summary>
	public int GetCount()
	{
		return hash.Count;
	}

	public TablePassive GetTableByArray(int arrayIndex)
	{
		// arrayIndex is a position in load order, 0 to GetCount() - 1; outside that range the List
		// indexer throws.
		return list[arrayIndex];
	}

	public TablePassive GetTable(int index)
	{
		if (hash.ContainsKey (index) == false) {
			return null;
		}

		return hash [index];
	}
}
