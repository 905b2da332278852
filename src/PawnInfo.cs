/*
 * Holds one pawn's stats, weight and passives, and resolves its character table row and league
 * through TableManager. Set fills every field except weightWeek and weightStack, looking up
 * tblChar from tableIndex and league from weight. Clone builds a copy through Set, giving it its
 * own passives dictionary, and then copies the two remaining weights. SetCharTableIndex keeps
 * tblChar in step with a new index.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PawnInfo : System.ICloneable
{
	public PawnType pawnType
	{
		get;
		protected set;	
	}
	public int tableIndex
	{
		get;
		protected set;			
	}
	public int level
	{
		get;
		set;
	}
	public int statTotal
	{
		get;
		set;
	}
	public int statLeftPoint
	{
		get;
		set;
	}
	public int statSpeedPoint
	{
		get;
		set;
	}
	public int statAgilityPoint
	{
		get;
		set;
	}
	public int statGrowthPoint
	{
		get;
		set;
	}
	public long weight
	{
		get;
		set;
	}
	public long weightMax
	{
		get;
		set;		
	}
	public long weightWeek
	{
		get;
		set;		
	}	
	public long weightStack
	{
		get;
		set;
	}
	/// <summary>
	/// Set stores the caller's dictionary as is, while Clone copies it, so a clone's passives
	/// change independently of the source's.
	/// </summary>
	public Dictionary<int, int> passives
	{
		get;
		set;
	}	
	
	public Team team
	{
		get;
		protected set;		
	}
	
	public TableChar tblChar
	{
		get;
		protected set;
	}	
	/// <summary>
	/// Computed from weight only in Set, so assigning weight afterwards leaves league unchanged.
	/// </summary>
	public int league
	{
		get;
		set;	
	}
	
	public PawnInfo()
	{

	}

	public void Set(PawnType pawnType, int tableIndex, int level, int statTotal, int statLeftPoint, int statSpeedPoint, int statAgilityPoint, int statGrowthPoint, 
        long weight, long weightMax, Dictionary<int, int> passives, Team team)
	{
		this.pawnType = pawnType;
		this.tableIndex = tableIndex;
		this.level = level;
		this.statTotal = statTotal;
		this.statLeftPoint = statLeftPoint;
		this.statSpeedPoint = statSpeedPoint;
		this.statAgilityPoint = statAgilityPoint;
		this.statGrowthPoint = statGrowthPoint;		
		this.weight = weight;
		this.weightMax = weightMax;
		this.passives = passives;
		this.team = team;
		this.tblChar = TableManager.GetTableChar(this.tableIndex);
		this.league = TableManager.GetLeague(weight);
	}

	public object Clone()
	{
		PawnInfo info = new PawnInfo();
		// A null passives makes this copy throw ArgumentNullException.
		Dictionary<int, int> cloneDict = new Dictionary<int, int>(this.passives);
		info.Set(this.pawnType, this.tableIndex, this.level, this.statTotal, this.statLeftPoint, this.statSpeedPoint, 
			this.statAgilityPoint, this.statGrowthPoint, this.weight, this.weightMax, cloneDict, this.team);
		
		info.weightWeek = this.weightWeek;
		info.weightStack = this.weightStack;
		return info;
	}
	
	public void SetCharTableIndex(int index)
	{
		this.tableIndex = index;
		this.tblChar = TableManager.GetTableChar(this.tableIndex);
	}
}
