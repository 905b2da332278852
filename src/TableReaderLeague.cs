/*
 * Loads league rows keyed by Index and returns them by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableReaderLeague : TableReader
{
	private Dictionary<int, TableLeague> hash = new Dictionary<int, TableLeague> ();

	public override void LoadDatas(string jsonValue)
	{
		TableLeague[] tempArray = LoadDataListT<TableLeague>(jsonValue);

		for (int i = 0; i < tempArray.Length; i++) {

			hash.Add (tempArray [i].Index, tempArray [i]);
		}
	}

	public TableLeague GetTable(int index)
	{
		// An unknown index throws KeyNotFoundException rather than returning null.
		return hash[index];
	}
}
