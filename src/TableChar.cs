/*
 * Holds character rows parsed from JSON. The reader keeps every row by Index. Rows whose pawnType
 * is Monster and whose openType is not DontShow also go into a flat list and into lists keyed by
 * Group. GetGroupList copies the group keys once on its first call and keeps that copy, so it
 * reflects only rows loaded before then.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableChar
{
	public int Index;
	
	public string NameKey;
	public string DescKey;
	public int Level;
	public int pawnType;
	public int NpcBattleType;
	public string IconName;
	public string Resource;
	public string FxTail;
	public int openType;
	public int SellingGold;

	
	public float Scale;
	public long Weight;
	public long RewardWeight;			// 처치했을때 보상 획득하는 무게
	public float Growth;
	public int ShieldCount;
	
	public float Speed;
	public float Acceleration;
	public float AccelerationInterval;
	public float DecelerationTime;
	public float TurningSpeed;
	public float TurningAcceleration;
	public float RewardGrowth;
	public float RushDistance;
	public float RushMoreTime;
	public float RushAngle;
	public float RushSpeedRate;
	public float RushAcceleration;
	public float RushDecelerationTime;
	public float RushInterval;
	public float RushSpeedMax;
	
	public float PatrolInterval;
	public float PatrolDistanceMin;
	public float PatrolDistanceMax;
	public float AlertRange;
	public float AlertRangeOut;
	public float AlertSight;
	public int AlertReaction;
	public float EscapeSpeed;
	public float EscapeAngle;
	public int Puffup;
	public int Hiding;
	
	public int NaturalSkill1;
	public int NaturalSkill2;
	
	public int Grade;
	
	public int Group;
	
	public string GetCharName()
	{
		return Tm.Text(NameKey);
	}
	public string GetCharDesc()
	{
		return Tm.Text(DescKey);
	}
}

/// <summary>
/// Keeps every character by Index, plus grouped lists of NPCs whose openType is not DontShow.
/// </summary>
public class TableReaderChar : TableReader
{
	Dictionary<int, TableChar> hash = new Dictionary<int, TableChar>();
	/// <summary>
	/// One Group key holds several rows; GetListByGroup returns the list stored under that key.
	/// </summary>
	MultiSortedDictionary<int, TableChar> multiGroup = new MultiSortedDictionary<int, TableChar>();
	List<int> groupList;
	
	List<TableChar> playerList = new List<TableChar>();
	
	public override void LoadDatas (string jsonValue)
	{
		TableChar[] temp = LoadDataListT<TableChar>(jsonValue);
		
		for(int i = 0; i < temp.Length; ++i)
		{
			// A repeated Index throws here, before the row is grouped.
			hash.Add(temp[i].Index, temp[i]);
			
			// Rows of other pawn types, or marked DontShow, are reachable only through GetTable.
			if(temp[i].pawnType == (int)PawnType.Monster &&
			   temp[i].openType != (int)CharOpenType.DontShow)
			{
				playerList.Add(temp[i]);
				multiGroup.Add(temp[i].Group, temp[i]);
			}
		}
	}
	
	public TableChar GetTable(int index)
	{
		if(!hash.ContainsKey(index))
		{
			return null;
		}
		
		return hash[index];
	}
	
	public List<TableChar> GetListByGroup(int group)
	{
		// A group with no qualifying rows returns null rather than an empty list.
		if(!multiGroup.ContainsKey(group))
		{
			return null;
		}
		
		return multiGroup[group];
	}
	
	public List<int> GetGroupList()
	{
		if(groupList == null)
		{
			// Built once from the group keys and reused on later calls.
			groupList = new List<int>(multiGroup.keys);
		}
		
		return groupList;
	}
}
