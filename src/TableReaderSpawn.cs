/*
 * Loads spawn rows grouped under their Index field, so several rows can share one Index. GetTable
 * returns the whole group for an index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TableReaderSpawn : TableReader {

	private MultiSortedDictionary<int, TableSpawn> multiHash = new MultiSortedDictionary<int, TableSpawn> ();

	public override void LoadDatas(string jsonValue)
	{
		TableSpawn[] tempArray = LoadDataListT<TableSpawn>(jsonValue);

		TableSpawn tempData = null;
		for (int i = 0; i < tempArray.Length; i++) {
			tempData = tempArray [i];

			multiHash.Add (tempData.Index, tempData);
		}
	}

	/// <summary>
	/// growthIndex is matched against TableSpawn.Index, and the result is every row stored under
	/// that value.
	/// </summary>
	public List<TableSpawn> GetTable(int growthIndex)
	{
		return multiHash [growthIndex];
	}
}
