/*
 * Shows one row of the weekly ranking list. SetData fills it from AccountInfo.weekRankInfos at the
 * given index. The row's position also picks the rank mark from the week-ranking table and sets
 * the displayed rank number.
 */
using UnityEngine;

public class UIRankingsWeekItem : MonoBehaviour
{
	public UILabel lblNickname;
	public UISprite sprMark;
	public UISprite sprMedal;
	public UILabel lblRanking;
	public UILabel lblWeight;
	public UISprite sprWeightUnit;
	public int index;
	private void Awake()
	{
		this.lblNickname = Util.GetComponent<UILabel>(base.gameObject, "lbl_nickname");
		this.sprMark = Util.GetComponent<UISprite>(base.gameObject, "spr_mark");
		this.sprMedal = Util.GetComponent<UISprite>(base.gameObject, "spr_medal");
		this.lblRanking = Util.GetComponent<UILabel>(base.gameObject, "lbl_ranking");
		this.lblWeight = Util.GetComponent<UILabel>(base.gameObject, "lbl_weight");
		this.sprWeightUnit = Util.GetComponent<UISprite>(base.gameObject, "spr_unit");
	}
	private void Start()
	{
	}
	public void SetData(int index)
	{
		WeightRankInfo weightRankInfo = AccountInfo.weekRankInfos[index];
		this.index = index;
		this.lblNickname.text = weightRankInfo.nickname;
		// The table is looked up by the 1-based rank. If there is no entry for that rank, the mark
		// sprite keeps whatever name it already had.
		TableWeekRanking tableWeekRanking = TableManager.GetTableWeekRanking(index + 1);
		if (tableWeekRanking != null)
		{
			this.sprMark.spriteName = tableWeekRanking.IconName;
		}
		// The medal depends on the entry's killCount, not on its rank.
		this.sprMedal.spriteName = TableManager.GetMedalIconName(weightRankInfo.killCount);
		this.lblRanking.text = (index + 1).ToString();
		int unitIndex = 0;
		float unitValue = 0f;
		Util.GetWeightUnit(weightRankInfo.weight, ref unitIndex, ref unitValue);
		this.sprWeightUnit.spriteName = Defines.sprWeights[unitIndex];
		// Shows the weight as a unit sprite plus a value with two decimals, for example "3.25".
		this.lblWeight.text = string.Format("{0:0.00}", unitValue);
	}
}
