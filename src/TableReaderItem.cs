/*
 * Loads item rows from JSON into a dictionary keyed by Index and looks rows up by that key.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableReaderItem : TableReader
{
	private Dictionary<int, TableItem> hash = new Dictionary<int, TableItem> ();

	public override void LoadDatas(string jsonValue)
	{
		TableItem[] tempArray = LoadDataListT<TableItem>(jsonValue);

		for (int i = 0; i < tempArray.Length; i++) {

			// Dictionary.Add throws on a repeated Index, so item indices must be unique.
			hash.Add (tempArray [i].Index, tempArray [i]);
		}
	}

	public TableItem GetTable(int index)
	{
		// An unknown index returns null instead of throwing.
		if (hash.ContainsKey (index) == false) {
			return null;
		}

		return hash [index];
	}
}
