/*
 * Loads medal tiers in file order and maps a kill count to the tier whose KillBound range holds
 * it. GetTable walks adjacent pairs of dataList, so rows must be in ascending KillBound order.
 * maxMedal tracks the largest Index seen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TableReaderMedal : TableReader {

	private Dictionary<int, TableMedal> dataHash = new Dictionary<int, TableMedal> ();
	private List<TableMedal> dataList = new List<TableMedal> ();
	public int maxMedal { get; protected set; }

	public override void LoadDatas(string jsonValue)
	{
		TableMedal[] tempArray = LoadDataListT<TableMedal>(jsonValue);

		TableMedal tempData = null;
		for (int i = 0; i < tempArray.Length; i++) {
			tempData = tempArray [i];

			dataList.Add (tempData);
			dataHash.Add (tempData.Index, tempData);

			if (tempData.Index > maxMedal) {
				maxMedal = tempData.Index;
			}
		}
	}

	public TableMedal GetTable(long killCount)
	{
		TableMedal upper = null;
		TableMedal lower = null;

		// With bounds 0, 10, 50: killCount 5 returns the first tier, 30 returns the second, and 70
		// falls through to the last.
		for (int i = 0; i < dataList.Count - 1; i++) {
			lower = dataList [i];
			upper = dataList [i + 1];

			// A count below the first bound returns null at i = 0.
			if (lower.KillBound > killCount) {
				return null;
			}

			if (upper.KillBound <= killCount) {
				continue;
			}

			return lower;
		}

		// Counts from the last bound up end here with the last tier; a table with one row returns null.
		return upper;
	}
}
