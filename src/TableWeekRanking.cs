/*
 * Rank band row; a rank matches when it falls from BeginRank to EndRank inclusive.
 */
using UnityEngine;

public class TableWeekRanking
{
	public int BeginRank;
	public int EndRank;
	public int RewardGold;
	public int RewardFish;
	public string IconName;
	public int MsgIndex;
}
