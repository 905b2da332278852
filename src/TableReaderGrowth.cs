using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Indexes growth rows three ways: by league, in file order for weight lookups, and by Index.
/// Lookups assume rows are sorted by ascending Weight.
/// </summary>
public class TableReaderGrowth : TableReader
{
	private MultiSortedDictionary<int, TableGrowth> multiHash = new MultiSortedDictionary<int, TableGrowth>();
	private List<TableGrowth> dataList = new List<TableGrowth>();

	private Dictionary<int, long> leagueBound = new Dictionary<int, long>();
	private Dictionary<int, TableGrowth> dataHash = new Dictionary<int, TableGrowth>();

	public int maxLeague{ get; protected set; }

	public override void LoadDatas(string jsonValue)
	{
		TableGrowth[] tempArray = LoadDataListT<TableGrowth>(jsonValue);

		TableGrowth tempData = null;
		for (int i = 0; i < tempArray.Length; i++) {
			tempData = tempArray [i];
  
			multiHash.Add(tempData.League, tempData);
			dataList.Add(tempData);
			// Add throws on a duplicate Index, so each growth row must have a unique Index.
			dataHash.Add (tempData.Index, tempData);  // 성장표 대상(유저의 성장정보)는 index를 성장표 index로 일치시킴. Level이 아님!

			// 가중치는 각 성장표의 경계로 사용한다.
			if (leagueBound.ContainsKey(tempData.League - 1) == false) {
				// Only the first row of each league sets the bound for the league before it, so
				// league L-1 ends at league L's first Weight.
				leagueBound [tempData.League - 1] = tempData.Weight;
			}
			if (tempArray.Length - 1 == i) {
				// The last row has no following league, so its Weight becomes the bound of its own
				// league.
				leagueBound [tempData.League] = tempData.Weight;
			}

			// 현재 리그의 범위를 찾자.
			if (tempData.League > maxLeague) {
				maxLeague = tempData.League;
			}
		}
	}

	/// <summary>
	/// Returns the row whose Weight is the largest not above the given weight. With weights 0, 100,
	/// 250, a weight of 120 gives the row at 100 and 999 gives the 250 row.
	/// </summary>
	public TableGrowth GetTable(long weight)
	{
		TableGrowth upper = null;
		TableGrowth lower = null;

		// 가중치가 최소치보다 아래가 있으면 최소치의 성장표를 리턴한다.
		if(weight < dataList[0].Weight)
		{
			return dataList[0];
		}

		for (int i = 0; i < dataList.Count - 1; i++) {
			lower = dataList [i];
			upper = dataList [i + 1];

			// 현재 성장표에 도달하지 않았으면 패스
			if (lower.Weight > weight) {
				continue;
			}

			// 다음 성장표에 도달했으면 패스
			if (upper.Weight <= weight) {
				continue;
			}

			return lower;
		}

		// Weights at or above the final row fall through the loop, leaving upper as the last row.
		return upper;
	}

	public long GetLeagueMaxWeight(int league)
	{
		// Throws KeyNotFoundException for a league with no bound entry.
		long maxWeight = leagueBound [league];

		// 마지막 리그의 웨이트 도달값을 마지막 인덱스 값으로 사용합니다.
		if (league == this.maxLeague) {
			TableGrowth lastTable = dataHash [GlobalData.LEAGUE_LAST_GROWTH_INDEX];		// 맥스리그에서 마지막 성장테이블
			maxWeight = lastTable.Weight;
		}

		return maxWeight;
	}
}
