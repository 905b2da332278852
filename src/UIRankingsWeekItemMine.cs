/*
 * Shows the player's own weekly row from AccountInfo: the nickname, the rank with thousands
 * separators from GetCommaString, and the weight from pawnInfo.weightStack, split into a unit
 * sprite and a two-decimal value. UIRankings calls Refresh each time the weekly tab opens.
 */
using UnityEngine;

public class UIRankingsWeekItemMine : MonoBehaviour
{
	public UILabel lblNickname;
	public UISprite sprMark;
	public UILabel lblRanking;
	public UILabel lblWeight;
	public UISprite sprWeightUnit;
	private void Awake()
	{
		this.lblNickname = Util.GetComponent<UILabel>(base.gameObject, "lbl_nickname");
		this.sprMark = Util.GetComponent<UISprite>(base.gameObject, "spr_mark");
		this.lblRanking = Util.GetComponent<UILabel>(base.gameObject, "lbl_ranking");
		this.lblWeight = Util.GetComponent<UILabel>(base.gameObject, "lbl_weight");
		this.sprWeightUnit = Util.GetComponent<UISprite>(base.gameObject, "spr_unit");
	}
	private void Start()
	{
	}
	public void Refresh()
	{
		this.lblNickname.text = AccountInfo.nickname;
		string commaString = Util.GetCommaString(AccountInfo.myRank);
		this.lblRanking.text = commaString;
		int index = 0;
		float value = 0f;
		// Uses the pawn's weightStack, the same field the friend rows use, not a weekly-ranking
		// entry.
		Util.GetWeightUnit(AccountInfo.pawnInfo.weightStack, ref index, ref value);
		this.sprWeightUnit.spriteName = Defines.sprWeights[index];
		this.lblWeight.text = string.Format("{0:0.00}", value);
	}
}
