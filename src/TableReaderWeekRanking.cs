using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reward bands kept in file order.
/// </summary>
public class TableReaderWeekRanking : TableReader
{
	private List<TableWeekRanking> dataList = new List<TableWeekRanking> ();

	public override void LoadDatas(string jsonValue)
	{
		TableWeekRanking[] tempArray = LoadDataListT<TableWeekRanking>(jsonValue);

		TableWeekRanking tempData = null;
		for (int i = 0; i < tempArray.Length; i++) {
			tempData = tempArray [i];

			dataList.Add(tempData);
		}
	}

	/// <summary>
	/// A rank that no band holds gets the last band, and an empty list gives null.
	/// </summary>
	public TableWeekRanking GetTable(int rank)
	{
		TableWeekRanking tempData = null;

		for (int i = 0; i < dataList.Count; i++) {
			tempData = dataList [i];

			// 해당 범위가 나임.
			if (rank >= tempData.BeginRank && rank <= tempData.EndRank) {
				return tempData;
			}
		}

		return tempData;
	}
}
