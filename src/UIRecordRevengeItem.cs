/*
 * Shows one row of the revenge list. SetData fills in the league icon, the nickname and the time
 * since the attack, measured against server time, and picks which invade button to show. OnInvade
 * checks the conditions again at click time before sending a revenge invasion and hiding the
 * record panel.
 */
using System;
using UnityEngine;

public class UIRecordRevengeItem : MonoBehaviour
{
	public GameObject goBtnEnable;
	public GameObject goBtnDisable;
	public UILabel lblGold;
	public int index;
	private void Awake()
	{
		this.goBtnEnable = Util.FindGameObject(base.gameObject, "spr_invade");
		this.goBtnDisable = Util.FindGameObject(base.gameObject, "spr_invade_disable");
		this.lblGold = Util.GetComponent<UILabel>(this.goBtnEnable, "lbl_gold");
		// The revenge cost is written once, on the enabled button's label.
		this.lblGold.text = GlobalData.REVENGE_USE_GOLD.ToString();
	}
	private void Start()
	{
	}
	private void OnInvade(GameObject go)
	{
		RevengeInfo revengeInfo = AccountInfo.revengeInfos[this.index];
		if (revengeInfo == null)
		{
			return;
		}
		if (AccountInfo.dead)
		{
			UIManager.Verify(Tm.Text("T_UI_CANT_GO_COZ_DEAD"), null, false);
			return;
		}
		// Returns silently for the player's own entry or when gold is below REVENGE_USE_GOLD; no
		// message is shown.
		if (AccountInfo.uniqueID == revengeInfo.uniqueID)
		{
			return;
		}
		if (AccountInfo.gold < GlobalData.REVENGE_USE_GOLD)
		{
			return;
		}
		// Passes the entry's date, while friend invasions pass DateTime.Now.
		TMnSingleton<NetworkManager>.Instance.Send_Invade(BattleType.Revenge, revengeInfo.uniqueID, revengeInfo.date);
		TSingleton<UIManager>.Instance.record.Hide(null);
	}
	public void SetData(int index)
	{
		this.index = index;
		RevengeInfo revengeInfo = AccountInfo.revengeInfos[index];
		UILabel label = null;
		UISprite sprLeague = null;
		// The click handler is assigned rather than added, so calling SetData again does not stack
		// handlers.
		UIEventListener.Get(this.goBtnEnable).onClick = new UIEventListener.VoidDelegate(this.OnInvade);
		sprLeague = Util.GetComponent<UISprite>(base.gameObject, "spr_league");
		sprLeague.spriteName = string.Format("icon_league{0}", revengeInfo.league);
		label = Util.GetComponent<UILabel>(base.gameObject, "lbl_nickname");
		label.text = revengeInfo.nickname;
		label = Util.GetComponent<UILabel>(base.gameObject, "lbl_date");
		TimeSpan timeSpan = AccountInfo.ServerNow - revengeInfo.date;
		// Elapsed time is shown in buckets. For example, 1 day 3 h 20 m uses the day-hour-minute
		// text, 2 h 5 m uses hour-minute, and 45 m uses minutes only. Hours and Minutes are
		// components of the time span, not totals.
		if (timeSpan.TotalDays >= 1.0)
		{
			label.text = string.Format(Tm.Text("T_UI_REVENGE_DHM_AGO"), timeSpan.Days, timeSpan.Hours, timeSpan.Minutes);
		}
		else if (timeSpan.TotalHours >= 1.0)
		{
			label.text = string.Format(Tm.Text("T_UI_REVENGE_HM_AGO"), timeSpan.Hours, timeSpan.Minutes);
		}
		else
		{
			label.text = string.Format(Tm.Text("T_UI_REVENGE_M_AGO"), timeSpan.Minutes);
		}
		// An entry that has logged out shows neither button, one in a different league shows the
		// disabled button, and otherwise the active invade button is shown.
		if (revengeInfo.logout)
		{
			this.goBtnEnable.SetActive(false);
			this.goBtnDisable.SetActive(false);
		}
		else if (revengeInfo.league != AccountInfo.pawnInfo.league)
		{
			this.goBtnEnable.SetActive(false);
			this.goBtnDisable.SetActive(true);
		}
		else
		{
			this.goBtnEnable.SetActive(true);
			this.goBtnDisable.SetActive(false);
		}
	}
}
