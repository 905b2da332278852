/*
 * Shows the end-of-run result panel. OnShow fills its labels from AccountInfo: level, gold and
 * stat totals, the friend-rank mission and the max-weight mission rewards. It also shows the
 * screenshot passed in as a UIScreenShotInfo and builds friendRankList, the friendRankings indices
 * that the list view draws through OnGetItemCount and OnUpdateItem. The passed flag chosen there
 * switches each row between boast mode and plain ranking. Saving raises
 * ScreenshotManager.OnImageSaved, which shows a notice for three seconds. OnOk starts hiding, and
 * OnHide then resets battle state and fades into the lobby scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using Mn;
using MnLib;

public class UIRewardDead : MonoBehaviour
{
	private UILabel lblTitle =null;
	private UILabel lblDesc =null;
	private UILabel lblAccumulateGold =null;
	private UILabel lblAccumulateStat =null;

	private UILabel lblMissionPassDesc =null;
	private UILabel lblMissionWeightFail =null;

	private UILabel lblMissionPassGold =null;
	private UILabel lblMissionWeightGold =null;
	private UISprite sprMissionWeightGold =null;


	private UILabel lblMaxWeight = null;
	private UISprite sprWeightUnit = null;
	private UITexture texScreenShot = null;
	private Texture2D texScreenshot = null;
	private string filename =null;
	private UILabel lblSavedShot = null;
	private UILabel lblScrollDesc = null;
	public CUIListView listView = null;

	/// <summary>
	/// Set in OnShow when at least one friend was passed, and forwarded to every row's SetData,
	/// where it shows the boast button instead of the ranking label.
	/// </summary>
	private bool passed = false;
	/// <summary>
	/// Zero-based indices into AccountInfo.friendRankings, in display order; each row shows its
	/// index plus one as the ranking.
	/// </summary>
	private List<int> friendRankList = new List<int>();

	/// <summary>
	/// Holds the notice-hiding coroutine so OnHide can stop it.
	/// </summary>
	Coroutine coroutine =null;

	private void Awake()
	{
		lblTitle = Util.GetComponent<UILabel>( gameObject, "title/Label");
		lblDesc = Util.GetComponent<UILabel>( gameObject, "lbl_desc");
		lblAccumulateGold = Util.GetComponent<UILabel>( gameObject, "spr_gold/lbl_gold");
		lblAccumulateStat = Util.GetComponent<UILabel>( gameObject, "spr_stat/lbl_stat");

		lblMissionWeightFail = Util.GetComponent<UILabel>( gameObject, "spr_mission/lbl_weight_desc/lbl_fail");
		lblMissionPassDesc = Util.GetComponent<UILabel>( gameObject, "spr_mission/lbl_pass_desc");

		lblMissionPassGold = Util.GetComponent<UILabel>( gameObject, "spr_mission/lbl_pass_desc/lbl_gold");
		lblMissionWeightGold = Util.GetComponent<UILabel>( gameObject, "spr_mission/lbl_weight_desc/lbl_gold");
		sprMissionWeightGold = Util.GetComponent<UISprite>( gameObject, "spr_mission/lbl_weight_desc/spr_gold");

		lblMaxWeight = Util.GetComponent<UILabel>( gameObject, "screenshot/spr_title/lbl_weight_max");
		sprWeightUnit = Util.GetComponent<UISprite>( gameObject, "screenshot/spr_title/spr_unit");
		texScreenShot = Util.GetComponent<UITexture>( gameObject, "screenshot/tex_screenshot");
		lblSavedShot = Util.GetComponent<UILabel>( gameObject, "screenshot/lbl_saved_shot");
		lblScrollDesc = Util.GetComponent<UILabel>( gameObject, "scrollback/lbl_scroll_desc");
		GameObject go = null;
		go = Util.FindGameObject( gameObject, "btn_ok");
		UIEventListener.Get( go).onClick = OnOk;

		go = Util.FindGameObject( gameObject, "screenshot/btn_save_screenshot");
		UIEventListener.Get( go).onClick = OnSaveScreenshot;
	}

	/// <summary>
	/// The save callback is bound only while the panel is enabled, so saves finishing while it is
	/// disabled do not touch its labels.
	/// </summary>
	void OnEnable()
	{
		ScreenshotManager.OnImageSaved += ScreenshotSaved;
	}

	void OnDisable()
	{
		ScreenshotManager.OnImageSaved -= ScreenshotSaved;
	}

	private void OnShow( object customData)
	{
		// Without data nothing is refilled and the previous contents stay.
		if ( customData == null)
			return;

		UIManager.HideGameUI();

		lblTitle.text = string.Format( Tm.Text("T_UI_REWARD_DEAD_TITLE"), AccountInfo.pawnInfo.level);
		lblDesc.text = string.Format( Tm.Text("T_UI_REWARD_DEAD_DESC"), AccountInfo.nickname);
		lblAccumulateGold.text = Util.GetCommaString( AccountInfo.accumulateGold);
		lblAccumulateStat.text = Util.GetCommaString( AccountInfo.accumulateStat);

		// Number of friends passed this run, with negative differences counted as zero; for
		// example, before 5 and begin 2 give 3.
		int passRank = AccountInfo.beforeFriendRank-AccountInfo.beginFriendRank;
		if ( passRank < 0)
			passRank = 0;

		lblMissionPassDesc.text = string.Format( Tm.Text("T_UI_REWARD_DEAD_PASS_DESC"), passRank);
		lblMissionPassGold.text = Util.GetCommaString( AccountInfo.rewardFriendGold);
		// A positive max-weight reward shows the amount with its gold icon; zero or less shows the
		// failure label instead.
		if ( AccountInfo.rewardWeightMaxGold > 0)
		{
			lblMissionWeightFail.gameObject.SetActive(false);
			lblMissionWeightGold.gameObject.SetActive(true);
			sprMissionWeightGold.gameObject.SetActive(true);
			lblMissionWeightGold.text = AccountInfo.rewardWeightMaxGold.ToString();
		}
		else
		{
			lblMissionWeightFail.gameObject.SetActive(true);
			lblMissionWeightGold.gameObject.SetActive(false);
			sprMissionWeightGold.gameObject.SetActive(false);
		}

		int idx = 0;
		float weightF = 0f;
		// GetWeightUnit fills idx, which picks the unit sprite in Defines.sprWeights, and weightF,
		// which is printed with two decimals, e.g. 12.5 becomes "12.50".
		Util.GetWeightUnit( AccountInfo.pawnInfo.weightStack, ref idx, ref weightF);
		sprWeightUnit.spriteName = Defines.sprWeights[ idx];
		lblMaxWeight.text = string.Format( "{0:0.00}", weightF);

		UIScreenShotInfo info = customData as UIScreenShotInfo;
		
		texScreenshot = info.texture;
		filename = info.filename;
		
		texScreenShot.mainTexture = Util.MakeTexture2D(texScreenshot, 0.5f);
		lblSavedShot.gameObject.SetActive( false);
		// Cleared before rebuilding so rows from an earlier showing do not remain.
		friendRankList.Clear();
        if( passRank > 0)
		{
			passed = true;
			lblScrollDesc.text = Tm.Text( "T_UI_REWARD_DEAD_DESC_BOAST");
			// Lists every passed friend, indices beginFriendRank through beforeFriendRank-1, e.g.
			// 2, 3 and 4 for begin 2 and before 5; indices past the end of friendRankings are
			// skipped.
			for ( int i = AccountInfo.beginFriendRank; i <= AccountInfo.beforeFriendRank -1; i++)
			{
				if ( AccountInfo.friendRankings.Count <= i)
					continue;
				
				friendRankList.Add( i);
			}
				
			
		}
		else
		{
			passed = false;
			lblScrollDesc.text = Tm.Text("T_UI_REWARD_DEAD_DESC_PASS");
			// With nobody passed, a window of up to three rows ending at beginFriendRank is
			// chosen, e.g. begin 5 with 10 entries gives 3, 4, 5.
			int startIdx = AccountInfo.beginFriendRank-2;
			if ( startIdx < 0)
				startIdx = 0;

			int endIdx = startIdx+2;
			
			// At the end of the list the window moves back one and is cut at the last entry; for
			// example, 1 entry with begin 0 gives start -1 and end 0, and start is then clamped to
			// 0.
			if ( endIdx >= AccountInfo.friendRankings.Count)
			{
				startIdx -= 1;
				endIdx = AccountInfo.friendRankings.Count-1;
			}
			
			if ( startIdx < 0)
				startIdx = 0;
			
			if ( endIdx < 0)
				endIdx = 0;
			
			int index = 0;
			// Equal bounds leave the list empty, so a single-entry ranking shows no rows; the
			// index counter caps the window at three.
			if ( startIdx != endIdx)
			{
				for ( int i = startIdx; i <= endIdx && index < 3; index++, i++)
				{
					friendRankList.Add( i);
				}
			}
		}

		// Callbacks are assigned before Init so the list view reads the new count and rows.
		listView.OnUpdateItem = OnUpdateItem;
		listView.OnGetItemCount = OnGetItemCount;
		listView.Init();
	}

	private void OnHide()
	{
		// Stops the notice timer so it does not run against a hidden panel.
		if ( coroutine != null)
			StopCoroutine( coroutine);

		// Resource, spawn, pawn and battle state is reset before leaving, and the flags below send
		// the next screen to the station with no map entered.
		Storage.Reset();
		TMnSingleton< SpawnManager>.Instance.Reset();
		TSingleton< PawnManager>.Instance.Reset();
		TMnSingleton< BattleManager>.Instance.Reset();
		
		UIManager.HideAllUI();
		
		AccountInfo.gotoStation = true;
		AccountInfo.mapEntered = false;
		AccountInfo.mapIndex = 0;
		
		// The scene switch runs inside the fade-out callback, once the screen is dark, and a
		// fade-in follows it.
		UIManager.Fade( FadeType.Out, 0.5f, () =>
                        {
                            TMnSingleton< SceneManager>.Instance.SetNextScene( typeof( SceneLobby), "lobby");
                            UIManager.Fade( FadeType.In, 0.5f, null);
                        });
		
	}

	private void OnOk( GameObject go)
	{
		// Only starts hiding; the cleanup and scene change run from OnHide.
		TSingleton<UIManager>.Instance.rewardDead.BeginHidingDirection();
	}

	private void OnShare( GameObject go)
	{
	}

	private void OnSaveScreenshot( GameObject go)
	{
        // Saves the texture as passed in, not the preview made from it; completion arrives through
        // ScreenshotSaved.
        ScreenshotManager.SaveImage( texScreenshot, filename, "png");
	}

	private void ScreenshotSaved( string path)
	{
        lblSavedShot.gameObject.SetActive( true);
		lblSavedShot.text = Tm.Text( "T_UI_REWARD_DEAD_SAVED_SHOT");
		// Each save shows the notice and starts a three-second timer that hides it.
		coroutine = StartCoroutine( WaitSeconds());
	}

	private IEnumerator WaitSeconds()
	{
		yield return new WaitForSeconds( 3f);

		lblSavedShot.gameObject.SetActive( false);
	}
		

	public void OnUpdateItem( int index, GameObject go)
	{
		// Indices beyond the list, and ranks no longer present in friendRankings, leave the row
		// untouched.
		if ( index >= OnGetItemCount())
			return;

		int rank = friendRankList[index];
		if ( rank >= AccountInfo.friendRankings.Count)
			return;
		
		UIRewardDeadItem item = go.GetComponent< UIRewardDeadItem>();
		item.SetData( AccountInfo.friendRankings[ rank], friendRankList[index]+1, passed);
	}

	public int OnGetItemCount()
	{
		return friendRankList.Count;
	}

	public void RefreshUI()
	{
		listView.Refresh();
	}

}
