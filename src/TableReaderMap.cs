/*
 * Loads map rows keyed by Index and returns them by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableReaderMap : TableReader
{
	private Dictionary<int, TableMap> hash = new Dictionary<int, TableMap> ();

	public override void LoadDatas(string jsonValue)
	{
		TableMap[] tempArray = LoadDataListT<TableMap>(jsonValue);

		for (int i = 0; i < tempArray.Length; i++) {

			hash.Add (tempArray [i].Index, tempArray [i]);
		}
	}

	public TableMap GetTable(int index)
	{
		// An unknown index throws KeyNotFoundException rather than returning null.
		return hash[index];
	}
}
