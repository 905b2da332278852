/*
 * Shows a seven-day attendance reward board. Awake gathers the day label, reward label and two
 * check sprites of each day slot into holders, finding them by path with a one-based day number.
 * RefreshUI runs on every show: it fills in the event date range and each day's texts from the
 * account data, and marks the days already attended. Both the back panel and the OK button close
 * the panel.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plain holder for one day slot's widgets; it is not a component.
/// </summary>
public class UIAttendanceItem {
	public UILabel lblDay, lblReward;
	public UISprite sprCheck, sprCheckAni;
}

public class UIAttendance : MonoBehaviour {
	UILabel lblEventDate;

	List<UIAttendanceItem> rewardItemUIs = new List<UIAttendanceItem>();
	/// <summary>
	/// Number of day slots looked up in Awake. RefreshUI indexes these slots by position in the
	/// account's reward list, so each reward needs a slot here.
	/// </summary>
	int rewardDays = 7;

	void Awake() {
		// 닫기 버튼
		GameObject goBack = Util.FindGameObject(gameObject, "back_pannel/background_close");
		UIEventListener.Get(goBack).onClick = OnClose;

		goBack = Util.FindGameObject(gameObject, "back_ground/btn_ok");
		UIEventListener.Get(goBack).onClick = OnClose;

		for( int i=0; i<rewardDays; i++ ) {
			var item = new UIAttendanceItem();
			item.lblDay = Util.GetComponent<UILabel>(gameObject, string.Format("back_ground/days/spr_day_{0}/lbl_day", i+1) );
			item.lblReward = Util.GetComponent<UILabel>(gameObject, string.Format("back_ground/days/spr_day_{0}/lbl_reward", i+1) );
			item.sprCheck = Util.GetComponent<UISprite>(gameObject, string.Format("back_ground/days/spr_day_{0}/spr_check", i+1) );
			item.sprCheckAni = Util.GetComponent<UISprite>(gameObject, string.Format("back_ground/days/spr_day_{0}/spr_check_ani", i+1) );

			rewardItemUIs.Add(item);
		}
		
		lblEventDate = Util.GetComponent<UILabel>(gameObject, "back_ground/spr_event_date/Label");
	}
	
	private void OnShow() {
		RefreshUI();
	}

	private void OnHide() {
		
	}
	
	public void RefreshUI() {
		// The start and end dates are passed to the localized format as month/day text.
		lblEventDate.text = string.Format( Tm.Text("T_UI_ATTENDANCE_EVENT"), AccountInfo.attendanceBegin.ToString("MM/dd"), AccountInfo.attendanceEnd.ToString("MM/dd") );

		for( int i=0; i<AccountInfo.attendanceRewards.Count; i++ ) {
			var itemUI = rewardItemUIs[i];

			itemUI.lblDay.text = string.Format( Tm.Text("T_UI_ATTENDANCE_DAY"), i + 1 );
			itemUI.lblReward.text = string.Format( Tm.Text("T_UI_ATTENDANCE_REWARD_MONEY"), AccountInfo.attendanceRewards[i] );

			// With attendanceCount 3, days 1 and 2 get the static check, day 3 gets the animated
			// check, and later days get none. With a count of 0, no day is marked.
			if( i < AccountInfo.attendanceCount - 1 ) {
				itemUI.sprCheck.gameObject.SetActive(true);
				itemUI.sprCheckAni.gameObject.SetActive(false);
			}
			else if( i == AccountInfo.attendanceCount - 1) {
				itemUI.sprCheck.gameObject.SetActive(false);
				itemUI.sprCheckAni.gameObject.SetActive(true);
			}
			else {
				itemUI.sprCheck.gameObject.SetActive(false);
				itemUI.sprCheckAni.gameObject.SetActive(false);
			}
		}
	}
	
	void OnClose(GameObject go) {
		TSingleton<UIManager>.Instance.attendance.BeginHidingDirection();
	}
}
