/*
 * Drives a two-tab record panel, with a revenge list and a mail list, each shown through a
 * CUIListView with count and row callbacks reading AccountInfo collections. Awake hooks up the
 * close and tab buttons. OnShow installs the callbacks and opens the revenge tab. Switching to the
 * mail tab is rate-limited: within the request interval it shows the cached mail, otherwise it
 * only sends a new mail-list request.
 */
using System;
using UnityEngine;

public class UIRecord : MonoBehaviour
{
	public enum RecordTabType
	{
		None,
		Revenge,
		Mail
	}
	/// <summary>
	/// Set at the start of every RefreshUI call; it stays None until the first call.
	/// </summary>
	public UIRecord.RecordTabType recordTabType;
	public CUIListView revengeListView;
	public CUIListView mailListView;
	public UILabel lblRevenge;
	public UILabel lblMail;
	private void Awake()
	{
		GameObject go = Util.FindGameObject(base.gameObject, "background_close");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnClose);
		go = Util.FindGameObject(base.gameObject, "btn_close");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnClose);
		go = Util.FindGameObject(base.gameObject, "btn_revenge");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnRevenge);
		this.lblRevenge = Util.GetComponent<UILabel>(go, "lbl_text");
		go = Util.FindGameObject(base.gameObject, "btn_mail");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnMail);
		this.lblMail = Util.GetComponent<UILabel>(go, "lbl_text");
	}
	private void OnShow()
	{
		AccountInfo.RefreshFriendRankingMe();
		// The callbacks must be set before RefreshUI below calls Init on the revenge list.
		this.revengeListView.OnUpdateItem = new Action<int, GameObject>(this.OnUpdateItemRevenge);
		this.revengeListView.OnGetItemCount = new Func<int>(this.OnGetItemCountRevenge);
		this.mailListView.OnUpdateItem = new Action<int, GameObject>(this.OnUpdateItemMail);
		this.mailListView.OnGetItemCount = new Func<int>(this.OnGetItemCountMail);
		this.RefreshUI(UIRecord.RecordTabType.Revenge);
	}
	public void RefreshUI(UIRecord.RecordTabType tabType)
	{
		this.recordTabType = tabType;
		if (tabType == UIRecord.RecordTabType.Revenge)
		{
			this.lblRevenge.color = new Color(1f, 0.7607843f, 0f);
			this.lblMail.color = Color.white;
			// Only the selected tab's list container and template item stay active, and only that
			// list is re-initialized.
			this.revengeListView.m_ItemList.SetActive(true);
			this.revengeListView.m_Item.SetActive(true);
			this.mailListView.m_ItemList.SetActive(false);
			this.mailListView.m_Item.SetActive(false);
			this.revengeListView.Init();
		}
		else
		{
			this.lblRevenge.color = Color.white;
			this.lblMail.color = new Color(1f, 0.7607843f, 0f);
			this.revengeListView.m_ItemList.SetActive(false);
			this.revengeListView.m_Item.SetActive(false);
			this.mailListView.m_ItemList.SetActive(true);
			this.mailListView.m_Item.SetActive(true);
			this.mailListView.Init();
		}
	}
	public void OnUpdateItemRevenge(int index, GameObject go)
	{
		// Indexes at or past the current revengeInfos count are ignored, which also covers an
		// empty list.
		if (index >= this.OnGetItemCountRevenge())
		{
			return;
		}
		UIRecordRevengeItem component = go.GetComponent<UIRecordRevengeItem>();
		component.SetData(index);
	}
	public int OnGetItemCountRevenge()
	{
		return AccountInfo.revengeInfos.Count;
	}
	public void OnUpdateItemMail(int index, GameObject go)
	{
		// The same guard for mail, using mailInfos.Count.
		if (index >= this.OnGetItemCountMail())
		{
			return;
		}
		UIRecordMailItem component = go.GetComponent<UIRecordMailItem>();
		component.SetData(index);
	}
	public int OnGetItemCountMail()
	{
		return AccountInfo.mailInfos.Count;
	}
	private void OnClose(GameObject go)
	{
		TSingleton<UIManager>.Instance.record.BeginHidingDirection();
	}
	private void OnRevenge(GameObject go)
	{
		this.RefreshUI(UIRecord.RecordTabType.Revenge);
	}
	private void OnMail(GameObject go)
	{
		// If a request was sent less than mailReqInterval seconds ago, the tab opens on the cached
		// mail. Otherwise a mail-list request is sent, the time is recorded, and this method does
		// not switch tabs. For example, with an interval of 10 and a last request at 100, a click
		// at 105 opens the cached mail, while a click at 112 sends a new request.
		if (Time.time - Defines.lastReqMail < Defines.mailReqInterval)
		{
			this.RefreshUI(UIRecord.RecordTabType.Mail);
		}
		else
		{
			TMnSingleton<NetworkManager>.Instance.Send_MailList();
			Defines.lastReqMail = Time.time;
		}
	}
}
