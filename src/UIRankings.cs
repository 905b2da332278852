/*
 * Drives a two-tab rankings panel, with a weekly list and a friend list, each shown through a
 * CUIListView that pulls its row count and row contents from callbacks reading AccountInfo
 * collections. Awake finds the child objects by name and hooks up the buttons. OnShow refreshes
 * the player's friend-ranking entry, installs the list callbacks and opens the weekly tab.
 * RefreshUI switches which list, backdrop and own-rank row are visible and calls Init on the
 * chosen list, so the callbacks must already be set. Each row object receives only an index and
 * reads its own data from AccountInfo.
 */
using System;
using UnityEngine;

public class UIRankings : MonoBehaviour
{
	public enum RankingTabType
	{
		Week,
		Friend
	}
	public GameObject goBackWeek;
	public GameObject goBackFriend;
	public CUIListView weekListView;
	public CUIListView friendListView;
	public UIButton btnRefresh;
	/// <summary>
	/// Row showing the player's own weekly standing; on the weekly tab it is visible only while the
	/// ranking state is Playing, and it is always hidden on the friend tab.
	/// </summary>
	private UIRankingsWeekItemMine weekItemMine;
	public UILabel lblWeekRankUserDesc;
	public UILabel lblWeekRank;
	public UILabel lblFriendkRank;
	private void Awake()
	{
		// The background and the close button both get OnClose, so tapping outside the panel
		// closes it too.
		GameObject go = Util.FindGameObject(base.gameObject, "background_close");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnClose);
		this.goBackWeek = Util.FindGameObject(base.gameObject, "scroll_back_week");
		this.goBackFriend = Util.FindGameObject(base.gameObject, "scroll_back_friend");
		go = Util.FindGameObject(base.gameObject, "btn_close");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnClose);
		go = Util.FindGameObject(base.gameObject, "btn_week_rank");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnWeekRank);
		// Each tab button's label is kept so RefreshUI can color the selected tab.
		this.lblWeekRank = Util.GetComponent<UILabel>(go, "lbl_text");
		go = Util.FindGameObject(base.gameObject, "btn_friend_rank");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnFriendRank);
		this.lblFriendkRank = Util.GetComponent<UILabel>(go, "lbl_text");
		go = Util.FindGameObject(base.gameObject, "btn_reward_desc");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnRewardDesc);
		this.weekItemMine = Util.GetComponent<UIRankingsWeekItemMine>(base.gameObject, "item_week_mine");
		this.lblWeekRankUserDesc = Util.GetComponent<UILabel>(base.gameObject, "lbl_week_rank_user_desc");
		this.btnRefresh = Util.GetComponent<UIButton>(base.gameObject, "btn_refresh");
		UIEventListener.Get(this.btnRefresh.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnRefresh);
	}
	private void Start()
	{
	}
	private void OnShow()
	{
		AccountInfo.RefreshFriendRankingMe();
		// The callbacks are set here, before RefreshUI below calls Init on the weekly list view.
		this.weekListView.OnUpdateItem = new Action<int, GameObject>(this.OnUpdateItemWeek);
		this.weekListView.OnGetItemCount = new Func<int>(this.OnGetItemCountWeek);
		this.friendListView.OnUpdateItem = new Action<int, GameObject>(this.OnUpdateItemFriend);
		this.friendListView.OnGetItemCount = new Func<int>(this.OnGetItemCountFriend);
		this.RefreshUI(UIRankings.RankingTabType.Week);
	}
	public void RefreshUI(UIRankings.RankingTabType tabType)
	{
		if (tabType == UIRankings.RankingTabType.Week)
		{
			// The selected tab's label gets the color (1, 0.76, 0) and the other label white; the
			// other tab's list container, template item and backdrop are switched off.
			this.lblWeekRank.color = new Color(1f, 0.7607843f, 0f);
			this.lblFriendkRank.color = new Color(1f, 1f, 1f);
			this.weekListView.m_ItemList.SetActive(true);
			this.weekListView.m_Item.SetActive(true);
			this.goBackWeek.SetActive(true);
			this.weekItemMine.gameObject.SetActive(true);
			// The own-rank row is filled before the ranking-state check, so its labels are current
			// even when the next step hides it.
			this.weekItemMine.Refresh();
			this.friendListView.m_ItemList.SetActive(false);
			this.friendListView.m_Item.SetActive(false);
			this.goBackFriend.SetActive(false);
			this.weekListView.Init();
			// Outside the Playing state, the own-rank row is replaced by a localized notice label;
			// in Playing the notice is hidden.
			if (AccountInfo.rankingState != RankingState.Playing)
			{
				this.weekItemMine.gameObject.SetActive(false);
				this.lblWeekRankUserDesc.gameObject.SetActive(true);
				this.lblWeekRankUserDesc.text = Tm.Text("T_UI_RANKING_IS_NOT_WEEK_RANKING");
			}
			else
			{
				this.weekItemMine.gameObject.SetActive(true);
				this.lblWeekRankUserDesc.gameObject.SetActive(false);
			}
		}
		else
		{
			this.lblWeekRank.color = new Color(1f, 1f, 1f);
			this.lblFriendkRank.color = new Color(1f, 0.7607843f, 0f);
			this.weekListView.m_ItemList.SetActive(false);
			this.weekListView.m_Item.SetActive(false);
			this.goBackWeek.SetActive(false);
			this.weekItemMine.gameObject.SetActive(false);
			// The notice label is hidden here as well, so it does not carry over from the weekly
			// tab.
			this.lblWeekRankUserDesc.gameObject.SetActive(false);
			this.friendListView.m_ItemList.SetActive(true);
			this.friendListView.m_Item.SetActive(true);
			this.goBackFriend.SetActive(true);
			this.friendListView.Init();
		}
	}
	public void OnUpdateItemWeek(int index, GameObject go)
	{
		// Indexes at or past the current weekRankInfos count return early and leave the row object
		// unchanged; with an empty list every call returns here.
		if (index >= this.OnGetItemCountWeek())
		{
			return;
		}
		UIRankingsWeekItem component = go.GetComponent<UIRankingsWeekItem>();
		component.SetData(index);
	}
	public int OnGetItemCountWeek()
	{
		// The count is read live on each call, so the list follows AccountInfo whenever Init or
		// Refresh is called on it.
		return AccountInfo.weekRankInfos.Count;
	}
	public void OnUpdateItemFriend(int index, GameObject go)
	{
		if (index >= this.OnGetItemCountFriend())
		{
			return;
		}
		UIRankingsFriendItem component = go.GetComponent<UIRankingsFriendItem>();
		component.SetData(index);
	}
	public int OnGetItemCountFriend()
	{
		return AccountInfo.friendRankings.Count;
	}
	private void OnClose(GameObject go)
	{
		// Closing goes through the rankings entry on UIManager instead of deactivating this object
		// directly.
		TSingleton<UIManager>.Instance.rankings.BeginHidingDirection();
	}
	private void OnWeekRank(GameObject go)
	{
		this.RefreshUI(UIRankings.RankingTabType.Week);
	}
	private void OnFriendRank(GameObject go)
	{
	}
	private void OnRewardDesc(GameObject go)
	{
		TSingleton<UIManager>.Instance.rankingReward.Show(null);
	}
	private void OnRefresh(GameObject go)
	{
	}
	public void RefreshScroll()
	{
		// Only the friend list is redrawn; the weekly list is left as it is.
		this.friendListView.Refresh();
	}
}
