/*
 * Loads reward rows and indexes them two ways: grouped under their Stats value in multiHash, and
 * keyed singly by Index. GetTable first snaps a stat to a stat bound with FindStatBound. It then
 * scans that bound's group for the first row of the requested weight type whose boundWeight is
 * above the weight.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TableReaderRewardByWeight : TableReader {

	private MultiSortedDictionary<int, TableRewardByWeight> multiHash = new MultiSortedDictionary<int, TableRewardByWeight> ();
	private Dictionary<int, TableRewardByWeight> hash = new Dictionary<int, TableRewardByWeight> ();	// 인덱스를 통해 한번에 찾기 위해

	/// <summary>
	/// Each distinct Stats of EarnWeight rows, in first-seen order; FindStatBound relies on this
	/// being ascending.
	/// </summary>
	private List<int> statEarnWeightBound = new List<int>();	// 각 스탯 구간들

	public override void LoadDatas(string jsonValue)
	{
		TableRewardByWeight[] tempArray = LoadDataListT<TableRewardByWeight>(jsonValue);

		TableRewardByWeight tempData = null;
		for (int i = 0; i < tempArray.Length; i++) {
			tempData = tempArray [i];

			multiHash.Add (tempData.Stats, tempArray[i]);
			hash.Add (tempData.Index, tempData);

			// 범위있는 데이터의 구간을 찾아냄
			if (tempData.weightType == WeightType.EarnWeight) {
				if (statEarnWeightBound.Contains (tempData.Stats) == false) {
					statEarnWeightBound.Add (tempData.Stats);
				}
			}
		}
	}

	public int FindStatBound(WeightType weightType, int stat)
	{
		List<int> targetStatList = null;
		if (weightType == WeightType.EarnWeight) {
			targetStatList = statEarnWeightBound;
		}

		// Weight types other than EarnWeight have no bound list, so they get -1 and GetTable
		// returns null.
		if (targetStatList == null)
			return -1;

		// Returns the first bound not below stat: with bounds 10, 20, 30, stat 15 gives 20, stat 5
		// gives 10, and stat 40 falls through to 30.
		for (int i = 0; i < targetStatList.Count; i++) { 
			if (stat <= targetStatList [i]) {
				return targetStatList [i];
			}
		}

		if (targetStatList.Count <= 0)
			return -1;

		return targetStatList [targetStatList.Count - 1];
	}

	public TableRewardByWeight GetTable(WeightType weightType, int stat, float weight)
	{
		int statBound = FindStatBound (weightType, stat);
		if(statBound <  0)
			return null;

		List<TableRewardByWeight> list = multiHash [statBound];
		if (list == null) {
			return null;
		}

		// Rows are scanned in load order, so each weight type's rows must be in ascending
		// boundWeight.
		for (int i = 0; i < list.Count; i++) {
			
			// 가중치 타입이 다르면 패스
			if (list [i].weightType != weightType) {
				continue;
			}

			// 웨이트 타입이 같은데 찾는 값이 현재 구간 값보다 작으면 리턴. 이런케이스는 거의 존재할수 없지만...
			if (weight < list[i].boundWeight) {
				return list [i];
			}
		}

		// 다음 스탯이 존재하지 않으면 현재 데이터 리턴.
		if (list.Count <= 0) {
			return null;
		}

		// When no row's boundWeight exceeds weight, the group's last row is returned, e.g. weight
		// 900 gives the 500 row.
		return list[list.Count - 1];
	}

	public TableRewardByWeight GetTable(int index)
	{
		// An unknown index returns null instead of throwing.
		if (!hash.ContainsKey(index)) {
			return null;
		}

		return hash [index];
	}
}
