/*
 * Drives the in-game HUD. Awake resolves its widgets by hierarchy path, wires the button handlers
 * and registers the fixed skill buttons, then InitUI lays out the screen for the current state:
 * map entered or not, battle type, tutorial and guild. While it runs, UpdateUIProc polls
 * AccountInfo every 0.1 s and touches a widget only when its cached value changed, starting
 * count-up coroutines for gold and weight. Skill buttons live in skillButtons keyed by skill
 * index. Their handlers check the player, the button's cooldown and BeginSkill before moving the
 * pawn, messaging the server or running the sonar radar. Each long-running effect is kept in its
 * own Coroutine field, so a new start can stop the old one and OnHide can stop the refresh and
 * timer loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGameMain : MonoBehaviour
{
    UILabel lblGold;
    UILabel lblRank;
    UILabel lblTimer;
    /// <summary>
    /// Fade on a child sprite of the timer label. Its duration is halved in the last ten seconds of
    /// a PvP timer and later restored from tweenTimerDuration.
    /// </summary>
    TweenAlpha tweenAlphaTimer;
    Animation goldAnimation;

    UILabel lblNotice;
    UILabel lblGMNotice;

    UIGrid equipGrid;
    UISprite equipItemOrig;
    UISprite sprMedal;
    UILabel lblLeague;
    UILabel lblWeight;
    UISprite sprWeight;
    UILabel lblNickLevel;
    UISprite sprRewardGuage;
    UISprite sprRewardGuageBack;
    UISprite sprRewardItem;
    GameObject fxRewardItem;
    UISprite sprLeagueGuage;
    
    TweenTransform tweenTrans_message;
    TweenTransform tweenTrans_settings;
    TweenTransform tweenTrans_records;
    TweenTransform tweenTrans_stat;
    /// <summary>
    /// True while the left menu is expanded or expanding. The menu buttons flip it through
    /// ToggleMenu, and OnFinishExpand reads it to decide whether to hide the buttons when a tween
    /// ends.
    /// </summary>
    public bool expandMenu { get; protected set; }

    /// <summary>
    /// Reward slot anchors found by name in Awake, exposed read-only so other classes can reach
    /// their transforms.
    /// </summary>
    public Transform slotRewardGold { get; protected set; }
    public Transform slotRewardStat { get; protected set; }
    public Transform slotRewardWeight { get; protected set; }

    GameObject goRightButtons;

    UISprite sprOverlay;
    TweenAlpha tweenAlphaOverlay;

    /// <summary>
    /// goSonar is the single direction arrow used by the sonar skill; sonarList holds the three
    /// arrows that ProcUltraSonic points at several enemies at once.
    /// </summary>
    GameObject goSonar;
    TweenAlpha tweenAlpha_sonar;
    List<GameObject> sonarList = new List<GameObject>();

    UITable tableChat;
    GameObject goChatItem;
    UIInput inputChat;

    GameObject goAchieve;
    GameObject goHelp;
    GameObject goScreenShot;
    GameObject goStation;
    GameObject goRankWeight;
    GameObject goMenu;

    GameObject goChat;

    /// <summary>
    /// Highlight sprites on buttons, turned on to draw attention and off when the button is used.
    /// They are public fields, but Awake overwrites them by path lookup.
    /// </summary>
    public GameObject goFlickerRankWeight;
    public GameObject goFlickerAchieve;
    public GameObject goFlickerStat;
    public GameObject goFlickerRecords;
    public GameObject goFlickerMessage;
    /// <summary>
    /// Durations the timer and overlay fades had when Awake ran, captured before ProcTimer can
    /// halve them, so StopPvp, OnHide and ProcTimer can put the originals back.
    /// </summary>
    float tweenTimerDuration;
    float tweenOverLayDuration;

    /// <summary>
    /// Last values pushed to the widgets. -1 marks 'not yet shown', so on its first pass
    /// UpdateUIProc sees a change and fills each widget, as long as the account value is not -1
    /// itself.
    /// </summary>
    int gold = -1;
    int rank = -1;
    int killCount = -1;
    int league = -1;
    float weight = -1;
    int level = -1;

    /// <summary>
    /// Start and currently displayed values of the count-ups. A new count-up begins from the cur
    /// value, so an interrupted animation continues from what is on screen instead of jumping.
    /// </summary>
    float startWeight;
    float curWeight;
    float startGold;
    float curGold;
    /// <summary>
    /// Fill last written to the league gauge. UpdateUIProc recomputes the gauge whenever the
    /// sprite's fill no longer equals this, so a fill changed elsewhere is rewritten on the next
    /// poll.
    /// </summary>
    float leagueFillAmount = -1f;

    /// <summary>
    /// Cached achievement flags, so the achievement button and its highlight change only when
    /// AccountInfo's flags change.
    /// </summary>
    bool hasAchieveProgress;
    bool hasAchieveCanReward;
    /// <summary>
    /// Last seen count of unspent stat points; -1 makes the first poll set the stat highlight.
    /// </summary>
    int leftStat = -1;

    /// <summary>
    /// Keyed by the skill table Index. Dictionary.Add throws on a duplicate key, so a natural skill
    /// that shares an index with a fixed skill would fail in InitCharSkills.
    /// </summary>
    Dictionary<int, UISkillButton> skillButtons = new Dictionary<int, UISkillButton>();

    void Awake()
    {
        GameObject btn = null;
        slotRewardGold = Util.FindGameObject(gameObject, "slot_reward_gold").transform;
        slotRewardStat = Util.FindGameObject(gameObject, "slot_reward_stat").transform;
        slotRewardWeight = Util.FindGameObject(gameObject, "slot_reward_weight").transform;

        // Labels start at "0" until the first UpdateUIProc pass writes real values.
        lblGold = Util.GetComponent<UILabel>(gameObject, "top/gold/lbl_gold");
        lblGold.text = "0";
        lblRank = Util.GetComponent<UILabel>(gameObject, "top/rank/lbl_rank");
        lblRank.text = "0";
        lblTimer = Util.GetComponent<UILabel>(gameObject, "top/lbl_timer");
        tweenAlphaTimer = Util.GetComponent<TweenAlpha>(gameObject, "top/lbl_timer/spr_up");
        goldAnimation = Util.GetComponent<Animation>(gameObject, "top/gold/Sprite");


        lblNotice = Util.GetComponent<UILabel>(gameObject, "top/lbl_notice");
        lblGMNotice = Util.GetComponent<UILabel>(gameObject, "top/lbl_gm_notice");

        // equipItemOrig is a template: InitUI clones it once per reserved item and activates the
        // clones inside equipGrid.
        equipGrid = Util.GetComponent<UIGrid>(gameObject, "top/equip_items/grid");
        equipItemOrig = Util.GetComponent<UISprite>(gameObject, "top/equip_items/spr_item_orig");
        sprMedal = Util.GetComponent<UISprite>(gameObject, "top/spr_medal");
        lblLeague = Util.GetComponent<UILabel>(gameObject, "top/lbl_league");
        lblWeight = Util.GetComponent<UILabel>(gameObject, "bottom/desc/spr_bottom/lbl_weight");
        lblWeight.text = "0";
        sprWeight = Util.GetComponent<UISprite>(gameObject, "bottom/desc/spr_bottom/spr_unit");
        lblNickLevel = Util.GetComponent<UILabel>(gameObject, "bottom/desc/lbl_nick_level");
        sprRewardGuageBack = Util.GetComponent<UISprite>(gameObject, "bottom/desc/reward/spr_reward_guage_back");
        sprRewardGuage = Util.GetComponent<UISprite>(gameObject, "bottom/desc/reward/spr_reward_guage");
        sprRewardItem = Util.GetComponent<UISprite>(gameObject, "bottom/desc/reward/spr_reward_item_back/spr_reward_item");
        fxRewardItem = Util.FindGameObject(gameObject, "bottom/desc/reward/spr_reward_item_back/fx_ui_reward");
        // The reward icon and its effect start empty and hidden. UpdateWeight picks the icon from
        // the next weight reward and turns the effect on once the gauge reaches 90%.
        sprRewardItem.spriteName = string.Empty;
        fxRewardItem.SetActive(false);
        sprLeagueGuage = Util.GetComponent<UISprite>(gameObject, "bottom/desc/spr_bottom/spr_league_guage");

        GameObject goLeftButtons = Util.FindGameObject(gameObject, "bottom/left");

        // Each left-menu button has a TweenTransform that ToggleMenu plays forward to expand and
        // in reverse to collapse.
        btn = Util.FindGameObject(goLeftButtons, "btn_message");
        tweenTrans_message = Util.GetComponent<TweenTransform>(btn);
        UIEventListener.Get(btn).onClick = OnMessage;

        btn = Util.FindGameObject(goLeftButtons, "btn_settings");
        tweenTrans_settings = Util.GetComponent<TweenTransform>(btn);
        UIEventListener.Get(btn).onClick = OnSettings;

        btn = Util.FindGameObject(goLeftButtons, "btn_records");
        tweenTrans_records = Util.GetComponent<TweenTransform>(btn);
        UIEventListener.Get(btn).onClick = OnRankings;

        btn = Util.FindGameObject(goLeftButtons, "btn_stat");
        tweenTrans_stat = Util.GetComponent<TweenTransform>(btn);
        UIEventListener.Get(btn).onClick = OnStat;
        // Only the stat button's tween reports completion, so all four menu buttons are hidden
        // when this one tween finishes reversing.
        EventDelegate.Add(tweenTrans_stat.onFinished, OnFinishExpand);

        goMenu = Util.FindGameObject(goLeftButtons, "btn_menu");
        UIEventListener.Get(goMenu).onClick = OnMenu;

        goScreenShot = Util.FindGameObject(gameObject, "top/btn_screenshot");
        UIEventListener.Get(goScreenShot).onClick = OnScreenShot;

        goHelp = Util.FindGameObject(gameObject, "top/btn_help");
        UIEventListener.Get(goHelp).onClick = OnHelp;

        goRankWeight = Util.FindGameObject(gameObject, "top/btn_rank_weight");
        UIEventListener.Get(goRankWeight).onClick = OnRankWeight;
        btn = Util.FindGameObject(gameObject, "top/gold");
        UIEventListener.Get(btn).onClick = OnStore;

        goAchieve = Util.FindGameObject(gameObject, "top/btn_achieve");
        UIEventListener.Get(goAchieve).onClick = OnAchieve;

        goStation = Util.FindGameObject(gameObject, "top/btn_station");
        UIEventListener.Get(goStation).onClick = OnStation;

        btn = Util.FindGameObject(gameObject, "bottom/left/btn_guild");
        UIEventListener.Get(btn).onClick = OnGuild;

        goRightButtons = Util.FindGameObject(gameObject, "bottom/right");

        // The four fixed skill buttons are stored under their table Index, but later lookups use
        // the Defines constants, so each Defines value must equal the Index of the skill it
        // initialises.
        UISkillButton skillButton = null;
        skillButton = new UISkillButton();
        skillButton.Init(
            Defines.skillSonar,
            goRightButtons,
            "btn_sonar",
            "spr_cooltime",
            OnSonar);
        skillButtons.Add(skillButton.tblSkill.Index, skillButton);

        skillButton = new UISkillButton();
        skillButton.Init(
            Defines.skillNest,
            goRightButtons,
            "btn_exit",
            "spr_cooltime",
            OnNest);
        skillButtons.Add(skillButton.tblSkill.Index, skillButton);


        skillButton = new UISkillButton();
        skillButton.Init(
            Defines.skillShield,
            goRightButtons,
            "btn_shield",
            "spr_cooltime",
            OnShield);
        skillButtons.Add(skillButton.tblSkill.Index, skillButton);

        skillButton = new UISkillButton();
        skillButton.Init(
            Defines.skillPortal,
            goRightButtons,
            "btn_portal",
            "spr_cooltime",
            OnPortal);
        skillButtons.Add(skillButton.tblSkill.Index, skillButton);

        sprOverlay = Util.GetComponent<UISprite>(gameObject, "overlay");
        sprOverlay.height = Util.QueryFullSizeHeight(sprOverlay.height);
        tweenAlphaOverlay = Util.GetComponent<TweenAlpha>(gameObject, "overlay");

        goSonar = Util.FindGameObject(gameObject, "sonar");
        tweenAlpha_sonar = Util.GetComponent<TweenAlpha>(goSonar);
        sonarList.Add(Util.FindGameObject(gameObject, "sonar1"));
        sonarList.Add(Util.FindGameObject(gameObject, "sonar2"));
        sonarList.Add(Util.FindGameObject(gameObject, "sonar3"));

        // goChatItem is the chat line template; it stays hidden so only the clones made by
        // RefreshChat show.
        tableChat = Util.GetComponent<UITable>(gameObject, "chat/scrollview/table");
        goChatItem = Util.FindGameObject(gameObject, "chat/item");
        goChatItem.SetActive(false);

        inputChat = Util.GetComponent<UIInput>(gameObject, "chat/input_chat");
        // Submitting the input and tapping the send button both go to OnSendChat.
        EventDelegate.Add(inputChat.onSubmit, OnSendChat);
        goChat = Util.FindGameObject(gameObject, "chat");
        btn = Util.FindGameObject(gameObject, "chat/input_chat/btn_send_chat");
        UIEventListener.Get(btn).onClick = (go) => { OnSendChat(); };

        goChat.SetActive(false);

        tweenTimerDuration = tweenAlphaTimer.duration;
        tweenOverLayDuration = tweenAlphaOverlay.duration;

        goFlickerRankWeight = Util.FindGameObject(gameObject, "top/btn_rank_weight/Sprite");
        goFlickerAchieve = Util.FindGameObject(gameObject, "top/btn_achieve/Sprite");
        goFlickerStat = Util.FindGameObject(gameObject, "bottom/left/btn_stat/Sprite");
        goFlickerRecords = Util.FindGameObject(gameObject, "bottom/left/btn_records/Sprite");
        goFlickerMessage = Util.FindGameObject(gameObject, "bottom/left/btn_message/Sprite");

        // The attention highlights start off; UpdateUIProc, ToggleMenu and InitUI turn them on
        // from account state.
        goFlickerRankWeight.SetActive(false);
        goFlickerAchieve.SetActive(false);
        goFlickerStat.SetActive(false);
        goFlickerRecords.SetActive(false);
        goFlickerMessage.SetActive(false);

        // Collapsing the menu and laying out the HUD come last, after the fields above are
        // assigned, because both read them.
        ToggleMenu(false);
        InitUI();
    }

    /// <summary>
    /// Character table row that the natural-skill buttons were last built for; null until
    /// InitCharSkills first runs.
    /// </summary>
    TableChar skillChar;

    void InitCharSkills()
    {
        // This is the current pawn's character row. Comparing it by reference with skillChar makes
        // repeated InitUI calls return early instead of rebuilding the buttons.
        TableChar tblChar = AccountInfo.pawnInfo.tblChar;
        // The buttons follow the fish chosen in the station: the last fish's own skills make way.
        if (skillChar == tblChar)
            return;
        // Remove returns false for an absent key, so a previous fish with no natural skill (index
        // 0) does no harm. Removing before adding matters: if the new fish shares a skill index
        // with the old one, e.g. 7, adding 7 while the old entry remains would throw.
        if (skillChar != null)
        {
            skillButtons.Remove(skillChar.NaturalSkill1);
            skillButtons.Remove(skillChar.NaturalSkill2);
        }
        skillChar = tblChar;
        GameObject btn = null;
        UISkillButton skillButton = null;

        // A natural skill index of 0 or below means the slot is empty. Its button is hidden and no
        // dictionary entry is made, which InitUI relies on by testing the same > 0 condition
        // before indexing.
        if (tblChar.NaturalSkill1 > 0)
        {
            skillButton = new UISkillButton();
            skillButton.Init(
                tblChar.NaturalSkill1,
                goRightButtons,
                "btn_skill1",
                "spr_cooltime",
                OnSkill1);
            skillButtons.Add(skillButton.tblSkill.Index, skillButton);
        }
        else
        {
            btn = Util.FindGameObject(goRightButtons, "btn_skill1");
            btn.SetActive(false);
        }

        if (tblChar.NaturalSkill2 > 0)
        {
            skillButton = new UISkillButton();
            skillButton.Init(
                tblChar.NaturalSkill2,
                goRightButtons,
                "btn_skill2",
                "spr_cooltime",
                OnSkill2);
            skillButtons.Add(skillButton.tblSkill.Index, skillButton);
        }
        else
        {
            btn = Util.FindGameObject(goRightButtons, "btn_skill2");
            btn.SetActive(false);
        }
    }

    public void InitUI()
    {
        // Natural-skill buttons must be registered before the battle-type branches below index
        // skillButtons with the character's natural skills.
        InitCharSkills();
        // Timer and notice labels start hidden. The battle branch shows the timer again only for
        // modes other than Peace and Drain, and ShowNotice/ShowGMNotice show the notices.
        lblTimer.gameObject.SetActive(false);
        lblNotice.gameObject.SetActive(false);
        lblGMNotice.gameObject.SetActive(false);

        // The equipment row exists only for a living player inside a map. It is rebuilt from
        // scratch each time: old clones are destroyed and one clone is added per reserved item id,
        // skipping ids with no item row. For example, ids [3, 99, 5] with no row for 99 give two
        // icons.
        if (AccountInfo.mapEntered == false || AccountInfo.dead)
        {
            equipGrid.gameObject.SetActive(false);
        }
        else
        {
            equipGrid.gameObject.SetActive(true);
            NGUITools.DestroyChildren(equipGrid.transform);
            List<int> reservedItems = LocalInfo.reservedItems;
            TableItem tblItem = null;
            for (int i = 0; i < reservedItems.Count; ++i)
            {
                tblItem = TableManager.GetTableItem(reservedItems[i]);
                if (tblItem == null)
                    continue;
                GameObject newObj = Instantiate(equipItemOrig.gameObject) as GameObject;
                newObj.SetActive(true);
                UISprite spr = Util.GetComponent<UISprite>(newObj);
                spr.spriteName = tblItem.IconName;
                equipGrid.AddChild(newObj.transform);
                // Setting a Transform's parent keeps its world scale, so the local scale is reset
                // to one to fit the grid.
                newObj.transform.localScale = Vector3.one;
            }
            equipGrid.Reposition();
        }

        // The achievement button and highlight follow the account flags; the not-in-map and
        // tutorial branches below force them hidden.
        goAchieve.SetActive(AccountInfo.hasAchieveProgress);
        goFlickerAchieve.SetActive(AccountInfo.hasAchieveCanReward);

        // The skill area starts hidden with every cooldown cover off; only the in-map branch shows
        // it again.
        goRightButtons.SetActive(false);
        foreach (UISkillButton btn in skillButtons.Values)
        {
            btn.SetActiveCover(false);
        }
        sprOverlay.gameObject.SetActive(false);
        goSonar.SetActive(false);
        for (int i = 0; i < sonarList.Count; ++i)
        {
            sonarList[i].SetActive(false);
        }
        TableChar tblChar = AccountInfo.pawnInfo.tblChar;

        // Inside a map the reward gauge, screenshot and station buttons show and help hides.
        // Outside a map it is the reverse, and the achievement widgets are forced off.
        if (AccountInfo.mapEntered)
        {
            sprRewardGuage.transform.parent.gameObject.SetActive(true);
            goHelp.SetActive(false);
            goScreenShot.SetActive(true);
            goStation.SetActive(true);
            // Peace shows only the portal skill. Drain and the other modes show the combat
            // skills. Drain reuses the nest button with the portal icon and hides the timer and
            // overlay.
            if (AccountInfo.battleType == BattleType.Peace)
            {
                goRightButtons.SetActive(true);
                // These indexers throw KeyNotFoundException for a missing key. The natural-skill
                // lookups are guarded by the same > 0 test that InitCharSkills used to decide
                // whether to register them.
                skillButtons[Defines.skillSonar].SetActiveButton(false);
                skillButtons[Defines.skillNest].SetActiveButton(false);
                skillButtons[Defines.skillShield].SetActiveButton(false);
                skillButtons[Defines.skillPortal].SetActiveButton(true);
                skillButtons[Defines.skillPortal].SetIcon(Defines.sprPortal);
                if (tblChar.NaturalSkill1 > 0)
                    skillButtons[tblChar.NaturalSkill1].SetActiveButton(false);

                if (tblChar.NaturalSkill2 > 0)
                    skillButtons[tblChar.NaturalSkill2].SetActiveButton(false);
            }
            else if (AccountInfo.battleType == BattleType.Drain)
            {
                lblTimer.gameObject.SetActive(false); ;
                sprOverlay.gameObject.SetActive(false);
                goRightButtons.SetActive(true);
                skillButtons[Defines.skillSonar].SetActiveButton(true);
                skillButtons[Defines.skillNest].SetActiveButton(true);
                skillButtons[Defines.skillShield].SetActiveButton(true);
                skillButtons[Defines.skillPortal].SetActiveButton(false);
                skillButtons[Defines.skillNest].SetIcon(Defines.sprPortal);
                if (tblChar.NaturalSkill1 > 0)
                    skillButtons[tblChar.NaturalSkill1].SetActiveButton(true);

                if (tblChar.NaturalSkill2 > 0)
                    skillButtons[tblChar.NaturalSkill2].SetActiveButton(true);
            }
            else
            {
                lblTimer.gameObject.SetActive(true); ;
                sprOverlay.gameObject.SetActive(true);
                goRightButtons.SetActive(true);
                skillButtons[Defines.skillSonar].SetActiveButton(true);
                skillButtons[Defines.skillNest].SetActiveButton(true);
                skillButtons[Defines.skillShield].SetActiveButton(true);
                skillButtons[Defines.skillPortal].SetActiveButton(false);
                skillButtons[Defines.skillNest].SetIcon(Defines.sprNest);
                if (tblChar.NaturalSkill1 > 0)
                    skillButtons[tblChar.NaturalSkill1].SetActiveButton(true);

                if (tblChar.NaturalSkill2 > 0)
                    skillButtons[tblChar.NaturalSkill2].SetActiveButton(true);
            }
            // Cover state is recomputed for each registered button after the visibility changes
            // above.
            RefreshSkillCover();
        }
        else
        {
            goAchieve.SetActive(false);
            goFlickerAchieve.SetActive(false);
            goHelp.SetActive(true);
            goScreenShot.SetActive(false);
            goStation.SetActive(false);
        }

        // The tutorial block runs last so its choices win over the map branch. Of these buttons
        // only the station stays visible, and the portal skill is hidden.
        if (TutorialManager.Instance.isTutorialMode)
        {
            goAchieve.SetActive(false);
            goFlickerAchieve.SetActive(false);
            goHelp.SetActive(false);
            goScreenShot.SetActive(false);
            goStation.SetActive(true);
            goRankWeight.SetActive(false);
            goMenu.SetActive(false);
            skillButtons[Defines.skillPortal].SetActiveButton(false);
        }

        // Without a guild id the chat panel is hidden. With one, recent messages are redrawn and
        // the input starts closed until OnGuild opens it.
        if (string.IsNullOrEmpty(AccountInfo.guildInfo.gid))
        {
            goChat.SetActive(false);
        }
        else
        {
            RefreshChat();
            inputChat.gameObject.SetActive(false);
        }
        // Rebuilding the HUD hid the radar arrows, so the ultrasonic radar is restarted when a
        // living, non-reviving player still has the UltraSonic buff.
        if (PawnManager.Instance.player != null && !PawnManager.Instance.player.IsDead() && !PawnManager.Instance.player.IsAutoRevival() && PawnManager.Instance.player.HasBuff(AffectType.UltraSonic))
        {
            BeginUltraSonic();
        }
        // The menu is collapsed only while hasDead is false; when it is true, the current menu
        // state is left as it is.
        if (AccountInfo.hasDead == false)
            ToggleMenu(false);
    }

    void OnShow()
    {
        InitUI();
        // Hiding stops the refresh loop and its count-ups, so each show starts it again and
        // refills the counted widgets.
        if (coroutine == null)
        {
            // Setting these three to -1 makes the next poll see them as changed. It restarts the
            // gold and weight count-ups from the numbers already on screen and rewrites the league
            // label and gauge, while the other cached values are kept.
            gold = league = -1;
            weight = -1;
            coroutine = StartCoroutine(UpdateUIProc());
        }
    }

    /// <summary>
    /// Stops each running loop and clears its field so the null checks elsewhere treat it as not
    /// running. A stopped PvP timer also gets its fade durations back, because ProcTimer may have
    /// halved them.
    /// </summary>
    void OnHide()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        if (coroutineTimer != null)
        {
            StopCoroutine(coroutineTimer);
            coroutineTimer = null;
            tweenAlphaTimer.duration = tweenTimerDuration;
            tweenAlphaOverlay.duration = tweenOverLayDuration;
        }
        if (coroutineNotice != null)
        {
            StopCoroutine(coroutineNotice);
            coroutineNotice = null;
        }
        if (coroutineMyRank != null)
        {
            StopCoroutine(coroutineMyRank);
            coroutineMyRank = null;
        }
        if (coroutineRefreshFriendList != null)
        {
            StopCoroutine(coroutineRefreshFriendList);
            coroutineRefreshFriendList = null;
        }
    }

    void OnGuild(GameObject go)
    {
        // In the lobby, guild data is requested at most once per Defines.guildReqInterval. Inside
        // that window the guild window opens with cached data: on the list tab without a guild, on
        // the talk tab with one. The timestamp is kept in Defines rather than on this instance.
        if (TMnSingleton<SceneManager>.Instance.current.GetType() == typeof(SceneLobby))
        {
            if (Time.time - Defines.lastGuildReq < Defines.guildReqInterval)
            {
                if (string.IsNullOrEmpty(AccountInfo.guildInfo.gid))
                    UIManager.RefreshGuildUI(UIGuild.TabType.List);
                else
                    UIManager.RefreshGuildUI(UIGuild.TabType.Talk);
            }
            else
            {
                TMnSingleton<NetworkManager>.Instance.Send_RefreshGuild();
                Defines.lastGuildReq = Time.time;
            }
        }
        else
        {
            // Outside the lobby this button toggles the chat input. Opening it redraws recent chat
            // first. Closing it restarts the 5 s timer so the panel hides 5 s later, because
            // CloseChatProc hides the panel only while the input is closed.
            if (!inputChat.gameObject.activeSelf)
            {
                RefreshChat();
            }
            else
            {
                if (coroutineCloseChat != null)
                    StopCoroutine(coroutineCloseChat);
                coroutineCloseChat = StartCoroutine(CloseChatProc());
            }
            inputChat.gameObject.SetActive(!inputChat.gameObject.activeSelf);
        }
    }

    void OnStation(GameObject go)
    {
        // In the single-player tutorial the trip is local: flags are set and the lobby scene loads
        // between a 0.5 s fade out and a 0.5 s fade in. Other tutorials and normal play ask the
        // server.
        if (TutorialManager.Instance.isTutorialMode)
        {
            if (TutorialManager.Instance.tutorialType == TutorialType.Alone)
            {
                AccountInfo.gotoStation = true;
                AccountInfo.mapEntered = false;
                AccountInfo.mapIndex = 0;
                UIManager.Fade(FadeType.Out, 0.5f, () =>
                {
                    TMnSingleton<SceneManager>.Instance.SetNextScene(typeof(SceneLobby), "lobby");
                    UIManager.Fade(FadeType.In, 0.5f, null);
                });
            }
            else
                TMnSingleton<NetworkManager>.Instance.Send_GotoStation();
        }
        else
        {
            // With reserved items the request waits for a confirmation prompt, and only its OK
            // callback sends.
            if (LocalInfo.reservedItems.Count > 0)
            {
                UIManager.OkCancel(Tm.Text("T_UI_MAIN_GOTO_STATION"), () =>
                {
                    TMnSingleton<NetworkManager>.Instance.Send_GotoStation();
                });
            }
            else
            {
                TMnSingleton<NetworkManager>.Instance.Send_GotoStation();
            }
        }
    }

    void OnMessage(GameObject go)
    {
        // Revenge-list requests are throttled. Within Defines.revengeReqInterval of the last
        // request the record window opens directly; otherwise a request is sent and this method
        // opens nothing. lastReqRevenge starts at minus the interval, so at Time.time 0 the gap
        // equals the interval, is not less, and the first tap requests.
        if (Time.time - lastReqRevenge < Defines.revengeReqInterval)
        {
            UIManager.Instance.record.Show();
        }
        else
        {
            TMnSingleton<NetworkManager>.Instance.Send_RevengeList();
            lastReqRevenge = Time.time;
        }
        goFlickerMessage.SetActive(false);
        // Each left-menu action flips the menu state, so tapping a button on the open menu
        // collapses it.
        ToggleMenu(!expandMenu);
    }

    void OnSettings(GameObject go)
    {
        UIManager.Instance.settings.Show();
        ToggleMenu(!expandMenu);
    }

    void OnRankings(GameObject go)
    {
        // Ranking requests are throttled to one per 3 s, and are sent only while the weekly
        // ranking is in the Playing state; otherwise the window shows cached data. The timestamp
        // is set even when no request was sent.
        if (Time.time - lastReqRankTime < 3f)
            UIManager.Instance.rankings.Show();
        else
        {
            if (AccountInfo.rankingState == RankingState.Playing)
                TMnSingleton<NetworkManager>.Instance.Send_WeekRank();
            else
                UIManager.Instance.rankings.Show();
            lastReqRankTime = Time.time;
        }
        goFlickerRecords.SetActive(false);
        ToggleMenu(!expandMenu);
    }

    /// <summary>
    /// lastReqRankTime is shared by OnRankings and OnRankWeight, so a request from either one
    /// counts for both. For example, a weekly request at t=10 makes a weight-rank tap at t=11 open
    /// its window without requesting, if Defines.rankReqIntervalWeight exceeds 1. Starting at -3
    /// lets a first rankings tap at time 0 request, since 0 - (-3) is not under 3.
    /// </summary>
    float lastReqRankTime = -3;
    float lastReqRevenge = -Defines.revengeReqInterval;
    public float lastReqFriendRanking = -Defines.friendRankingReqInterval;

    public void OpenFriendRanking()
    {
    }

    void OnStat(GameObject go)
    {
        UIManager.Instance.stat.Show();
        goFlickerStat.SetActive(false);
        // Clearing the pending stat-reward flag keeps ToggleMenu from turning the highlight back
        // on.
        AccountInfo.hasStatReward = false;
        ToggleMenu(!expandMenu);
    }

    void OnMenu(GameObject go)
    {
        ToggleMenu(!expandMenu);
    }

    public void OpenMenu()
    {
        ToggleMenu(true);
    }

    void OnScreenShot(GameObject go)
    {
        Texture2D tex = null;
        string savePath = string.Empty;
        // Util.TakeScreenshot fills tex and savePath through ref parameters, and both are passed
        // to the screenshot window.
        Util.TakeScreenshot(Screen.width, Screen.height, ref tex, ref savePath);

        UIScreenShotInfo info = new UIScreenShotInfo(true, tex, savePath);
        UIManager.Instance.screenshot.Show(info);
    }

    void OnHelp(GameObject go)
    {
        UIManager.Instance.help.Show();
    }

    public void RefreshChat()
    {
        // The chat panel appears only in the game scene; elsewhere it is hidden and the method
        // stops.
        if (TMnSingleton<SceneManager>.Instance.current.GetType() == typeof(SceneGame))
            goChat.SetActive(true);
        else
            goChat.SetActive(false);

        if (goChat.activeSelf == false)
            return;

        NGUITools.DestroyChildren(tableChat.transform);

        List<ChatInfo> chatInfos = AccountInfo.guildChat.chatInfos;
        List<ChatInfo> recentChats = null;
        // With no messages, the old lines are already destroyed and the close timer is left as it
        // was.
        if (chatInfos.Count <= 0)
            return;
        // Takes the last two messages, or the only one. With 5 messages, GetRange(3, 2) yields
        // indices 3 and 4.
        if (chatInfos.Count >= 2)
            recentChats = chatInfos.GetRange(chatInfos.Count - 2, 2);
        else
            recentChats = chatInfos.GetRange(chatInfos.Count - 1, 1);
        ChatInfo chatInfo = null;
        GameObject newObj = null;
        int num = 0;
        for (int i = 0; i < recentChats.Count; ++i)
        {
            chatInfo = recentChats[i];
            // Lines older than one minute of server time are skipped. TotalMinutes > 1 keeps a
            // message exactly 60 s old and drops one 61 s old.
            if ((AccountInfo.ServerNow - chatInfo.date).TotalMinutes > 1)
                continue;
            newObj = GameObject.Instantiate(goChatItem) as GameObject;
            Util.SetLabelText(newObj, "lbl_talk", Util.GetChatString(chatInfo));
            newObj.transform.parent = tableChat.transform;
            newObj.transform.localScale = Vector3.one;
            newObj.SetActive(true);
            ++num;
        }
        // repositionNow asks the table to lay out the new lines.
        tableChat.repositionNow = true;
        if (coroutineCloseChat != null)
        {
            StopCoroutine(coroutineCloseChat);
            coroutineCloseChat = null;
        }
        // The auto-close timer restarts only when at least one line was shown. With none, the old
        // timer is stopped and the panel stays as it is.
        if (num > 0)
        {
            coroutineCloseChat = StartCoroutine(CloseChatProc());
        }
    }

    Coroutine coroutineCloseChat;

    /// <summary>
    /// Waits 5 s, then hides the chat panel unless the input is open, and clears its own field so
    /// callers see it as finished.
    /// </summary>
    IEnumerator CloseChatProc()
    {
        yield return new WaitForSeconds(5);

        if (inputChat.gameObject.activeSelf == false)
            goChat.SetActive(false);

        coroutineCloseChat = null;
        yield break;
    }

    void OnSendChat()
    {
        string sendMsg = inputChat.value;

        // Empty or too-long text is rejected without clearing the input, so the player can edit
        // it. Accepted text has prohibited words replaced before it goes to the guild channel.
        if (string.IsNullOrEmpty(sendMsg))
            return;

        if (GlobalData.GUILD_CHAT_MAX_LENGTH < sendMsg.Length)
            return;

        sendMsg = TableManager.ChangeProhibitedWord(sendMsg);

        TMnSingleton<NetworkManager>.Instance.Send_Chat(ChatType.Guild, sendMsg);

        inputChat.value = string.Empty;

        // Sending restarts the 5 s close timer; the panel itself stays while the input remains
        // open.
        if (coroutineCloseChat != null)
            StopCoroutine(coroutineCloseChat);
        coroutineCloseChat = StartCoroutine(CloseChatProc());
    }


    void OnRankWeight(GameObject go)
    {
        // Blocked in the tutorial with a notice. Otherwise it uses the same throttle as the weekly
        // ranking, with Defines.rankReqIntervalWeight as the window and the shared
        // lastReqRankTime.
        if (TutorialManager.Instance.isTutorialMode)
        {
            UIManager.Verify(Tm.Text("TUTORIAL_CANT_USE"), null);
            return;
        }

        if (Time.time - lastReqRankTime < Defines.rankReqIntervalWeight)
            UIManager.Instance.weightRank.Show();
        else
        {
            TMnSingleton<NetworkManager>.Instance.Send_RealtimeRank();
            lastReqRankTime = Time.time;
        }
        goFlickerRankWeight.SetActive(false);
    }

    void OnStore(GameObject go)
    {
        // The gold display can be tapped, but it only shows a cannot-use message.
        UIManager.Verify(Tm.Text("T_UI_COMMON_CANT_USE"));
    }

    void OnAchieve(GameObject go)
    {
        UIManager.Instance.achieve.Show();
    }

    public void ShowNotice(string notice, float period, float interval = 5, int count = 1)
    {
        // A visible GM notice takes priority: normal notices are dropped while it shows, not
        // queued. A new normal notice replaces a running one.
        if (lblGMNotice.gameObject.activeSelf)
            return;
        if (coroutineNotice != null)
            StopCoroutine(coroutineNotice);
        coroutineNotice = StartCoroutine(ProcNotice(notice, lblNotice, period, interval, count));
    }

    /// <summary>
    /// A GM notice always starts: it stops whichever notice coroutine is running and hides the
    /// normal label. Both kinds share coroutineNotice, so only one notice runs at a time.
    /// </summary>
    public void ShowGMNotice(string notice, float period, float interval = 5, int count = 1)
    {
        if (coroutineNotice != null)
        {
            StopCoroutine(coroutineNotice);
            lblNotice.gameObject.SetActive(false);
        }
        coroutineNotice = StartCoroutine(ProcNotice(notice, lblGMNotice, period, interval, count));
    }

    /// <summary>
    /// Each round shows the text at full alpha for period seconds, fades alpha linearly to zero
    /// over 1 s, hides the label and waits interval seconds. For example, period 3, interval 5 and
    /// count 2 run 3+1+5 twice, 18 s in total. A count of 0 or less shows nothing.
    /// </summary>
    IEnumerator ProcNotice(string notice, UILabel label, float period, float interval, int count)
    {
        int doneCount = 0;
        while (doneCount < count)
        {
            label.gameObject.SetActive(true);
            label.text = notice;
            label.alpha = 1.0f;
            yield return new WaitForSeconds(period);
            float fadeTime = 1f;
            float startTime = Time.time;
            float elapsedTime = 0f;
            // Alpha is computed from real elapsed time each frame, so the value set on the last
            // frame can fall slightly below zero before the label is hidden.
            while (elapsedTime <= fadeTime)
            {
                elapsedTime = Time.time - startTime;
                label.alpha = 1f - (elapsedTime / fadeTime);
                yield return null;
            }
            label.gameObject.SetActive(false);
            ++doneCount;

            yield return new WaitForSeconds(interval);
        }

        yield break;
    }

    public void ToggleMenu(bool expand)
    {
        // Expanding restarts the 7 s auto-collapse timer, so an open menu closes by itself 7 s
        // after the last expand.
        expandMenu = expand;
        if (expand)
        {
            if (coroutineCloseMenu != null)
                StopCoroutine(coroutineCloseMenu);
            coroutineCloseMenu = StartCoroutine(ProcCloseMenu());

            // A pending stat reward is consumed here: the highlight turns on and the flag clears,
            // so it fires once per reward.
            if (AccountInfo.hasStatReward)
            {
                goFlickerStat.SetActive(true);
                AccountInfo.hasStatReward = false;
            }
            // The message highlight is recomputed from the new-mail state on each expand.
            if (AccountInfo.hasNewMail())
            {
                goFlickerMessage.SetActive(true);
            }
            else
            {
                goFlickerMessage.SetActive(false);
            }
            // The buttons are activated again before the forward tweens, because OnFinishExpand
            // deactivates them after a collapse.
            tweenTrans_message.gameObject.SetActive(true);
            tweenTrans_settings.gameObject.SetActive(true);
            tweenTrans_records.gameObject.SetActive(true);
            tweenTrans_stat.gameObject.SetActive(true);
            tweenTrans_message.PlayForward();
            tweenTrans_settings.PlayForward();
            tweenTrans_records.PlayForward();
            tweenTrans_stat.PlayForward();
        }
        else
        {
            // Collapsing only reverses the tweens; OnFinishExpand hides the buttons later, when
            // the stat button's tween finishes.
            tweenTrans_message.PlayReverse();
            tweenTrans_settings.PlayReverse();
            tweenTrans_records.PlayReverse();
            tweenTrans_stat.PlayReverse();
        }
    }

    void OnFinishExpand()
    {
        // The tween reports finishing in both directions. The buttons are deactivated only when
        // expandMenu is false, after a collapse, so a forward finish leaves them visible.
        if (expandMenu == false)
        {
            tweenTrans_message.gameObject.SetActive(false);
            tweenTrans_settings.gameObject.SetActive(false);
            tweenTrans_records.gameObject.SetActive(false);
            tweenTrans_stat.gameObject.SetActive(false);
        }
    }

    IEnumerator ProcCloseMenu()
    {
        yield return new WaitForSeconds(7f);
        ToggleMenu(false);
    }

    public void BeginPvp(float period)
    {
        // StopPvp clears the previous match's timer and sonar and rebuilds the HUD, which shows
        // the PvP timer label and overlay again for combat modes.
        StopPvp();
        InitUI();
        // The match opens with a free sonar sweep. ProcSonar runs with useGold false, so there is
        // no gold check and no UseSkill message, and it runs only if BeginSkill accepts the skill.
        coroutineTimer = StartCoroutine(ProcTimer(period));
        Pawn pawn = PawnManager.Instance.player;
        if (pawn == null)
            return;
        bool ret = pawn.BeginSkill(Defines.skillSonar);
        if (!ret)
            return;
        coroutineSonar = StartCoroutine(ProcSonar(false, Defines.skillSonar));
    }

    public void StopPvp()
    {
        // Fade durations are restored because ProcTimer halves them in the last 10 s. Rebuilding
        // the HUD afterwards hides the sonar arrow that the stopped coroutine may have left on.
        if (coroutineTimer != null)
        {
            StopCoroutine(coroutineTimer);
            coroutineTimer = null;
            tweenAlphaTimer.duration = tweenTimerDuration;
            tweenAlphaOverlay.duration = tweenOverLayDuration;
        }
        if (coroutineSonar != null)
        {
            StopCoroutine(coroutineSonar);
            coroutineSonar = null;
        }
        InitUI();
    }

    IEnumerator ProcTimer(float period)
    {
        UpdateTimer lifeTimer = new UpdateTimer(period, true);

        while (lifeTimer.isTimed == false)
        {
            // Shows whole seconds left, truncated: with period 60 and 0.4 s elapsed, 59.6 becomes
            // 59.
            lblTimer.text = Util.GetTimerString((int)(period - lifeTimer.elapsedTime));
            // With under 10 s left, the timer and overlay fades run at half their captured
            // duration, twice as fast.
            if (lifeTimer.leftTime < 10f)
            {
                tweenAlphaTimer.duration = tweenTimerDuration * 0.5f;
                tweenAlphaOverlay.duration = tweenOverLayDuration * 0.5f;
            }
            // The timer advances after the yield, so each frame shows the time as of the previous
            // update.
            yield return null;
            lifeTimer.Update();
        }
        tweenAlphaTimer.duration = tweenTimerDuration;
        tweenAlphaOverlay.duration = tweenOverLayDuration;

        yield break;
    }

    #region UPDATE_UI

    /// <summary>
    /// Polling loop started by OnShow. Each pass compares the cached values with account state,
    /// updates only what changed, then waits 0.1 s.
    /// </summary>
    IEnumerator UpdateUIProc()
    {
        while (true)
        {
            if (gold != AccountInfo.gold)
            {
                gold = AccountInfo.gold;
                // A gold change restarts the count-up from curGold, the value currently on screen.
                if (coroutineGold != null)
                    StopCoroutine(coroutineGold);
                coroutineGold = StartCoroutine(UpdateGold(curGold));
            }
            
            if (rank != AccountInfo.myRank)
            {
                rank = AccountInfo.myRank;
                lblRank.text = string.Format(Tm.Text("T_UI_MAIN_RANK"), rank);
            }
            if (killCount != AccountInfo.killCount)
            {
                killCount = AccountInfo.killCount;
                sprMedal.spriteName = TableManager.GetMedalIconName(killCount);
            }
            // On a league change the label shows the map name of the current scene.
            if (league != AccountInfo.pawnInfo.league)
            {
                league = AccountInfo.pawnInfo.league;
                lblLeague.text = TMnSingleton<SceneManager>.Instance.current.GetMapName();
            }
            // A weight change restarts the weight count-up from curWeight. League gauge fill =
            // (weight − previous league's max) / (this league's max − previous league's max); with
            // 1000 and 3000 as the maxes and weight 2000, that gives 0.5.
            if ((weight != AccountInfo.pawnInfo.weight) || (leagueFillAmount != sprLeagueGuage.fillAmount))
            {
                weight = AccountInfo.pawnInfo.weight;
                if (coroutineWeight != null)
                    StopCoroutine(coroutineWeight);
                coroutineWeight = StartCoroutine(UpdateWeight(curWeight));
                float min = TableManager.GetLeagueMaxWeight(league - 1);
                float max = TableManager.GetLeagueMaxWeight(league);
                sprLeagueGuage.fillAmount = (AccountInfo.pawnInfo.weight - min) / (max - min);
                leagueFillAmount = sprLeagueGuage.fillAmount;
            }
            if (level != AccountInfo.pawnInfo.level)
            {
                level = AccountInfo.pawnInfo.level;
                lblNickLevel.text = string.Format(Tm.Text("T_UI_MAIN_NICKAGE"),
                    AccountInfo.nickname, level);
            }
            // The stat highlight is on exactly while unspent stat points remain.
            if (leftStat != AccountInfo.pawnInfo.statLeftPoint)
            {
                if (AccountInfo.pawnInfo.statLeftPoint > 0)
                    goFlickerStat.SetActive(true);
                else
                    goFlickerStat.SetActive(false);
                leftStat = AccountInfo.pawnInfo.statLeftPoint;
            }
            // Outside the tutorial, the achievement widgets follow the account flags, but only
            // once in a map. Until then the cached flags are not updated, so a change is applied
            // on the first poll after entering.
            if (TutorialManager.Instance.isTutorialMode == false)
            {
                if (hasAchieveProgress != AccountInfo.hasAchieveProgress && AccountInfo.mapEntered)
                {
                    goAchieve.SetActive(AccountInfo.hasAchieveProgress);
                    hasAchieveProgress = AccountInfo.hasAchieveProgress;
                }
                if (hasAchieveCanReward != AccountInfo.hasAchieveCanReward && AccountInfo.mapEntered)
                {
                    goFlickerAchieve.SetActive(AccountInfo.hasAchieveCanReward);
                    hasAchieveCanReward = AccountInfo.hasAchieveCanReward;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    Coroutine coroutine;
    Coroutine coroutineTimer;
    Coroutine coroutineNotice;
    Coroutine coroutineSonar;
    Coroutine coroutineUltraSonic;
    Coroutine coroutineMyRank;
    Coroutine coroutineWeight;
    Coroutine coroutineGold;
    Coroutine coroutineStat;
    Coroutine coroutineCloseMenu;
    Coroutine coroutineRefreshFriendList;

    IEnumerator UpdateWeight(float initialWeight)
    {
        // An increase waits 0.7 s before animating; a decrease starts at once.
        if (curWeight < weight)
        {
            yield return new WaitForSeconds(0.7f);
        }

        // The next reward is searched past the last earned one, using the total stat: from weight
        // 0 when none was earned, otherwise from that reward's boundWeight + 1.
        startWeight = initialWeight;
        TableRewardByWeight tblRewardLast = TableManager.GetTableRewardByWeight(AccountInfo.rewardEarnWeightIndex);
        TableRewardByWeight tblRewardNext = null;
        if (tblRewardLast == null)
        {

            tblRewardNext = TableManager.GetTableRewardByWeight(WeightType.EarnWeight, AccountInfo.pawnInfo.statTotal,
                0);
        }
        else
        {
            tblRewardNext = TableManager.GetTableRewardByWeight(WeightType.EarnWeight, AccountInfo.pawnInfo.statTotal,
                tblRewardLast.boundWeight + 1);
        }

        // The back gauge jumps to the target fraction while the front one fills during the
        // count-up. With bound 1000 and a count-up from 300 to 450, the back goes to 0.45 and the
        // front moves from 0.3 to 0.45.
        sprRewardGuageBack.fillAmount = weight / tblRewardNext.boundWeight;
        float duration = 0.5f;
        float startTime = Time.time;
        while (curWeight != weight)
        {
            // Mathf.Lerp clamps t to 1, so after 0.5 s the value settles on weight, and for a
            // whole-number weight the loop ends. Convert.ToInt64 rounds to a whole number; halfway
            // from 300 to 450 gives 375.
            float t = (Time.time - startTime) / duration;
            curWeight = Convert.ToInt64(Mathf.Lerp(startWeight, weight, t));

            int unit = 0;
            float result = 0f;
            // Util.GetWeightUnit splits the whole weight into a unit index into Defines.sprWeights
            // and a value shown with two decimals.
            Util.GetWeightUnit((long)curWeight, ref unit, ref result);
            sprWeight.spriteName = Defines.sprWeights[unit];
            lblWeight.text = string.Format("{0:0.00}", result);
            sprRewardGuage.fillAmount = curWeight / tblRewardNext.boundWeight;
            yield return null;
        }
        // The reward icon is set after the count-up; other reward types keep the previous icon.
        if (tblRewardNext.rewardType == RewardType.Stat)
        {
            sprRewardItem.spriteName = Defines.sprStat;
        }
        else if(tblRewardNext.rewardType == RewardType.Gold)
        {
            sprRewardItem.spriteName = Defines.sprGold;
        }
        else if (tblRewardNext.rewardType == RewardType.Egg)
        {
            sprRewardItem.spriteName = Defines.sprEgg;
        }
        if (TableManager.CanUseTutorial(TutKind.WeightRanking, AccountInfo.pawnInfo.weight) == true)
            LocalInfo.doneTooltipWeightRanking = true;

        // The reward effect is on from 90% of the next reward's bound, e.g. 900 of 1000, and off
        // below it. The activeSelf checks avoid toggling it again on every call.
        if (sprRewardGuage.fillAmount < 0.9f)
        {
            if (fxRewardItem.activeSelf)
                fxRewardItem.SetActive(false);
        }
        else
        {
            if (!fxRewardItem.activeSelf)
                fxRewardItem.SetActive(true);
        }
    }

    IEnumerator UpdateGold(float initialGold)
    {
        // Gains wait 1 s before counting. The sound and the animation play for any change, gains
        // and losses alike.
        if (curGold < gold)
        {
            yield return new WaitForSeconds(1f);
        }
        SoundManager.PlaySound("ui_get_reward");

        goldAnimation.Play("ui_ruby");

        startGold = initialGold;
        float duration = 0.5f;
        float startTime = Time.time;
        // Same clamped 0.5 s count-up as for weight, rounded with Convert.ToInt32; the label
        // format comes from the text table.
        while (curGold != gold)
        {
            float t = (Time.time - startTime) / duration;
            curGold = Convert.ToInt32(Mathf.Lerp(startGold, gold, t));
            lblGold.text = string.Format(Tm.Text("T_UI_MAIN_GOLD"), curGold);
            yield return null;
        }

        // Skill covers are refreshed once the count-up has ended.
        RefreshSkillCover();
    }

    /// <summary>
    /// Restarting the 3 s delay merges calls inside that window into one sound, played 3 s after
    /// the last call.
    /// </summary>
    public void PlayStatSound()
    {
        if (coroutineStat != null)
            StopCoroutine(coroutineStat);
        coroutineStat = StartCoroutine(UpdateStat());
    }

    IEnumerator UpdateStat()
    {
        yield return new WaitForSeconds(3f);
        SoundManager.PlaySound("ui_get_reward");
    }

    #endregion

    #region SKILLS

    /// <summary>
    /// No cooldown check here: ProcSonar checks it and the gold, so the server hears of the sweep
    /// only after an enemy user is found and ConsumeGold is covered.
    /// </summary>
    void OnSonar(GameObject go)
    {
        Pawn player = PawnManager.Instance.player;
        if (player == null)
            return;
        if (player.IsDead())
            return;
        if (player.IsAutoRevival())
            return;
        if (player.BeginSkill(Defines.skillSonar) == false)
            return;
        coroutineSonar = StartCoroutine(ProcSonar(true, Defines.skillSonar));
    }

    void OnNest(GameObject go)
    {
        Pawn player = PawnManager.Instance.player;
        if (player == null)
            return;
        if (player.IsDead())
            return;
        if (player.IsAutoRevival())
            return;
        // Guard order: a player that can act, a button that is not cooling, then BeginSkill must
        // accept. Only then does the pawn move.
        UISkillButton uiButton = skillButtons[Defines.skillNest];
        if (uiButton.IsCooling())
            return;
        if (player.BeginSkill(Defines.skillNest) == false)
            return;
        GameObject[] nests = null;
        // Normal maps send the player to the nearest Nest-tagged object and free maps to the
        // nearest Portal-tagged one. Any other map type leaves nests null and returns without a
        // cooldown.
        if (TMnSingleton<SceneManager>.Instance.current.GetMapType() == MapType.Normal)
        {
            nests = GameObject.FindGameObjectsWithTag("Nest");
        }
        else if (TMnSingleton<SceneManager>.Instance.current.GetMapType() == MapType.Free)
        {
            nests = GameObject.FindGameObjectsWithTag("Portal");
        }

        // FindGameObjectsWithTag returns an empty array, not null, when nothing has the tag, so
        // this test only catches the other map types.
        if (nests == null)
            return;
        GameObject nearest = Util.FindNearest(player.position, nests);
        if (nearest != null)
        {
            player.MoveToTarget(nearest.transform.position, player.runSpeed,
                GlobalData.END_REACHED_DISTANCE, true);
        }
        // The cooldown starts whether or not a nearest object was found to move to.
        uiButton.BeginCooltime(this);
    }

    void OnShield(GameObject go)
    {
        Pawn player = PawnManager.Instance.player;
        if (player == null)
            return;
        if (player.IsDead())
            return;
        if (player.IsAutoRevival())
            return;
        // No BeginSkill call gates this skill: the cooldown starts as soon as the button is free,
        // then the skill is applied.
        int skillIndex = Defines.skillShield;
        UISkillButton uiButton = skillButtons[skillIndex];
        if (uiButton.IsCooling())
            return;
        uiButton.BeginCooltime(this);

        List<string> targets = PawnManager.Instance.FindSkillTarget(skillIndex);
        // In the tutorial the buff is applied locally to the player for the buff table's Duration
        // in server time, and the tutorial advances, a second time if the UseSkill condition is
        // now met. Otherwise the targets and the player's pose go to the server.
        if (TutorialManager.Instance.isTutorialMode)
        {
            TutorialManager.Instance.SetNext();

            DateTime buffEndTime = AccountInfo.ServerNow;
            TableBuff tbl = TableManager.GetTableBuff(uiButton.tblSkill.Buff);
            buffEndTime = buffEndTime.AddSeconds(tbl.Duration);
            player.AddBuff(uiButton.tblSkill.Buff, buffEndTime);
            if (TutorialManager.Instance.Check(QuestCompleteCond.UseSkill))
            {
                TutorialManager.Instance.SetNext();
            }
        }
        else
        {
            TMnSingleton<NetworkManager>.Instance.Send_UseSkill(skillIndex, player.position, player.GetAngle(), targets);
        }
    }

    void OnPortal(GameObject go)
    {
        Pawn player = PawnManager.Instance.player;
        if (player == null)
            return;
        if (player.IsDead())
            return;
        if (player.IsAutoRevival())
            return;
        UISkillButton uiButton = skillButtons[Defines.skillPortal];
        if (uiButton.IsCooling())
            return;
        if (player.BeginSkill(Defines.skillPortal) == false)
            return;
        GameObject[] nests = null;
        // This always looks for DrainPortal-tagged objects, whatever the map type; the flag set at
        // the end records that the player is heading to a portal.
        nests = GameObject.FindGameObjectsWithTag("DrainPortal");

        if (nests == null)
            return;
        GameObject nearest = Util.FindNearest(player.position, nests);
        if (nearest != null)
        {
            player.MoveToTarget(nearest.transform.position, player.runSpeed,
                GlobalData.END_REACHED_DISTANCE, true);
        }
        uiButton.BeginCooltime(this);
        AccountInfo.isMovingToPortal = true;
    }

    void OnSkill1(GameObject go)
    {
        Pawn player = PawnManager.Instance.player;
        if (player == null)
            return;
        if (player.IsDead())
            return;
        if (player.IsAutoRevival())
            return;
        // The index comes from the pawn, while the buttons were registered from the character
        // table in InitCharSkills; UseSkill's lookup throws if the two disagree.
        UseSkill(player.GetNatualSkill1());
    }

    void OnSkill2(GameObject go)
    {
        Pawn player = PawnManager.Instance.player;
        if (player == null)
            return;
        if (player.IsDead())
            return;
        if (player.IsAutoRevival())
            return;
        UseSkill(player.GetNatualSkill2());
    }

    void UseSkill(int skillIndex)
    {
        Pawn player = PawnManager.Instance.player;
        if (player == null)
            return;
        if (player.IsDead())
            return;
        if (player.IsAutoRevival())
            return;
        // skillIndex must be a key in skillButtons, or the indexer throws KeyNotFoundException.
        UISkillButton uiButton = skillButtons[skillIndex];
        if (uiButton.IsCooling())
            return;
        if (player.BeginSkill(skillIndex) == false)
            return;

        // The cooldown starts only after BeginSkill accepts.
        uiButton.BeginCooltime(this);

        if (TutorialManager.Instance.isTutorialMode)
        {
            TutorialManager.Instance.SetNext();

            DateTime buffEndTime = AccountInfo.ServerNow;
            // In the tutorial, a skill's buff is applied locally to each tutorial target for the
            // buff's Duration. A skill with no buff, or whose buff has no row, only advances the
            // tutorial.
            if (uiButton.tblSkill.Buff > 0)
            {
                TableBuff tbl = TableManager.GetTableBuff(uiButton.tblSkill.Buff);
                if(tbl != null)
                {
                    buffEndTime = buffEndTime.AddSeconds(tbl.Duration);
                    List<Pawn> targets = PawnManager.Instance.FindSkillTargetForTutorial(skillIndex);
                    for (int i = 0; i < targets.Count; ++i)
                        targets[i].AddBuff(uiButton.tblSkill.Buff, buffEndTime);
                }
            }
            if (TutorialManager.Instance.Check(QuestCompleteCond.UseSkill))
            {
                TutorialManager.Instance.SetNext();
            }
        }
        else
        {
            List<string> targets = PawnManager.Instance.FindSkillTarget(skillIndex);
            TMnSingleton<NetworkManager>.Instance.Send_UseSkill(skillIndex, player.position, player.GetAngle(), targets);
        }
    }

    /// <summary>
    /// Asks each registered button, fixed and natural, to update its cover.
    /// </summary>
    public void RefreshSkillCover()
    {
        foreach (UISkillButton btn in skillButtons.Values)
        {
            btn.RefreshCover();
        }
    }

    /// <summary>
    /// Shows the cooldown cover fully filled, but only when the cover's parent widget is active;
    /// EnableSkillButton just hides the cover.
    /// </summary>
    void DisableSkillButton(UISprite sprCooltime)
    {
        if (sprCooltime.parent.gameObject.activeSelf == false)
            return;
        sprCooltime.gameObject.SetActive(true);
        sprCooltime.fillAmount = 1;
    }

    void EnableSkillButton(UISprite sprCooltime)
    {
        sprCooltime.gameObject.SetActive(false);
    }

    public void BeginUltraSonic()
    {
        // Restarting keeps a single radar loop running.
        if (coroutineUltraSonic != null)
            StopCoroutine(coroutineUltraSonic);
        coroutineUltraSonic = StartCoroutine(ProcUltraSonic());
    }

    /// <summary>
    /// Runs until stopped. On frames without a living, non-reviving player it only waits. Otherwise
    /// it refills the list from PawnManager, hides all arrows and shows one per enemy, up to the
    /// three arrows.
    /// </summary>
    IEnumerator ProcUltraSonic()
    {
        List<Pawn> list = new List<Pawn>();
        while (true)
        {
            Pawn player = PawnManager.Instance.player;
            if (player == null || player.IsDead() || player.IsAutoRevival())
            {
                yield return null;
                continue;
            }

            PawnManager.Instance.FindEnemiesByDistance(list);
            for (int i = 0; i < sonarList.Count; ++i)
                sonarList[i].SetActive(false);

            for (int i = 0; i < sonarList.Count && i < list.Count; ++i)
            {
                sonarList[i].SetActive(true);
                Pawn pawn = list[i];
                Vector3 dir = pawn.position - player.position;
                // Atan2(-x, y) measures the angle from +Y. An enemy straight above (0, 1) gives
                // 0°; one to the right (1, 0) gives -90°, a 90° clockwise turn, so a sprite
                // pointing up at zero rotation ends up pointing right.
                float rad = Mathf.Atan2(-dir.x, dir.y);
                float angle = (rad * Mathf.Rad2Deg);
                sonarList[i].transform.rotation = Quaternion.Euler(0f, 0f, angle);
            }
            yield return null;
        }
    }

    IEnumerator ProcSonar(bool useGold, int skillIndex)
    {
        //순간적으로 주위에 있는 다른 유저 방향 표시
        UISkillButton uiSkillButton = skillButtons[skillIndex];

        // A cooling button ends the sweep before anything is sent or shown.
        if (uiSkillButton.IsCooling())
            yield break;

        Pawn player = PawnManager.Instance.player;
        Pawn enemy = null;
        // Polls one frame at a time until FindUserEnemy returns an enemy; the sound, the arrow and
        // the cooldown all come after this wait.
        while (enemy == null)
        {
            enemy = PawnManager.Instance.FindUserEnemy(player);
            yield return null;
        }

        // Only the paid sweep from the button checks gold against the skill's ConsumeGold and
        // reports the use to the server. Too little gold ends it with no arrow and no cooldown.
        if (useGold)
        {
            if (AccountInfo.gold < uiSkillButton.tblSkill.ConsumeGold)
                yield break;
            List<string> targets = PawnManager.Instance.FindSkillTarget(skillIndex);
            TMnSingleton<NetworkManager>.Instance.Send_UseSkill(skillIndex, player.position, player.GetAngle(), targets);
        }

        SoundManager.PlaySound("ui_button_sonar");


        goSonar.SetActive(true);
        // The fade is reset and replayed from 0 to 1, so each sweep fades in again.
        tweenAlpha_sonar.from = 0;
        tweenAlpha_sonar.to = 1;
        tweenAlpha_sonar.enabled = true;
        tweenAlpha_sonar.ResetToBeginning();
        tweenAlpha_sonar.PlayForward();

        uiSkillButton.BeginCooltime(this);
        // The cooldown starts before tracking. The arrow follows the enemy for up to 4.1 s and
        // stops early if either pawn dies or is auto-reviving.
        UpdateTimer timer = new UpdateTimer(4.1f, true);
        while (timer.isTimed == false && enemy.IsDead() == false && enemy.IsAutoRevival() == false
            && player.IsDead() == false && player.IsAutoRevival() == false)
        {
            Vector3 dir = enemy.position - player.position;
            float rad = Mathf.Atan2(-dir.x, dir.y);
            float angle = (rad * Mathf.Rad2Deg);
            goSonar.transform.rotation = Quaternion.Euler(0f, 0f, angle);
            yield return null;
            timer.Update();
        }
        goSonar.SetActive(false);
        coroutineSonar = null;

    }

    /// <summary>
    /// Stops the cooldown on each registered button; null entries are skipped.
    /// </summary>
    public void ResetCooltimeButtons()
    {
        foreach (UISkillButton btn in skillButtons.Values)
        {
            if (btn == null)
                continue;
            btn.StopCooltime();
        }
    }

    public void ActiveSkillButton(int skillIndex, bool active)
    {
        // Unlike the indexer lookups elsewhere, an unknown index is ignored here instead of
        // throwing.
        if (skillButtons.ContainsKey(skillIndex) == false)
            return;
        skillButtons[skillIndex].SetActiveButton(active);
    }
    #endregion

}
