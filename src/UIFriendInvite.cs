/*
 * Friend invite popup. OnShow binds the list view callbacks and starts a once-per-second gauge
 * refresh, which OnHide stops. As rows near the end of what has been fetched, more invitable
 * friends are requested in pages of 15.
 */
using UnityEngine;
using System.Collections;

public class UIFriendInvite : MonoBehaviour {
	public CUIListView listView;
	UISprite sprGauge;
	UILabel uiGaugeCount;

	Coroutine coroutine;

	void Awake() {
		GameObject go = Util.FindGameObject(gameObject, "btn_close");
		UIEventListener.Get(go).onClick = OnClose;
		sprGauge = Util.GetComponent<UISprite>(gameObject, "gauge/spr_cover");
		uiGaugeCount = Util.GetComponent<UILabel>(gameObject, "gauge/lbl_count");
	}
	
	void Start()
	{
	}

	void OnShow()
	{
		listView.OnUpdateItem = OnUpdateItem;
		listView.OnGetItemCount = OnGetItemCount;
		listView.Init();
		
		if (coroutine != null) {
			StopCoroutine(coroutine);
		}
		coroutine = StartCoroutine(UpdateUIProc());
	}
	
	void OnHide()
	{
		if (coroutine != null) {
			StopCoroutine(coroutine);
		}

		// tutorial
		if (!LocalInfo.HasWatchedTutorial) {
			TSingleton<UIManager>.Instance.help.Show();
		}
	}

	/// <summary>
	/// count starts at -1, so the first pass always draws. Later passes redraw only when the invite
	/// count changes.
	/// </summary>
	IEnumerator UpdateUIProc() {
		int count = -1;
		while (true) {
			if (count != AccountInfo.kakaoFriendInviteCount) {
				count = AccountInfo.kakaoFriendInviteCount;
				sprGauge.fillAmount = (float)count / (float)GlobalData.KAKAO_FRIEND_INVITE_MAX;
				uiGaugeCount.text = string.Format(Tm.Text("T_UI_FRIEND_INVITE_COUNT"), count, GlobalData.KAKAO_FRIEND_INVITE_MAX);
			}

			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Rows past the friend count are deactivated. A row within 4 of the last fetched index
	/// triggers a fetch when none is running and fetching is not finished; with a last index of 15,
	/// row 11 requests 15 more starting at 15.
	/// </summary>
	public void OnUpdateItem(int index, GameObject go) {
		if (index >= OnGetItemCount()) {
			go.SetActive(false);
			return;
		}
		
		UIFriendInviteItem item = go.GetComponent<UIFriendInviteItem>();
		item.SetData(index);

		if (!AccountInfo.isDoneInvitableFriendsGetting && !AccountInfo.invitableFriends_Reading && index >= AccountInfo.invitableFriends_LastIndex - 4) {
			TMnSingleton<MnPlatformManager>.Instance.RequestKakaoInvitableFriends(false, AccountInfo.invitableFriends_LastIndex, 15);
		}
	}

	public int OnGetItemCount()
	{
		return AccountInfo.invitableFriends.Count;
	}
	
	void  OnClose(GameObject go) {
		TSingleton<UIManager>.Instance.friendInvite.BeginHidingDirection();
	}

	public void RefreshUI() {
		listView.Refresh();
	}
}
