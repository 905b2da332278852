/*
 * Builds the game's UI layer as a singleton. On construction it finds the persistent UI root and
 * camera, then creates one UIEntity per panel and exposes each one through a property. Panels
 * registered through AddUI are parented under the root and kept in entities, and the Escape
 * handling, FindEntity and Reset all walk that list. The static helpers wrap common panel
 * operations: they usually check IsVisible, then hide, show, refresh, or close and reopen a panel.
 * An Escape press first tries to close the most recently registered visible panel that allows it,
 * and otherwise goes to the platform's exit request.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIManager : TSingleton<UIManager>
{
    /// <summary>
    /// Finds "UI Root" by name and keeps it alive across scene loads. It looks for the optional "UI
    /// Camera" under that root, then creates the panel entities. CreateEntities runs last, so
    /// goRoot and uiCamera are already set when the entities are built.
    /// </summary>
    private UIManager()
    {
        entities = new List<UIEntity>(32);
        goRoot = GameObject.Find("UI Root");
        uiRoot = Util.GetComponent<UIRoot>(goRoot);
        UnityEngine.Object.DontDestroyOnLoad(goRoot);
        // If no camera is found, uiCamera stays null, and BlockUIEvent then does nothing.
        GameObject goUICamera = Util.FindGameObject(goRoot, "UI Camera");
	    if (goUICamera != null)
	    {
            uiCamera = goUICamera.GetComponent<UICamera>();
	    }
	    CreateEntities();
    }

    public GameObject goRoot { get; protected set; }
    public UIRoot uiRoot { get; protected set; }
    public UICamera uiCamera { get; protected set; }
    public UIEntity agree { get; protected set; }
    public UIEntity intro { get; protected set; }
    public UIEntity lobby { get; protected set; }
    public UIEntity station { get; protected set; }
	public UIEntity setup { get; protected set; }
    public UIEntity gameMain { get; protected set; }
    public UIEntity gmNotice { get; protected set; }
    public UIEntity gameNotice { get; protected set; }
    public UIEntity tutorialMsg { get; protected set; }
    public UIEntity tutorialFocus { get; protected set; }
    public UIEntity settings { get; protected set; }
    public UIEntity screenshot { get; protected set; }
    public UIEntity stat { get; protected set; }
    public UIEntity selectFish { get; protected set; }
    public UIEntity rewardDead { get; protected set; }
    public UIEntity pickFish { get; protected set; }
    public UIEntity rewardFish { get; protected set; }
    public UIEntity book { get; protected set; }
    public UIEntity fishDetail { get; protected set; }
	public UIEntity weightRank { get; protected set; }
	public UIEntity record { get; protected set; }
    public UIEntity mailDetail { get; protected set; }
    public UIEntity achieve { get; protected set; }
	public UIEntity attendance { get; protected set; }
    public UIEntity notice { get; protected set; }
	public UIEntity friendInvite { get; protected set; }
    public UIEntity rankings { get; protected set; }
    public UIEntity rankingReward { get; protected set; }
    public UIEntity rankingUp { get; protected set; }
    public UIEntity help { get; protected set; }
	public UIEntity review { get; protected set; }
	public UIEntity guild { get; protected set; }
	public UIEntity store { get; protected set; }
	public UIEntity connecting { get; protected set; }
	public UIEntity block { get; protected set; }
	public UIEntity screenFade { get; protected set; }
	public UIEntity fadeOverlay { get; protected set; }
	public UIEntity msgBox { get; protected set; }
    /// <summary>
    /// Registration list filled by AddUI; its order matters, because HideUIByEsc and Reset walk it
    /// from the end, newest first.
    /// </summary>
    public List<UIEntity> entities { get; protected set; }
	
	/// <summary>
	/// These return the root's manual design size rather than the current screen size.
	/// </summary>
	public int GetContentWidth() { return uiRoot.manualWidth; }
	public int GetContentHeight() { return uiRoot.manualHeight; }
	
	/// <summary>
	/// Each fit method only turns its own flag on. The other flag keeps its earlier value.
	/// </summary>
	public void FitToWidth() { uiRoot.fitWidth = true; }
	public void FitToHeight() { uiRoot.fitHeight = true; }

    public override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
			// The exit request is sent only when no panel took the Escape and the message box is
			// not visible. An open box that is not Esc-closable therefore swallows the key.
			if (false == HideUIByEsc() && false == UIManager.Instance.msgBox.IsVisible())
			{
            	TMnSingleton<MnPlatformManager>.Instance.Request_HasEmaGameExit();
			}
        }				
    }

    public override void Reset()
    {
		// Walking backwards keeps the indexes valid if Destroy removes the current entry from
		// entities along the way.
		for (int i = entities.Count-1; i >= 0; --i)
        {
            entities[i].Destroy();
        }
    }

    public override void Destory()
    {
        // Panels are destroyed before the base singleton teardown runs.
        Reset();
        base.Destory();
    }

    /// <summary>
    /// Each entity is stored in its own property so that callers and the static helpers can reach
    /// it directly.
    /// </summary>
    private void CreateEntities()
    {
        agree = new UIEntity("ui_agree", true, false, false);
        intro = new UIEntity("ui_intro", true, false, false);
        lobby = new UIEntity("ui_lobby", true, false, false);
        station = new UIEntity("ui_station", true, false, false);
		setup = new UIEntity("ui_setup", true, false, false);
        gameMain = new UIEntity("ui_game_main", true, false, false);
        gmNotice = new UIEntity("ui_gm_notice", true, false, false);
        gameNotice = new UIEntity("ui_game_notice", true, true, false);
        tutorialMsg = new UIEntity("ui_tutorial_msg", false, false, false);
        tutorialFocus = new UIEntity("ui_tutorial_focus", false, false, false);
        settings = new UIEntity("ui_settings", true, true, true);
        screenshot = new UIEntity("ui_screenshot", true, true, true);
        stat = new UIEntity("ui_stat", true, true, false);
        selectFish = new UIEntity("ui_select_fish", true, true, false);
        rewardDead = new UIEntity("ui_reward_dead", true, false, false);
        pickFish = new UIEntity("ui_pick_fish", true, false, false);
        rewardFish = new UIEntity("ui_reward_fish", true, true, false);
        book = new UIEntity("ui_book", true, true, false);
        fishDetail = new UIEntity("ui_fish_detail", true, true, false);
		weightRank = new UIEntity("ui_weight_rank", false, true, false);
		record = new UIEntity("ui_record", false, true, false);
        mailDetail = new UIEntity("ui_mail_detail", false, true, false);
        achieve = new UIEntity("ui_achieve", true, true, false);
		attendance = new UIEntity("ui_attendance", true, true, false);
        notice = new UIEntity("ui_notice", true, true, false);
        friendInvite = new UIEntity("ui_friend_invite", true, true, false);
        rankings = new UIEntity("ui_rankings", true, true, false);
        rankingReward = new UIEntity("ui_ranking_reward", true, true, false);
        rankingUp = new UIEntity("ui_rankingup", true, false, true);
        store = new UIEntity("ui_store", true, true, false);
        help = new UIEntity("ui_help", true, true, false);
        review = new UIEntity("ui_review", true, false, false);
		guild = new UIEntity("ui_guild", true, true, false);
		connecting = new UIEntity("ui_connecting", true, false, false);
        block = new UIEntity("ui_block", false, false, false);	
        screenFade = new UIEntity("ui_screen_fade", false, false, false);
        fadeOverlay = new UIEntity("ui_fade_overlay", false, false, false);
        msgBox = new UIEntity("ui_msg_box", true, false, true);
    }
	
	/// <summary>
	/// Closes at most one panel per call, the last registered one that is both visible and has
	/// closeWithEsc set. It returns true if a panel was closed, which tells Update that the Escape
	/// press was used.
	/// </summary>
	public bool HideUIByEsc()
	{
		UIEntity uiEntity = null;
			
		for (int i = entities.Count-1; i >= 0; --i)
        {
			uiEntity = entities[i];
            if (uiEntity.closeWithEsc == false)
                continue;

            if (uiEntity.IsVisible() == false)
                continue;

            // Panels with a hiding animation start that animation instead of vanishing at once.
            if (uiEntity.hasDirectionWhenHiding)
            {
                uiEntity.BeginHidingDirection();
            }
            else
            {
                uiEntity.Hide();
            }

            return true;
        }

		return false;
	}

    public void AddUI(UIEntity entity)
    {
        if (entity == null)
            return;

        // The entity is parented under goRoot before it is tracked, so every listed panel sits in
        // the UI hierarchy.
        entity.SetParent(goRoot.transform);
        entities.Add(entity);
    }
	
	public void RemoveUI(UIEntity entity)
	{
        if (entity == null)
            return;

		// Only untracks the entity; its GameObject is neither destroyed nor re-parented here.
		entities.Remove(entity);
	}
	
	public void BlockUIEvent(bool block)
	{
		if (uiCamera == null)
			return;
		
		// Turning off the UICamera stops it from sending input events to the UI, so block=true
		// disables clicks and block=false turns them back on.
		uiCamera.enabled = !block;
	}
	
	/// <summary>
	/// Linear search that returns the first entity whose GameObject matches, or null if there is
	/// none. UIShowCloseEffect uses this to find its owning panel.
	/// </summary>
	public UIEntity FindEntity(GameObject go)
	{
		for (int i = 0; i < entities.Count; ++i)
		{
			if (entities[i].gameObject != go)
				continue;
			
			return entities[i];
		}
		
		return null;
	}

    /// <summary>
    /// Uses SetVisible(false) on a fixed set of in-game panels. Panels outside this list, such as
    /// gameMain or mailDetail, are left alone.
    /// </summary>
    public static void HideGameUI()
    {
        if (UIManager.Instance.settings.IsVisible())
        {
            UIManager.Instance.settings.SetVisible(false);
        }

        if (UIManager.Instance.screenshot.IsVisible())
        {
            UIManager.Instance.screenshot.SetVisible(false);
        }

        if (UIManager.Instance.stat.IsVisible())
        {
            UIManager.Instance.stat.SetVisible(false);
        }

        if (UIManager.Instance.weightRank.IsVisible())
        {
            UIManager.Instance.weightRank.SetVisible(false);
        }

        if (UIManager.Instance.record.IsVisible())
        {
            UIManager.Instance.record.SetVisible(false);
        }

        if (UIManager.Instance.achieve.IsVisible())
        {
            UIManager.Instance.achieve.SetVisible(false);
        }

        if (UIManager.Instance.friendInvite.IsVisible())
        {
            UIManager.Instance.friendInvite.SetVisible(false);
        }

        if (UIManager.Instance.rankings.IsVisible())
        {
            UIManager.Instance.rankings.SetVisible(false);
        }

        if (UIManager.Instance.rankingUp.IsVisible())
        {
            UIManager.Instance.rankingUp.SetVisible(false);
        }

        if (UIManager.Instance.store.IsVisible())
        {
            UIManager.Instance.store.SetVisible(false);
        }

        if (UIManager.Instance.help.IsVisible())
        {
            UIManager.Instance.help.SetVisible(false);
        }

        if (UIManager.Instance.tutorialMsg.IsVisible())
        {
            UIManager.Instance.tutorialMsg.SetVisible(false);
        }

        if (UIManager.Instance.tutorialFocus.IsVisible())
        {
            UIManager.Instance.tutorialFocus.SetVisible(false);
        }
    }

    public static void ShowNotice(string notice, float period, int count = 1)
    {
        // The notice goes through the gameMain panel's own display. If gameMain is hidden, the
        // message is dropped rather than queued.
        if (UIManager.Instance.gameMain.IsVisible() == false)
            return;

        UIGameMain uiGameMain = UIManager.Instance.gameMain.GetComponent<UIGameMain>();
        uiGameMain.ShowNotice(notice, period, 5f, count);
    }

    public static void ShowGMNotice(GMNoticeInfo info)
    {
        // Hiding before showing makes a new info replace the panel that is already showing,
        // instead of being passed to it.
        if (UIManager.Instance.gmNotice.IsVisible())
        {
            UIManager.Instance.gmNotice.Hide();
        }

        UIManager.Instance.gmNotice.Show(info);
    }

    public static void ShowGameNotice(GameNoticeInfo info)
    {
        if (UIManager.Instance.gameNotice.IsVisible())
        {
            UIManager.Instance.gameNotice.Hide();
        }

        UIManager.Instance.gameNotice.Show(info);
    }

    public static void ShowTutorialMsg(string msg, TutorialMsgPos msgPos, bool turnOnButton)
    {
        // An open tutorial message is updated in place. Otherwise a TutorialMsg payload is built
        // and passed to Show.
        if (UIManager.Instance.tutorialMsg.IsVisible())
        {
            UITutorialMsg uiTm = UIManager.Instance.tutorialMsg.GetComponent<UITutorialMsg>();
            if (uiTm != null)
                uiTm.RefreshUI(msg, msgPos, turnOnButton);
        }
        else
        {
            TutorialMsg tm = new TutorialMsg();
            tm.msg = msg;
            tm.msgPos = msgPos;
            tm.turnOnButton = turnOnButton;
            UIManager.Instance.tutorialMsg.Show(tm);
        }
    }

    public static void ShowTutorialFocus(bool localPos, Vector3 pos, bool showClickEffect)
    {
        // Same pattern as ShowTutorialMsg: an open tutorial focus is updated in place, otherwise
        // it is shown with a fresh payload.
        if (UIManager.Instance.tutorialFocus.IsVisible())
        {
            UITutorialFocus uiTf = UIManager.Instance.tutorialFocus.GetComponent<UITutorialFocus>();
            if (uiTf != null)
                uiTf.RefreshUI(localPos, pos, showClickEffect);
        }
        else
        {
            TutorialFocus tf = new TutorialFocus();
            tf.localPos = localPos;
            tf.pos = pos;
            tf.showClickEffect = showClickEffect;
            UIManager.Instance.tutorialFocus.Show(tf);
        }
    }

    /// <summary>
    /// 튜토리얼 공지 메세지를 출력한다.
    /// </summary>
    public static void ShowTutorialNotice(TutKind kind, long param1 = 0, long param2 = 0, long param3 = 0)
    {
        // Returns quietly when there is no table row or the row's text key is empty.
        TableTutorial data = TableManager.FindTableTutorial(kind, param1, param2, param3);
        if (data == null)
            return;

        if (string.IsNullOrEmpty(data.TextKey))
            return;

        string text;
        // Only GotGold fills in a value: param1 replaces {0} in the localized text, so param1 =
        // 500 puts "500" where {0} was. Other kinds use the text unchanged.
        if (kind == TutKind.GotGold)
            text = string.Format(Tm.Text(data.TextKey), param1);
        else
            text = Tm.Text(data.TextKey);

        ShowNotice(text, GlobalData.TUTORIAL_MSG_DURATION);
    }

    /// <summary>
    /// The force-close runs before Show, so a fade still in progress is replaced by the new one and
    /// not stacked. fnFinished travels inside the payload.
    /// </summary>
    public static void Fade(FadeType fadeType, float duration, System.Action fnFinished = null)
    {
        UIScreenFade.CustomClass customData = new UIScreenFade.CustomClass();
        customData.fadeType = fadeType;
        customData.duration = duration;
        customData.fnFinished = fnFinished;
        UIManager.Instance.screenFade.ForceClose();
        UIManager.Instance.screenFade.Show(customData);
    }

    /// <summary>
    /// Works like Fade but on the separate fadeOverlay entity, with a default duration of 0.5
    /// seconds.
    /// </summary>
    public static void FadeOverlay(FadeType fadeType, float duration = 0.5f, System.Action fnFinished = null)
    {
        UIScreenFade.CustomClass customData = new UIScreenFade.CustomClass();
        customData.fadeType = fadeType;
        customData.duration = duration;
        customData.fnFinished = fnFinished;
        UIManager.Instance.fadeOverlay.ForceClose();
        UIManager.Instance.fadeOverlay.Show(customData);
    }	
	
	/// <summary>
	/// The connecting panel is shown only if it is not already visible, so repeated calls do not
	/// show it again. HideWating hides it unconditionally.
	/// </summary>
	public static void ShowWating()
	{
		if (UIManager.Instance.connecting.IsVisible())
			return;
		
		UIManager.Instance.connecting.Show();
	}
	
	public static void HideWating()
	{
		UIManager.Instance.connecting.Hide();
	}

    public static void BlockScreen(bool block)
    {
        // Unblocking force-closes the block panel, while blocking just makes it visible.
        if (block == false)
        {
            UIManager.Instance.block.ForceClose();
        }
        else
        {
            UIManager.Instance.block.SetVisible(block);
        }
    }

    /// <summary>
    /// A hidden stat panel is skipped; it is never opened here.
    /// </summary>
    public static void RefreshStatUI()
    {
        if (UIManager.Instance.stat.IsVisible() == false)
            return;

        UIStat uiStat = UIManager.Instance.stat.GetComponent<UIStat>();
        uiStat.RefreshUI();
    }

    /// <summary>
    /// Hides only the settings, weightRank, record and mailDetail panels, when they are visible.
    /// </summary>
    public static void HideUIForBattle()
    {
        if (UIManager.Instance.settings.IsVisible())
        {
            UIManager.Instance.settings.Hide();
        }

        if (UIManager.Instance.weightRank.IsVisible())
        {
            UIManager.Instance.weightRank.Hide();
        }

        if (UIManager.Instance.record.IsVisible())
        {
            UIManager.Instance.record.Hide();
        }

        if (UIManager.Instance.mailDetail.IsVisible())
        {
            UIManager.Instance.mailDetail.Hide();
        }
    }

	/// <summary>
	/// Hides the main screens and overlays listed below. The message box, notices and fades are not
	/// touched.
	/// </summary>
	public static void HideAllUI()
	{		
		if (UIManager.Instance.lobby.IsVisible())
		{
			UIManager.Instance.lobby.Hide();
		}
		
		if (UIManager.Instance.setup.IsVisible())
		{
			UIManager.Instance.setup.Hide();
		}
		
		if (UIManager.Instance.gameMain.IsVisible())
		{
			UIManager.Instance.gameMain.Hide();
		}
		
		if (UIManager.Instance.settings.IsVisible())
		{
			UIManager.Instance.settings.Hide();
		}
		
		if (UIManager.Instance.screenshot.IsVisible())
		{
			UIManager.Instance.screenshot.Hide();
		}
		
		if (UIManager.Instance.stat.IsVisible())
		{
			UIManager.Instance.stat.Hide();
		}
		
		if (UIManager.Instance.weightRank.IsVisible())
		{
			UIManager.Instance.weightRank.Hide();
		}
		
		if (UIManager.Instance.record.IsVisible())
		{
			UIManager.Instance.record.Hide();
		}
		
		if (UIManager.Instance.mailDetail.IsVisible())
		{
			UIManager.Instance.mailDetail.Hide();
		}
		
		if (UIManager.Instance.tutorialMsg.IsVisible())
		{
			UIManager.Instance.tutorialMsg.Hide();
		}
		
		if (UIManager.Instance.tutorialFocus.IsVisible())
		{
			UIManager.Instance.tutorialFocus.Hide();
		}
	}		
	
	public static void ShowNotice(object customData)
	{
	    // Every call puts a new ui_notice entity into the notice property, replacing the previous
	    // reference, and then shows it with customData.
	    UIManager.Instance.notice = new UIEntity("ui_notice", true, true, false);
	    UIManager.Instance.notice.Show(customData);
	}

    /// <summary>
    /// Starts the hiding animation rather than hiding at once. If the notice was never created, the
    /// call does nothing.
    /// </summary>
    public static void HideNotice()
    {
		if (UIManager.Instance.notice == null)
			return;
		
		UIManager.Instance.notice.BeginHidingDirection();
    }

    public static void RefreshStationUI()
    {
        if (UIManager.Instance.station.IsVisible() == false)
            return;

        UIStation uiStation = UIManager.Instance.station.GetComponent<UIStation>();
        if (uiStation == null)
            return;

        // Refreshes the station panel using the table index of the account's current pawn, and
        // only while the panel is open.
        uiStation.RefreshUI(AccountInfo.pawnInfo.tableIndex);
    }

    public static void RefreshRecordUI(UIRecord.RecordTabType tabType = UIRecord.RecordTabType.None)
    {
        if (UIManager.Instance.record.IsVisible() == false)
            return;

        UIRecord uiRecord = UIManager.Instance.record.GetComponent<UIRecord>();
        if (uiRecord == null)
            return;

        // None means keep the tab that is currently selected. Any other value switches to that
        // tab.
        if (tabType == UIRecord.RecordTabType.None)
        {
			uiRecord.RefreshUI(uiRecord.recordTabType);
        }
        else
        {
			uiRecord.RefreshUI(tabType);
        }
    }
		
	/// <summary>
	/// A visible guild panel is force-closed and then reopened on the requested tab. A hidden one
	/// is simply opened on that tab.
	/// </summary>
	public static void RefreshGuildUI(UIGuild.TabType tabType)
	{
		if (UIManager.Instance.guild.IsVisible())
		{
			UIManager.Instance.guild.ForceClose();
		}

		UIManager.Instance.guild.Show(tabType);
	}
	
	/// <summary>
	/// Refreshes only the current tab, and only while the guild panel is open.
	/// </summary>
	public static void RefreshGuildUI()
	{
		if (UIManager.Instance.guild.IsVisible())
		{
			UIGuild uiGuild = UIManager.Instance.guild.GetComponent<UIGuild>();
			if (uiGuild != null)
				uiGuild.RefreshUI(uiGuild.tabType);
		}		
	}
	
	public static void ShowMsgBox(MsgBoxType msgBoxType, string msg, System.Action fnCallback, bool closeWithEsc = false)
	{
		MsgBoxParams param = new MsgBoxParams();
		param.msgBoxType = msgBoxType;
		param.fnCallback = fnCallback;
		param.msg = msg;
		
		// The flag is set before the box is shown, so HideUIByEsc uses the new caller's choice.
		// The force-close then replaces any box already open.
		UIManager.Instance.msgBox.closeWithEsc = closeWithEsc;
		UIManager.Instance.msgBox.ForceClose();
		UIManager.Instance.msgBox.Show(param);
	}
	
	/// <summary>
	/// Verify and OkCancel differ only in the MsgBoxType they pass to ShowMsgBox.
	/// </summary>
	public static void Verify(string msg, System.Action fnCallback = null, bool closeWithEsc = false)
	{
		UIManager.ShowMsgBox(MsgBoxType.Verify, msg, fnCallback, closeWithEsc);
	}
	
	public static void OkCancel(string msg, System.Action fnCallback = null, bool closeWithEsc = false)
	{
		UIManager.ShowMsgBox(MsgBoxType.OkCancel, msg, fnCallback, closeWithEsc);
	}
}
