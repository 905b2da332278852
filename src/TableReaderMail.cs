/*
 * Loads mail rows keyed by their lowercase index field and looks them up by that key.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableReaderMail : TableReader {

	private Dictionary<int, TableMail> hash = new Dictionary<int, TableMail>();

	public override void LoadDatas(string jsonValue)
	{
		TableMail[] tempArray = LoadDataListT<TableMail>(jsonValue);

		TableMail tempData = null;
		for (int i = 0; i < tempArray.Length; i++) {
			tempData = tempArray [i];

			// A repeated index throws from Dictionary.Add and stops the load.
			hash.Add(tempData.index, tempData);  	
		}
	}

	public TableMail GetTable(int index)
	{
		TableMail tempData = null;

		// TryGetValue leaves tempData null on a miss, so unknown indices return null.
		hash.TryGetValue (index, out tempData);

		return tempData;
	}
}
