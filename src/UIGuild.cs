/*
 * Drives the guild window: three tab panels (guild list, members, chat) and four pop-up dialogs,
 * each a small nested class that finds its widgets under the window root in Load and shows or
 * hides them with SetVisible. Awake must run first, since it calls every Load; OnShow then hooks
 * the two scrolling list views to this class's item callbacks and opens the requested tab through
 * RefreshUI. Every panel reads its data from the static AccountInfo state, and every guild change
 * the player makes is sent through NetworkManager rather than applied locally. The nested classes
 * keep a back reference to the window to reach shared members such as memberTab, memberListView
 * and the dialogs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGuild : MonoBehaviour {

    #region Members

    // if not current guild, List ( current guild info or list )
    // if guild is current, Member ( member info or reserved member )
    public TabType tabType { get; protected set; }

    // Tab
    private GameObject goTabList;
    /// <summary>
    /// The three panel roots; RefreshUI keeps exactly one of them active.
    /// </summary>
    private GameObject goTabMember;
    private GameObject goTabTalk;

    // Toggle
    private UIToggle toggleTabList;
    /// <summary>
    /// Tab buttons; all three feed OnToggleTab, which tells them apart by comparing against these
    /// cached references.
    /// </summary>
    private UIToggle toggleTabMember;
    private UIToggle toggleTabTalk;

    // list
    public CUIListView guildListView;
    /// <summary>
    /// Filled from either the members or the reserved list, depending on memberTab; public so
    /// UIGuildTabMember can call Init on it after switching sub-tabs.
    /// </summary>
    public CUIListView memberListView;

    // UI
    UIGuildNonMember uiGuildNonMember = new UIGuildNonMember();
    /// <summary>
    /// These helpers exist as soon as the window does, but their widget fields stay null until
    /// Awake calls Load, so SetVisible or Refresh before that would throw.
    /// </summary>
    UIGuildMember uiGuildMember = new UIGuildMember();
    UIGuildTabMember uiGuildTabMember = new UIGuildTabMember();
    UIGuildTabTalk uiGuildTabTalk = new UIGuildTabTalk();

    // dlg
    private DlgCreateGuild dlgCreateGuild = new DlgCreateGuild();
    /// <summary>
    /// The nested panels reach these private dialogs through their uiGuild reference, which C#
    /// allows because they are nested inside this class.
    /// </summary>
    private DlgChangeName dlgChangeName = new DlgChangeName();
    private DlgChangeNotice dlgChangeNotice = new DlgChangeNotice();
    public DlgMenuMember dlgMenuMember = new DlgMenuMember();

    /// <summary>
    /// Chooses which list the member view shows: Info counts guildInfo.members, anything else
    /// counts guildInfo.reserved. It is written by UIGuildTabMember.OnToggleMember and read by both
    /// member-list callbacks, so it must be set before memberListView.Init is called.
    /// </summary>
    public MemberTab memberTab = MemberTab.Info;

    #endregion

    #region System_Methods

    /// <summary>
    /// Looks up every widget once and wires its handlers. Each dialog's Load ends by deactivating
    /// it, so the window starts with no dialog showing.
    /// </summary>
    void Awake()
    {
        // background close
        GameObject goBackgroundClose = Util.FindGameObject(gameObject, "background_close");
        // The backdrop and the close button share OnClose.
        UIEventListener.Get(goBackgroundClose).onClick = OnClose;

        // btn close
        GameObject goBtnClose = Util.FindGameObject(gameObject, "btn_close");
        UIEventListener.Get(goBtnClose).onClick = OnClose;


        // Tab
        goTabList = Util.FindGameObject(gameObject, "tab_list");
        goTabMember = Util.FindGameObject(gameObject, "tab_member");
        goTabTalk = Util.FindGameObject(gameObject, "tab_talk");

        // Toggle
        toggleTabList = Util.GetComponent<UIToggle>(gameObject, "btn_tab_list");
        toggleTabMember = Util.GetComponent<UIToggle>(gameObject, "btn_tab_member");
        toggleTabTalk = Util.GetComponent<UIToggle>(gameObject, "btn_tab_talk");

        // toggle tab
        EventDelegate.Add(toggleTabList.onChange, OnToggleTab);
        // All three toggles share one handler; UIToggle.current tells it which one fired.
        EventDelegate.Add(toggleTabMember.onChange, OnToggleTab);
        EventDelegate.Add(toggleTabTalk.onChange, OnToggleTab);


        // UI
        uiGuildNonMember.Load(gameObject, this);
        uiGuildMember.Load(gameObject, this);
        uiGuildTabMember.Load(gameObject, this);
        uiGuildTabTalk.Load(gameObject, this);


        // Dlg
        dlgCreateGuild.Load(gameObject, this);
        dlgChangeName.Load(gameObject, this);
        dlgChangeNotice.Load(gameObject, this);
        dlgMenuMember.Load(gameObject, this);

    }

	// Use this for initialization
	void Start () {

	}

    /// <summary>
    /// Marks the tutorial as watched whenever the window is hidden, whatever tab was open.
    /// </summary>
    void OnHide()
    {
        LocalInfo.HasWatchedTutorial = true;

    }

    /// <summary>
    /// custom must be a boxed TabType; unboxing anything else throws InvalidCastException, and null
    /// throws NullReferenceException. The list callbacks are set on every show, before RefreshUI
    /// calls Init on a view, so each view has its count and update delegates by then.
    /// </summary>
    void OnShow(object custom)
    {
        TabType tabType = (TabType)custom;

        // init guild list (views update)
        guildListView.OnUpdateItem = OnUpdateItemGuild;
        guildListView.OnGetItemCount = OnGetItemCountGuild;

        // init member list (views update)
        memberListView.OnUpdateItem = OnUpdateItemMember;
        memberListView.OnGetItemCount = OnGetItemCountMember;

        RefreshUI(tabType);
    }

    #endregion

    #region UI_Event_Methods


    /// <summary>
    /// Does not hide the window directly; it asks the UIManager's guild entry to start its hide
    /// transition.
    /// </summary>
    void OnClose(GameObject go)
    {
        TSingleton<UIManager>.Instance.guild.BeginHidingDirection();
    }


    /// <summary>
    /// NGUI raises onChange both on the toggle that turns off and on the one that turns on. The
    /// value check drops the turning-off call, so RefreshUI runs once per switch.
    /// </summary>
    void OnToggleTab()
    {
        if (UIToggle.current == null)
        {
            return;
        }

        if (UIToggle.current.value == false)
        {
            return;
        }

        // A toggle that matches none of the three cached references is ignored.
        if (UIToggle.current.Equals(toggleTabList))
        {
            RefreshUI(TabType.List);
        }
        else if (UIToggle.current.Equals(toggleTabMember))
        {
            RefreshUI(TabType.Member);
        }
        else if (UIToggle.current.Equals(toggleTabTalk))
        {
            RefreshUI(TabType.Talk);
        }
    }


    #endregion

    #region List_Event_Methods

    // == Guild List == //
    public void OnUpdateItemGuild(int index, GameObject go)
    {
        // Each row object handed in by the view must carry a UIGuildListItem, or the next line
        // throws.
        UIGuildListItem item = go.GetComponent<UIGuildListItem>();
        item.SetData(index);
    }
    public int OnGetItemCountGuild()
    {
        return AccountInfo.guildLists.Count;

    }
    // == Member List == //
    public void OnUpdateItemMember(int index, GameObject go)
    {
        UIGuildMemberItem item = go.GetComponent<UIGuildMemberItem>();
        // The row receives memberTab along with the index, so it matches the list that
        // OnGetItemCountMember counted.
        item.SetData(index, memberTab);
    }
    public int OnGetItemCountMember()
    {
        // With 12 members and 3 reserved entries, the view gets 12 while memberTab is Info and 3
        // after switching to Regist.
        if (memberTab == MemberTab.Info)
        {
            return AccountInfo.guildInfo.members.Count;
        }
        else
        {
            return AccountInfo.guildInfo.reserved.Count;
        }

    }

    #endregion

    #region UI_Methods

    /// <summary>
    /// Records the tab, activates only its panel, then fills it. A null or empty guild id means the
    /// player has no guild: the List tab then shows the create-guild panel, and the Member and Talk
    /// tabs hide their content and call RefreshUI again with List. The recursion stops after one
    /// step because the List branch never recurses.
    /// </summary>
    public void RefreshUI(TabType tabType)
    {
        this.tabType = tabType;

        goTabList.SetActive(tabType == TabType.List);
        goTabMember.SetActive(tabType == TabType.Member);
        goTabTalk.SetActive(tabType == TabType.Talk);

        if (tabType == TabType.List)
        {
            // Re-initialises the guild list view, which works through the callbacks OnShow
            // installed.
            guildListView.Init();

            if (string.IsNullOrEmpty(AccountInfo.guildInfo.gid))
            {
                uiGuildNonMember.SetVisible(true);
                uiGuildMember.SetVisible(false);
            }
            else
            {
                uiGuildNonMember.SetVisible(false);
                uiGuildMember.SetVisible(true);
            }

        }
        else if (tabType == TabType.Member)
        {
            // Falls back to the List tab; the second call overwrites tabType and activates the
            // list panel instead.
            if (string.IsNullOrEmpty(AccountInfo.guildInfo.gid))
            {
                uiGuildTabMember.SetVisible(false);

                RefreshUI(TabType.List);
            }
            else
            {
                uiGuildTabMember.SetVisible(true);

                // Init runs after the panel is visible and uses whatever memberTab is currently
                // set.
                memberListView.Init();

            }
        }
        else if (tabType == TabType.Talk)
        {
            if (string.IsNullOrEmpty(AccountInfo.guildInfo.gid))
            {
                uiGuildTabTalk.SetVisible(false);

                RefreshUI(TabType.List);
            }
            else
            {
                uiGuildTabTalk.SetVisible(true);
            }
        }
    }

    #endregion


    /// <summary>
    /// Rename dialog: shows the cost, pre-fills the current name, validates the input and sends the
    /// rename request, then closes without waiting for a reply.
    /// </summary>
    public class DlgChangeName
    {
        protected UIGuild uiGuild;

        private GameObject goDlg;

        private UILabel lblPrice;
        private UIInput inputName;

        public void Load(GameObject goRoot, UIGuild uiGuild)
        {
            this.uiGuild = uiGuild;

            goDlg = Util.FindGameObject(goRoot, "dlg_change_name");

            GameObject goBackground = Util.FindGameObject(goDlg, "background");
            // The backdrop and the close button hide the dialog without sending anything.
            UIEventListener.Get(goBackground).onClick = (GameObject goo) =>
            {
                goDlg.SetActive(false);
            };

            GameObject goBtnClose = Util.FindGameObject(goDlg, "btn_close");
            UIEventListener.Get(goBtnClose).onClick = (GameObject goo) =>
            {
                goDlg.SetActive(false);
            };


            lblPrice = Util.GetComponent<UILabel>(goDlg, "lbl_price");

            inputName = Util.GetComponent<UIInput>(goDlg, "input_name");

            GameObject goChangeName = Util.FindGameObject(goDlg, "btn_change_name");
            UIEventListener.Get(goChangeName).onClick = OnChangeName;

           

            // The price text is formatted once, at load, from GUILD_CHANGENAME_PRICE.
            lblPrice.text = string.Format(Tm.Text("T_UI_GUILD_CHANGENAME_PRICE"), GlobalData.GUILD_CHANGENAME_PRICE);

            goDlg.SetActive(false);
        }

        /// <summary>
        /// Refresh runs only when showing, so reopening always resets the input to the current
        /// guild name and discards any unsent edit.
        /// </summary>
        public void SetVisible(bool show)
        {
            goDlg.SetActive(show);

            if (show)
            {
                Refresh();
            }
        }

        // == Event == //
        void OnChangeName(GameObject go)
        {
            // Checks run in a fixed order and stop at the first failure, each with its own
            // message: gold, minimum length, maximum length, unchanged name, prohibited words. For
            // example, if GUILD_NAME_MIN were 2 and GUILD_NAME_MAX 8, both "A" and a
            // nine-character name would show the same range message.
            if (AccountInfo.gold < GlobalData.GUILD_CHANGENAME_PRICE)
            {
                UIManager.Verify(Tm.Text("T_UI_GUILD_MSG_NEED_GOLD"), null, false);
                return;
            }

            string name = inputName.value;

            if (name.Length < GlobalData.GUILD_NAME_MIN)
            {
                string ment = string.Format(Tm.Text("T_UI_GUILD_NAME_LENGTH"), GlobalData.GUILD_NAME_MIN, GlobalData.GUILD_NAME_MAX);
                UIManager.Verify(ment, null, false);
                return;
            }

            if (name.Length > GlobalData.GUILD_NAME_MAX)
            {
                string ment = string.Format(Tm.Text("T_UI_GUILD_NAME_LENGTH"), GlobalData.GUILD_NAME_MIN, GlobalData.GUILD_NAME_MAX);
                UIManager.Verify(ment, null, false);
                return;
            }

            // string.Equals is an ordinal, case-sensitive comparison, so a rename that only
            // changes letter case passes this check.
            if (name.Equals(AccountInfo.guildInfo.name))
            {
                string ment = string.Format(Tm.Text("T_UI_GUILD_NAME_SAME"));
                UIManager.Verify(ment, null, false);
                return;
            }

            if (TableManager.HasProhibitedWord(name))
            {
                string ment = Tm.Text("T_INPUT_PROHIBITED_WORD");
                UIManager.Verify(ment, null, false);
                return;
            }



            // The dialog closes as soon as the request is sent; nothing here deducts gold or
            // updates AccountInfo.guildInfo.name.
            TMnSingleton<NetworkManager>.Instance.Send_ChangeGuildName(name);


            goDlg.SetActive(false);
        }


        // == UI == //
        public void Refresh()
        {
            inputName.value = AccountInfo.guildInfo.name;
        }
    }

    /// <summary>
    /// Notice editor, following the same pattern as the rename dialog but with no cost and no
    /// minimum length, so an empty notice is accepted unless the stored notice is already equal to
    /// it.
    /// </summary>
    public class DlgChangeNotice
    {
        protected UIGuild uiGuild;

        private GameObject goDlg;

        private UIInput inputNotice;

        public void Load(GameObject goRoot, UIGuild uiGuild)
        {
            this.uiGuild = uiGuild;

            goDlg = Util.FindGameObject(goRoot, "dlg_change_notice");

            GameObject goBackground = Util.FindGameObject(goDlg, "background");
            UIEventListener.Get(goBackground).onClick = (GameObject goO) =>
                {
                    goDlg.SetActive(false);
                };

            GameObject goBtnClose = Util.FindGameObject(goDlg, "btn_close");
            UIEventListener.Get(goBtnClose).onClick = (GameObject goO) =>
                {
                    goDlg.SetActive(false);
                };


            
            inputNotice = Util.GetComponent<UIInput>(goDlg, "input_notice");

            GameObject goChangeNotice = Util.FindGameObject(goDlg, "btn_change_notice");
            UIEventListener.Get(goChangeNotice).onClick = OnChangeNotice;

            goDlg.SetActive(false);
        }

        public void SetVisible(bool show)
        {
            goDlg.SetActive(show);

            if (show)
            {
                Refresh();
            }
        }

        // == Event == //
        void OnChangeNotice(GameObject go)
        {
            string notice = inputNotice.value;

            // Only the upper bound is checked. For example, with a GUILD_NOTICE_MAX of 100, 101
            // characters are refused and anything from 0 to 100 is accepted.
            if (notice.Length > GlobalData.GUILD_NOTICE_MAX)
            {
                string ment = string.Format(Tm.Text("T_UI_GUILD_NOTICE_LENGTH"), GlobalData.GUILD_NOTICE_MAX);
                UIManager.Verify(ment, null, false);
                return;
            }

            // If the stored notice is null, Equals returns false and the check passes.
            if (notice.Equals(AccountInfo.guildInfo.notice))
            {
                string ment = string.Format(Tm.Text("T_UI_GUILD_NOTICE_SAME"));
                UIManager.Verify(ment, null, false);
                return;
            }

            if (TableManager.HasProhibitedWord(notice))
            {
                string ment = Tm.Text("T_INPUT_PROHIBITED_WORD");
                UIManager.Verify(ment, null, false);
                return;
            }



            TMnSingleton<NetworkManager>.Instance.Send_ChangeGuildNotice(notice);
            

            goDlg.SetActive(false);
        }


        // == UI == //
        public void Refresh()
        {
            inputNotice.value = AccountInfo.guildInfo.notice;
        }
    }

    /// <summary>
    /// Create-guild dialog: collects a name and a public or private choice and sends the create
    /// request. Its Refresh leaves the input alone, so a name typed earlier is still there when the
    /// dialog is reopened.
    /// </summary>
    public class DlgCreateGuild
    {
        protected UIGuild uiGuild;

        private GameObject goDlgCreateGuild;

        private UIInput inputName;

        private UIToggle toggleCheckPublic;
        private UIToggle toggleCheckPrivate;

        /// <summary>
        /// Set only by OnToggleAccess; until one of the two toggles turns on, it holds the enum's
        /// default value.
        /// </summary>
        private GuildAccessType accessType;


        // == Initialize == //
        public void Load(GameObject goRoot, UIGuild uiGuild)
        {
            this.uiGuild = uiGuild;

            goDlgCreateGuild = Util.FindGameObject(goRoot, "dlg_create_guild");

            inputName = Util.GetComponent<UIInput>(goDlgCreateGuild, "input_name");

            toggleCheckPublic = Util.GetComponent<UIToggle>(goDlgCreateGuild, "check_public");
            toggleCheckPrivate = Util.GetComponent<UIToggle>(goDlgCreateGuild, "check_private");

            GameObject goBtnCreateGuild = Util.FindGameObject(goDlgCreateGuild, "btn_create_guild");
            UIEventListener.Get(goBtnCreateGuild).onClick = OnCreateGuild;
            // The create button's label shows only the raw price number, not text from a text key.
            Util.SetLabelText(goBtnCreateGuild, "lbl_text", GlobalData.GUILD_CREATE_PRICE.ToString());


            GameObject goBackground = Util.FindGameObject(goDlgCreateGuild, "background");
            UIEventListener.Get(goBackground).onClick = (GameObject go) =>
                {
                    goDlgCreateGuild.SetActive(false);
                };

            GameObject goBtnClose = Util.FindGameObject(goDlgCreateGuild, "btn_close");
            UIEventListener.Get(goBtnClose).onClick = (GameObject go) =>
                {
                    goDlgCreateGuild.SetActive(false);
                };



            // Both access toggles share a handler that keeps whichever one was just turned on.
            EventDelegate.Add(toggleCheckPublic.onChange, OnToggleAccess);
            EventDelegate.Add(toggleCheckPrivate.onChange, OnToggleAccess);


            goDlgCreateGuild.SetActive(false);
        }

        public void SetVisible(bool show)
        {
            goDlgCreateGuild.SetActive(show);

            if (show)
            {
                Refresh();
            }
        }

        
        // == Event == //
        void OnToggleAccess()
        {
            if (UIToggle.current == null)
            {
                return;
            }

            if (UIToggle.current.value == false)
            {
                return;
            }

            if (UIToggle.current.Equals(toggleCheckPublic))
            {
                accessType = GuildAccessType.Public;
            }
            else if (UIToggle.current.Equals(toggleCheckPrivate))
            {
                accessType = GuildAccessType.Private;
            }
        }

        void OnOpenCreateGuild(GameObject go)
        {
            goDlgCreateGuild.SetActive(true);
        }

        void OnCreateGuild(GameObject go)
        {
            string name = inputName.value;

            if (name.Length < GlobalData.GUILD_NAME_MIN)
            {
                string ment = string.Format(Tm.Text("T_UI_GUILD_NAME_LENGTH"), GlobalData.GUILD_NAME_MIN, GlobalData.GUILD_NAME_MAX);
                UIManager.Verify(ment, null, false);
                return;
            }

            if (name.Length > GlobalData.GUILD_NAME_MAX)
            {
                string ment = string.Format(Tm.Text("T_UI_GUILD_NAME_LENGTH"), GlobalData.GUILD_NAME_MIN, GlobalData.GUILD_NAME_MAX);
                UIManager.Verify(ment, null, false);
                return;
            }

            if (TableManager.HasProhibitedWord(name))
            {
                string ment = Tm.Text("T_INPUT_PROHIBITED_WORD");
                UIManager.Verify(ment, null, false);
                return;
            }


            // Name checks come before the gold check, so a player without enough gold still sees
            // any name errors first.
            if (AccountInfo.gold < GlobalData.GUILD_CREATE_PRICE)
            {
                UIManager.Verify(Tm.Text("T_UI_GUILD_MSG_NEED_GOLD"), null, false);
                return;
            }


            // Sends the access choice as held in accessType at the moment of the click.
            TMnSingleton<NetworkManager>.Instance.Send_CreateGuild(name, accessType);

            goDlgCreateGuild.SetActive(false);
        }



        // == UI == //
        public void Refresh()
        {
            
        }
    }

    /// <summary>
    /// Action menu for one guild member: shows the name and only the actions the viewing player's
    /// rank allows, asks for confirmation, then sends the rank change or ban.
    /// </summary>
    public class DlgMenuMember
    {
        protected UIGuild uiGuild;

        private GameObject goDlg;

        private UILabel lblName;

        private GameObject goBtnSetMaster;
        private GameObject goBtnSetManager;
        private GameObject goBtnCancelManager;
        private GameObject goBtnBan;
        private GameObject goBtnBanTop;

        private GuildMember guildMember;

        // == Initialize == //
        public void Load(GameObject goRoot, UIGuild uiGuild)
        {
            this.uiGuild = uiGuild;

            goDlg = Util.FindGameObject(goRoot, "dlg_menu_member");
            // A click on the dialog root itself closes the dialog; each action handler below also
            // closes it.
            UIEventListener.Get(goDlg).onClick = (GameObject goo) =>
            {
                goDlg.SetActive(false);
            };

            lblName = Util.GetComponent<UILabel>(goDlg, "lbl_name");

            goBtnSetMaster = Util.FindGameObject(goDlg, "btn_set_master");
            UIEventListener.Get(goBtnSetMaster).onClick = OnSetMaster;

            goBtnSetManager = Util.FindGameObject(goDlg, "btn_set_manager");
            UIEventListener.Get(goBtnSetManager).onClick = OnSetManager;

            goBtnCancelManager = Util.FindGameObject(goDlg, "btn_cancel_manager");
            UIEventListener.Get(goBtnCancelManager).onClick = OnCancelManager;

            goBtnBan = Util.FindGameObject(goDlg, "btn_ban");
            UIEventListener.Get(goBtnBan).onClick = OnBan;

            goBtnBanTop = Util.FindGameObject(goDlg, "btn_ban_top");
            // Both ban buttons share OnBan; Refresh decides which one is visible.
            UIEventListener.Get(goBtnBanTop).onClick = OnBan;


            goDlg.SetActive(false);
        }

        /// <summary>
        /// The member is stored even when hiding, but Refresh, which reads it, runs only when
        /// showing; showing with a null member would throw inside Refresh.
        /// </summary>
        public void SetVisible(bool show, GuildMember guildMember)
        {
            goDlg.SetActive(show);
            this.guildMember = guildMember;

            if (show)
            {
                Refresh();
            }

        }


        // == Event == //
        void OnSetMaster(GameObject go)
        {
            // The confirm box opens and this menu hides at once. The callback reads the
            // guildMember field when OK is pressed, so it acts on whichever member the menu held
            // last.
            UIManager.OkCancel(
                Tm.Text("T_UI_GUILD_MSG_CHANGE_AUTH_MASTER"),
                () =>
                {
                    TMnSingleton<NetworkManager>.Instance.Send_ChangeGuildAuth(guildMember.uid, GuildAuthType.Master);
                }, false);

            goDlg.SetActive(false);
        }

        void OnSetManager(GameObject go)
        {
            UIManager.OkCancel(
                Tm.Text("T_UI_GUILD_MSG_CHANGE_AUTH_MANAGER"),
                () =>
                {
                    TMnSingleton<NetworkManager>.Instance.Send_ChangeGuildAuth(guildMember.uid, GuildAuthType.Manager);
                }, false);

            goDlg.SetActive(false);
        }
        void OnCancelManager(GameObject go)
        {
            UIManager.OkCancel(
                Tm.Text("T_UI_GUILD_MSG_CHANGE_AUTH_NORMAL"),
                () =>
                {
                    TMnSingleton<NetworkManager>.Instance.Send_ChangeGuildAuth(guildMember.uid, GuildAuthType.Normal);
                }, false);

            goDlg.SetActive(false);
        }
        void OnBan(GameObject go)
        {
            UIManager.OkCancel(
                Tm.Text("T_UI_GUILD_MSG_TRY_BAN"),
                () =>
                {
                    TMnSingleton<NetworkManager>.Instance.Send_BanGuild(guildMember.uid);
                }, false);

            goDlg.SetActive(false);
        }

     


        // == UI == //
        public void Refresh()
        {
            // Every button starts hidden, then the viewer's rank decides. A Master gets hand-over,
            // ban, and either remove-manager (if the target is a Manager) or make-manager; a
            // Manager gets only the top ban button; anyone else gets no action buttons. The
            // target's rank only picks between the two manager buttons.
            lblName.text = guildMember.nickname;

            goBtnSetMaster.SetActive(false);
            goBtnSetManager.SetActive(false);
            goBtnCancelManager.SetActive(false);
            goBtnBan.SetActive(false);
            goBtnBanTop.SetActive(false);

            if (AccountInfo.guildInfo.auth == GuildAuthType.Master)
            {
                goBtnSetMaster.SetActive(true);
                goBtnBan.SetActive(true);
                if (guildMember.auth == GuildAuthType.Manager)
                {
                    goBtnCancelManager.SetActive(true);
                }
                else
                {
                    goBtnSetManager.SetActive(true);
                }
            }
            else if (AccountInfo.guildInfo.auth == GuildAuthType.Manager)
            {
                goBtnBanTop.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Summary of the player's own guild, shown inside the List tab when the player has a guild.
    /// </summary>
    public class UIGuildMember
    {
        protected UIGuild uiGuild;

        private GameObject goMember;

        private UILabel lblGuildName;
        private UILabel lblOpenState;
        private UILabel lblCount;

        private UISprite sprAccess;

        public void Load(GameObject goRoot, UIGuild uiGuild)
        {
            this.uiGuild = uiGuild;

            goMember = Util.FindGameObject(goRoot, "tab_list/member");

            lblGuildName = Util.GetComponent<UILabel>(goMember, "lbl_guild_name");
            lblOpenState = Util.GetComponent<UILabel>(goMember, "lbl_open_state");

            lblCount = Util.GetComponent<UILabel>(goMember, "lbl_count");

            sprAccess = Util.GetComponent<UISprite>(goMember, "spr_access");

        }
        public void SetVisible(bool show)
        {
            goMember.SetActive(show);

            if (show)
            {
                Refresh();
            }
        }
        public void Refresh()
        {
            lblGuildName.text = AccountInfo.guildInfo.name;
            lblOpenState.text = AccountInfo.guildInfo.access == GuildAccessType.Public ? Tm.Text("T_UI_GUILD_PUBLIC") : Tm.Text("T_UI_GUILD_PRIVATE");

            // Shows the current head count over the cap; for example, 12 members with a
            // GUILD_MAX_MEMBERS of 30 gives "12/30".
            lblCount.text = string.Format("{0}/{1}", AccountInfo.guildInfo.members.Count, GlobalData.GUILD_MAX_MEMBERS);

            sprAccess.spriteName = AccountInfo.guildInfo.access == GuildAccessType.Public ? "tok_lock" : "tok_unlock";
        }
    }

    /// <summary>
    /// Create-guild entry point, shown on the List tab when the player has no guild.
    /// </summary>
    public class UIGuildNonMember
    {
        protected UIGuild uiGuild;

        public GameObject goNonMember;


        // == Initialize == //
        public void Load(GameObject goRoot, UIGuild uiGuild)
        {
            this.uiGuild = uiGuild;

            goNonMember = Util.FindGameObject(goRoot, "tab_list/non_member");

            GameObject goBtnCreateGuild = Util.FindGameObject(goNonMember, "btn_create_guild");
            UIEventListener.Get(goBtnCreateGuild).onClick = OnOpenCreateGuild;
            Util.SetLabelText(goBtnCreateGuild, "lbl_text", GlobalData.GUILD_CREATE_PRICE.ToString());
        }

        public void SetVisible(bool show)
        {
            goNonMember.SetActive(show);

            if (show)
            {
                Refresh();
            }
            else
            {
                // Hiding this panel also closes the create dialog, so the dialog cannot stay open
                // after RefreshUI switches to the member view.
                uiGuild.dlgCreateGuild.SetVisible(false);
            }
        }

        // == Event == //
        void OnOpenCreateGuild(GameObject go)
        {
            uiGuild.dlgCreateGuild.SetVisible(true);
        }
     


        // == UI == //
        public void Refresh()
        {
            
        }
    }

    /// <summary>
    /// Member tab header: guild name and notice, rank-gated edit buttons, public/private toggles,
    /// the Info/Regist sub-tabs that drive the member list, and the advertise and leave actions.
    /// </summary>
    public class UIGuildTabMember
    {
        protected UIGuild uiGuild;

        private GameObject goTabMember;

        private GameObject goOpenChangeName;
        private GameObject goOpenChangeNotice;
        private UIToggle togglePublic;
        private UIToggle togglePrivate;
        private BoxCollider colliderPublic;
        private BoxCollider colliderPrivate;

        private UIToggle toggleTabInfo;
        private UIToggle toggleTabRegist;

        private GameObject goLblMemberTitle;

        private GuildAccessType accessType;



        public void Load(GameObject goRoot, UIGuild uiGuild)
        {
            this.uiGuild = uiGuild;

            goTabMember = Util.FindGameObject(goRoot, "tab_member");

            // Refresh writes these labels again each time the tab is shown, so later changes to
            // the name or notice appear on the next show.
            Util.SetLabelText(goTabMember, "lbl_guild_name", AccountInfo.guildInfo.name);
            Util.SetLabelText(goTabMember, "lbl_guild_notice", AccountInfo.guildInfo.notice);

            goOpenChangeName = Util.FindGameObject(goTabMember, "btn_change_name");
            UIEventListener.Get(goOpenChangeName).onClick = OnOpenChangeName;

            goOpenChangeNotice = Util.FindGameObject(goTabMember, "btn_change_notice");
            UIEventListener.Get(goOpenChangeNotice).onClick = OnOpenChangeNotice;

            togglePublic = Util.GetComponent<UIToggle>(goTabMember, "open_state/check_public");
            togglePrivate = Util.GetComponent<UIToggle>(goTabMember, "open_state/check_private");
            // Refresh enables or disables these colliders so that only a Master or Manager can
            // click the access toggles; the toggles themselves stay active.
            colliderPublic = Util.GetComponent<BoxCollider>(goTabMember, "open_state/check_public");
            colliderPrivate = Util.GetComponent<BoxCollider>(goTabMember, "open_state/check_private");

            toggleTabInfo = Util.GetComponent<UIToggle>(goTabMember, "toggle_tab_info");
            toggleTabRegist = Util.GetComponent<UIToggle>(goTabMember, "toggle_tab_regist");

            goLblMemberTitle = Util.FindGameObject(goTabMember, "scroll_back/lbl_member_title");

            EventDelegate.Add(togglePublic.onChange, OnToggleAccess);
            EventDelegate.Add(togglePrivate.onChange, OnToggleAccess);

            EventDelegate.Add(toggleTabInfo.onChange, OnToggleMember);
            EventDelegate.Add(toggleTabRegist.onChange, OnToggleMember);

            GameObject goAdvertise = Util.FindGameObject(goTabMember, "btn_advertise");
            UIEventListener.Get(goAdvertise).onClick = OnAdvertise;
            Util.SetLabelText(goAdvertise, "lbl_text", GlobalData.GUILD_ADVERTISE_PRICE.ToString());

            GameObject goLeave = Util.FindGameObject(goTabMember, "btn_leave");
            UIEventListener.Get(goLeave).onClick = OnLeave;

        }
        public void SetVisible(bool show)
        {
            goTabMember.SetActive(show);

            if (show)
            {
                Refresh();
            }
        }



        // == Events == //
        void OnOpenChangeName(GameObject go)
        {
            uiGuild.dlgChangeName.SetVisible(true);            
        }

        void OnOpenChangeNotice(GameObject go)
        {
            uiGuild.dlgChangeNotice.SetVisible(true);
            
        }

        void OnToggleAccess()
        {
            if (UIToggle.current == null)
            {
                return;
            }

            if (UIToggle.current.value == false)
            {
                return;
            }

            if (UIToggle.current.Equals(togglePublic))
            {
                accessType = GuildAccessType.Public;
            }
            else if (UIToggle.current.Equals(togglePrivate))
            {
                accessType = GuildAccessType.Private;
            }

            // A request goes out only when the chosen access differs from the stored one, and at
            // most once per changeGuildAccessInterval seconds of Time.time. For example, with an
            // interval of 60, a last change at 100 and the current time at 130, 30 < 60, so the
            // change is refused and Refresh resets the toggles to the stored access; their change
            // events then match the stored value and do nothing.
            if (accessType != AccountInfo.guildInfo.access)
            {
                if ((Time.time - Defines.lastChangeGuildAccess) < Defines.changeGuildAccessInterval)
                {
                    string ment = string.Format(Tm.Text("T_UI_GUILD_MSG_CHANGE_GUILDACCESS_INV"), Defines.changeGuildAccessInterval);
                    UIManager.Verify(ment, null, false);

                    Refresh();
                }
                else
                {
                    TMnSingleton<NetworkManager>.Instance.Send_ChangeGuildAccess(accessType);
                    // The timestamp is taken when the request is sent, not when it succeeds.
                    // Defines is static, so the cooldown still applies after this window is closed
                    // and reopened.
                    Defines.lastChangeGuildAccess = Time.time;
                }
            }
        }

        /// <summary>
        /// Sets memberTab before Init so the list view recounts from the chosen list; the member
        /// title label shows only for Info.
        /// </summary>
        void OnToggleMember()
        {
            if (UIToggle.current == null)
            {
                return;
            }

            if (UIToggle.current.value == false)
            {
                return;
            }

            if (UIToggle.current.Equals(toggleTabInfo))
            {
                uiGuild.memberTab = MemberTab.Info;
                goLblMemberTitle.SetActive(true);
            }
            else if (UIToggle.current.Equals(toggleTabRegist))
            {
                uiGuild.memberTab = MemberTab.Regist;
                goLblMemberTitle.SetActive(false);
            }

            uiGuild.memberListView.Init();
        }

        /// <summary>
        /// Gold is checked before the confirm box opens; pressing OK then sends the request without
        /// checking again.
        /// </summary>
        void OnAdvertise(GameObject go)
        {
            int price = GlobalData.GUILD_ADVERTISE_PRICE;

            if (AccountInfo.gold < price)
            {
                UIManager.Verify(Tm.Text("T_UI_GUILD_MSG_NEED_GOLD"), null, false);
                return;
            }


            UIManager.OkCancel(
                Tm.Text("T_UI_GUILD_MSG_TRY_ADV"),
                () =>
                {
                    TMnSingleton<NetworkManager>.Instance.Send_AdvertiseGuild();
                }, false);
        }

        void OnLeave(GameObject go)
        {
            UIManager.OkCancel(
                Tm.Text("T_UI_GUILD_MSG_TRY_LEAVE"),
                () =>
                {
                    TMnSingleton<NetworkManager>.Instance.Send_LeaveGuild();
                }, false);
        }


        /// <summary>
        /// Resets every rank-gated control to off, then enables them by rank: a Master gets rename,
        /// notice edit and the access toggles; a Manager gets notice edit and the access toggles;
        /// others get none. The toggle values are then set from the stored access, which also
        /// undoes a change refused in OnToggleAccess.
        /// </summary>
        public void Refresh()
        {
            Util.SetLabelText(goTabMember, "lbl_guild_name", AccountInfo.guildInfo.name);
            Util.SetLabelText(goTabMember, "lbl_guild_notice", AccountInfo.guildInfo.notice);

            goOpenChangeName.SetActive(false);
            goOpenChangeNotice.SetActive(false);
            colliderPublic.enabled = false;
            colliderPrivate.enabled = false;

            if (AccountInfo.guildInfo.auth == GuildAuthType.Master)
            {
                goOpenChangeName.SetActive(true);
                goOpenChangeNotice.SetActive(true);
                colliderPublic.enabled = true;
                colliderPrivate.enabled = true;
            }
            else if (AccountInfo.guildInfo.auth == GuildAuthType.Manager)
            {
                goOpenChangeNotice.SetActive(true);
                colliderPublic.enabled = true;
                colliderPrivate.enabled = true;
            }

            togglePublic.value = (AccountInfo.guildInfo.access == GuildAccessType.Public);
            togglePrivate.value = (AccountInfo.guildInfo.access == GuildAccessType.Private);

        }

    }

    /// <summary>
    /// Guild chat tab: shows the guild header and rebuilds the whole chat list from
    /// AccountInfo.guildChat on every Refresh; messages are sent by submitting the input or
    /// pressing the send button.
    /// </summary>
    public class UIGuildTabTalk
    {
        protected UIGuild uiGuild;

        private GameObject goTabTalk;

        private GameObject goItem;

        private UILabel lblGuildname;
        private UILabel lblCount;
        private UILabel lblOpenState;
        private UISprite sprAccess;

        private UITable uiTable;

        private UIInput inputChat;

        public void Load(GameObject goRoot, UIGuild uiGuild)
        {
            this.uiGuild = uiGuild;

            goTabTalk = Util.FindGameObject(goRoot, "tab_talk");

            goItem = Util.FindGameObject(goTabTalk, "item");
            // The item object is a template: it stays inactive, and each chat row is a clone of
            // it.
            goItem.SetActive(false);

            lblGuildname = Util.GetComponent<UILabel>(goTabTalk, "guildinfo/lbl_guild_name");
            lblCount = Util.GetComponent<UILabel>(goTabTalk, "guildinfo/lbl_count");
            lblOpenState = Util.GetComponent<UILabel>(goTabTalk, "guildinfo/lbl_open_state");
            sprAccess = Util.GetComponent<UISprite>(goTabTalk, "guildinfo/spr_access");
            uiTable = Util.GetComponent<UITable>(goTabTalk, "scrollview/table");

            inputChat = Util.GetComponent<UIInput>(goTabTalk, "input_chat");
            // Pressing submit in the input and clicking the send button both run OnSendChat.
            EventDelegate.Add(inputChat.onSubmit, OnSendChat);
           

            GameObject goSendChat = Util.FindGameObject(goTabTalk, "btn_send_chat");
            UIEventListener.Get(goSendChat).onClick = (GameObject goc) =>
            {
                OnSendChat();
            };  
        }

        public void SetVisible(bool show)
        {
            goTabTalk.SetActive(show);

            if (show)
            {
                Refresh();
            }
        }

        // == Event == //
        void OnSendChat()
        {
            string text = inputChat.value;

            // Empty input is ignored, and so is input longer than GUILD_CHAT_MAX_LENGTH, with no
            // message and without clearing the box.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (inputChat.value.Length > GlobalData.GUILD_CHAT_MAX_LENGTH)
            {
                return;
            }

            // Names and notices with a prohibited word are refused, but chat text is sent with
            // those words replaced.
            text = TableManager.ChangeProhibitedWord(text);

            TMnSingleton<NetworkManager>.Instance.Send_Chat(ChatType.Guild, text);

            // The box clears only after a send; the chat list itself is not redrawn here.
            inputChat.value = string.Empty;
        }

        // == UI == //
        public void Refresh()
        {
            lblGuildname.text = AccountInfo.guildInfo.name;
            lblCount.text = string.Format("{0}/{1}", AccountInfo.guildInfo.members.Count, GlobalData.GUILD_MAX_MEMBERS);
            lblOpenState.text = (AccountInfo.guildInfo.access == GuildAccessType.Public) ? Tm.Text("T_UI_GUILD_PUBLIC") : Tm.Text("T_UI_GUILD_PRIVATE");
            sprAccess.spriteName = AccountInfo.guildInfo.access == GuildAccessType.Public ? "tok_lock" : "tok_unlock";


            // updat table
            NGUITools.DestroyChildren(uiTable.transform);
            // Each Refresh discards all rows and creates one per ChatInfo, so the work grows with
            // the chat history; an empty chatInfos leaves the table empty.
            List<ChatInfo> chatInfos = AccountInfo.guildChat.chatInfos;

            ChatInfo info = null;
            GameObject go = null;

            for (int i = 0; i < chatInfos.Count; i++)
            {
                info = chatInfos[i];
                go = Instantiate(goItem) as GameObject;

                Util.SetLabelText(go, "lbl_talk", Util.GetChatString(info));
                
                go.transform.parent = uiTable.transform;
                // Setting transform.parent keeps world scale, which alters localScale, so the
                // scale is reset to one; the clone is activated because the template is inactive.
                go.transform.localScale = Vector3.one;
                go.SetActive(true);

                UIGuildTalkItem talkItem = go.GetComponent<UIGuildTalkItem>();

                // The UIGuildTalkItem is optional; without it, the row keeps only the text set
                // above.
                if (talkItem != null)
                {
                    talkItem.SetData(info);
                }

            }

            // Asks the UITable to lay out the new rows on its next update.
            uiTable.repositionNow = true;


            
        }
    }

    /// <summary>
    /// Values for RefreshUI and the OnShow argument; Member and Talk need a guild, otherwise
    /// RefreshUI falls back to List.
    /// </summary>
    public enum TabType {
        List,
        Member,
        Talk,
    }

    /// <summary>
    /// Info selects guildInfo.members for the member list; Regist selects guildInfo.reserved.
    /// </summary>
    public enum MemberTab
    {
        Info,
        Regist
    }
}
