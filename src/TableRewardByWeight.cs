/*
 * Reward row; Stats groups rows and boundWeight sets each row's upper weight limit.
 */
using UnityEngine;

public class TableRewardByWeight
{
	public int Index;
	public int Stats;
	public WeightType weightType;
	public long boundWeight;
	public RewardType rewardType;
	public int reward;
}
