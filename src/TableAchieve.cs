/*
 * Holds achievement rows parsed from JSON and looks them up by Index.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableAchieve
{
	public int Index;
	public string TextKey;
	public int AchieveType;
	public int AchieveData;
	public int RewardType;
	public int RewardValue;
	public int Group;
	public int NextIndex;
	
	public RewardType GetRewardType()
	{
		// Casts the raw int without range checks, so an unknown number becomes an undefined enum
		// value.
		return (RewardType)RewardType;
	}
}


public class TableReaderAchieve : TableReader
{
	Dictionary<int, TableAchieve> hash = new Dictionary<int, TableAchieve>();
	
	public override void LoadDatas(string jsonValue)
	{
		TableAchieve[] temp = LoadDataListT<TableAchieve>(jsonValue);
		
		for(int i = 0; i < temp.Length; ++i)
		{
			// Dictionary.Add throws on a repeated Index, so duplicate rows make the load fail.
			hash.Add(temp[i].Index, temp[i]);
		}
	}
	
	public TableAchieve GetTable(int index)
	{
		// Missing indices return null instead of throwing.
		if(!hash.ContainsKey(index))
		{
			return null;
		}
		
		return hash[index];
	}
	
	
}
