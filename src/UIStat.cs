/*
 * Drives the stat and passive panel. Awake caches widgets, wires handlers, disables the buttons
 * and keeps one sort dot per enabled passive. OnShow starts a 0.1 s polling coroutine and fills
 * the passive grid, and OnHide stops the coroutine. Holding an add button runs a coroutine that
 * counts pending points in addSpeed, addAgility or addGrowth. The poll loop shows these as
 * reserved totals, and releasing the button sends them to the server. Centering a passive fills
 * the detail labels and the dot, and RefreshUI re-reads levels and redraws the centered passive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Net.Syleren.Protocol.Share;
using UserInterface.Table;

public class UIStat : MonoBehaviour
{
    private UILabel lblResetPrice;
    private UILabel lblLeftPoint;
    private UILabel lblSpeedPoint;
    private UILabel lblAgilityPoint;
    private UILabel lblGrowthPoint;
    private UIButton btnResetStat;
    private UIButton btnSpeedAdd;
    private UIButton btnAgilityAdd;
    private UIButton btnGrowthAdd;
    private GameObject goSpriteSpeed;
    private GameObject goSpriteAgility;
    private GameObject goSpriteGrowth;

    private GameObject goTooltip;
    private UILabel lblTooltip;

    /// <summary>
    /// Holds one dot per enabled passive, indexed by the order that OnShow gives each enabled
    /// record.
    /// </summary>
    private List<UISprite> sprSortDots = new List<UISprite>();

    /// <summary>
    /// Records which icon sprite opened the tooltip, so that a second tap on the same icon closes
    /// it.
    /// </summary>
    private GameObject goLastCallTooltip;

    private UIGrid uiGrid;
    private UILabel lblCenterName;
    private UIButton btnPassiveUp;
    private UILabel lblNeedPoint;
    private UILabel lblPassiveDescCur;
    private UILabel lblPassiveDescNext;

    private GameObject goOk;

    /// <summary>
    /// Set by OnScrollViewOnClick. It is read by RefreshUI and OnPassiveUp.
    /// </summary>
    public UIScrollViewItem centerItem { get; protected set; }

    #region -- Unity Function -------------------------------------------------

    private void Awake()
    {
        GameObject goBtn = null;

        lblResetPrice = Util.GetComponent<UILabel>(gameObject, "status_top/btn_reset_stat/lbl_reset_price");
        lblLeftPoint = Util.GetComponent<UILabel>(gameObject, "status_top/lbl_left_point");
        lblSpeedPoint = Util.GetComponent<UILabel>(gameObject, "status/speed/lbl_point");
        lblAgilityPoint = Util.GetComponent<UILabel>(gameObject, "status/agility/lbl_point");
        lblGrowthPoint = Util.GetComponent<UILabel>(gameObject, "status/growth/lbl_point");

        btnResetStat = Util.GetComponent<UIButton>(gameObject, "status_top/btn_reset_stat");
        // The reset button uses onClick, while the three add buttons use onPress so that a hold
        // can keep adding points until release.
        UIEventListener.Get(btnResetStat.gameObject).onClick = OnResetStat;
        btnSpeedAdd = Util.GetComponent<UIButton>(gameObject, "status/speed/btn_add");
        UIEventListener.Get(btnSpeedAdd.gameObject).onPress = OnPressAddSpeed;
        btnAgilityAdd = Util.GetComponent<UIButton>(gameObject, "status/agility/btn_add");
        UIEventListener.Get(btnAgilityAdd.gameObject).onPress = OnPressAddAgility;
        btnGrowthAdd = Util.GetComponent<UIButton>(gameObject, "status/growth/btn_add");
        UIEventListener.Get(btnGrowthAdd.gameObject).onPress = OnPressAddGrowth;

        goTooltip = Util.FindGameObject(gameObject, "tooltip");
        lblTooltip = Util.GetComponent<UILabel>(goTooltip, "Label");

        // All three icon sprites share OnTooltip, which tells them apart by comparing the object
        // it receives.
        goSpriteSpeed = Util.FindGameObject(gameObject, "status/speed/Sprite");
        UIEventListener.Get(goSpriteSpeed).onClick = OnTooltip;
        goSpriteAgility = Util.FindGameObject(gameObject, "status/agility/Sprite");
        UIEventListener.Get(goSpriteAgility).onClick = OnTooltip;
        goSpriteGrowth = Util.FindGameObject(gameObject, "status/growth/Sprite");
        UIEventListener.Get(goSpriteGrowth).onClick = OnTooltip;

        goOk = Util.FindGameObject(gameObject, "btn_ok");
        UIEventListener.Get(goOk).onClick = OnOk;

        // The background close object routes to OnOk as well, so tapping outside acts like the OK
        // button.
        goBtn = Util.FindGameObject(gameObject, "background_close");
        UIEventListener.Get(goBtn).onClick = OnOk;

        uiGrid = Util.GetComponent<UIGrid>(gameObject, "passive_list/scrollview/grid");
        lblCenterName = Util.GetComponent<UILabel>(gameObject, "/passive_list/lbl_center_name");
        btnPassiveUp = Util.GetComponent<UIButton>(gameObject, "/passive_list/btn_passive_up");
        UIEventListener.Get(btnPassiveUp.gameObject).onClick = OnPassiveUp;
        lblNeedPoint = Util.GetComponent<UILabel>(gameObject, "/passive_list/lbl_needpoint");
        lblPassiveDescCur = Util.GetComponent<UILabel>(gameObject, "/passive_list/lbl_desc_cur");
        lblPassiveDescNext = Util.GetComponent<UILabel>(gameObject, "/passive_list/lbl_desc_next");

        // All four buttons start disabled. UpdateUIProc enables them once points or gold allow it,
        // and its canResetStat starts false to match this state.
        Util.SetButtonEnable(btnResetStat.gameObject, false);
        Util.SetButtonEnable(btnSpeedAdd.gameObject, false);
        Util.SetButtonEnable(btnAgilityAdd.gameObject, false);
        Util.SetButtonEnable(btnGrowthAdd.gameObject, false);

        GameObject goDotRoot = Util.FindGameObject(gameObject, "passive_list/sort_dot");
        UISprite sprDot = null;
        // Counts only non-null records with Use != 0, the same set that OnShow numbers with an
        // order.
        int totalpassive = 0;
        for (int i = 0; i < TableManager.tableReaderPassive.GetCount(); i++)
        {
            TablePassive record = TableManager.tableReaderPassive.GetTableByArray(i);
            if (record == null) continue;
            if (record.Use == 0) continue;
            totalpassive++;
        }
        // Thirteen dot slots, spr_dot_1 to spr_dot_13, are looked up. With 9 enabled passives,
        // dots 1 to 9 are kept and 10 to 13 are hidden. With more than 13 enabled, only 13 dots
        // are kept.
        for (int i = 0; i < 13; i++)
        {
            sprDot = Util.GetComponent<UISprite>(goDotRoot, "spr_dot_" + (i + 1).ToString());
            if (i < totalpassive)
                sprSortDots.Add(sprDot);
            else
                sprDot.gameObject.SetActive(false);
        }

        goBtn = Util.FindGameObject(gameObject, "/btn_suicide");
        goBtn.SetActive(false);

    }

    private void OnShow()
    {
        // The handle is kept so that OnHide can stop this loop.
        coroutine = StartCoroutine(UpdateUIProc());

        // Hides the tooltip and clears goLastCallTooltip, so the first tap after showing always
        // opens it.
        ShowTooltip(false, null, string.Empty);

        lblResetPrice.text = System.Convert.ToString(GlobalData.RESET_STAT_PRICE);

        Transform tr = null;
        for (int i = 0; i < uiGrid.transform.childCount; i++)
        {
            tr = uiGrid.transform.GetChild(i);
            tr.gameObject.SetActive(false);
        }

        UICenterOnChild centerOnChidl = uiGrid.gameObject.GetComponent<UICenterOnChild>();
        // Removed first so each showing keeps a single OnCentered handler.
        if (centerOnChidl != null)
        {
            centerOnChidl.onCenter -= OnCentered;
            centerOnChidl.onCenter += OnCentered;
        }

        // Uses the full passive table, including Use == 0 records, and assumes the grid has at
        // least GetCount() children. The order counts only enabled passives, as the dots do.
        int order = 0;
        for (int i = 0; i < TableManager.tableReaderPassive.GetCount(); i++)
        {
            tr = uiGrid.transform.GetChild(i);
            tr.gameObject.SetActive(true);

            TablePassive record = TableManager.tableReaderPassive.GetTableByArray(i);

            UIPassiveInfo uip = new UIPassiveInfo();
            // Enabled records get 0, 1, 2 and so on, and disabled ones get -1, which SetDot treats
            // as no lit dot. Use values 1, 0, 1 give orders 0, -1, 1.
            uip.Set(record, record.Use == 0 ? -1 : order++);

            // Adds the slot's UIScrollViewItem on the first showing and reuses it after. The
            // centered item is read from this component.
            UIScrollViewItem si = Util.AddComponent<UIScrollViewItem>(tr.gameObject);
            si.Set(gameObject, uip);

            // A passive missing from the account's dictionary shows level 0.
            int level = 0;
            if (AccountInfo.pawnInfo.passives.ContainsKey(record.Index))
                level = AccountInfo.pawnInfo.passives[record.Index];

            UISprite sprPassive = tr.GetComponent<UISprite>();
            sprPassive.spriteName = record.IconName;

            UILabel lbl = Util.GetComponent<UILabel>(sprPassive.gameObject, "lbl_level");
            lbl.text = string.Format(Tm.Text("T_UI_STAT_PASSIVE_LEVEL"), level);

            // Flags the sprite as changed after its sprite name is replaced, so that it is
            // redrawn.
            sprPassive.MarkAsChanged();
        }
    }

    private void OnHide()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    #endregion

    #region -- Update Device UI -----------------------------------------------

    /// <summary>
    /// Handle for UpdateUIProc, set in OnShow and cleared in OnHide.
    /// </summary>
    private Coroutine coroutine;

    /// <summary>
    /// Last values written to the labels. They start at -1, so the first pass differs from any
    /// non-negative value and writes every label.
    /// </summary>
    private int leftPoint    = -1;
    private int speedPoint   = -1;
    private int agilityPoint = -1;
    private int growthPoint  = -1;

    /// <summary>
    /// Polls every 0.1 s, and writes a label or toggles a button only when its value changes.
    /// </summary>
    private IEnumerator UpdateUIProc()
    {
        bool canResetStat = false;
        bool canEnable = false;

        while (true)
        {
            // Pending points count as already spent. With 10 left and addSpeed 3, the left label
            // shows 7 and speed shows its stat plus 3.
            int reservedLeftPoint = AccountInfo.pawnInfo.statLeftPoint - addSpeed - addAgility - addGrowth;
            int reserverSpeedPoint = AccountInfo.pawnInfo.statSpeedPoint + addSpeed;
            int reserverAgilityPoint = AccountInfo.pawnInfo.statAgilityPoint + addAgility;
            int reserverGrowthPoint = AccountInfo.pawnInfo.statGrowthPoint + addGrowth;

            if (leftPoint != reservedLeftPoint)
            {
                leftPoint = reservedLeftPoint;
                lblLeftPoint.text = string.Format(Tm.Text("T_UI_REWARD_LEFT_POINT"), reservedLeftPoint);
            }
            if (speedPoint != reserverSpeedPoint)
            {
                speedPoint = reserverSpeedPoint;
                lblSpeedPoint.text = reserverSpeedPoint.ToString();
            }
            if (agilityPoint != reserverAgilityPoint)
            {
                agilityPoint = reserverAgilityPoint;
                lblAgilityPoint.text = reserverAgilityPoint.ToString();
            }
            if (growthPoint != reserverGrowthPoint)
            {
                growthPoint = reserverGrowthPoint;
                lblGrowthPoint.text = reserverGrowthPoint.ToString();
            }

            // Reset needs at least one point used and enough gold for RESET_STAT_PRICE. The local
            // canResetStat avoids calling SetButtonEnable every tick.
            if (AccountInfo.HasPointUsed() && AccountInfo.gold >= GlobalData.RESET_STAT_PRICE)
            {
                canEnable = true;
            }
            else
            {
                canEnable = false;
            }

            if (canResetStat != canEnable)
            {
                Util.SetButtonEnable(btnResetStat.gameObject, canEnable);
                canResetStat = canEnable;
            }

            // Follows the server's statLeftPoint, not the reserved value, so the add buttons stay
            // enabled while a hold uses up the last points. The speed button's enabled state
            // stands in for all three.
            if (AccountInfo.pawnInfo.statLeftPoint > 0)
            {
                if (!btnSpeedAdd.enabled)
                {
                    Util.SetButtonEnable(btnSpeedAdd.gameObject, true);
                    Util.SetButtonEnable(btnAgilityAdd.gameObject, true);
                    Util.SetButtonEnable(btnGrowthAdd.gameObject, true);
                }
            }
            else
            {
                if (btnSpeedAdd.enabled)
                {
                    Util.SetButtonEnable(btnSpeedAdd.gameObject, false);
                    Util.SetButtonEnable(btnAgilityAdd.gameObject, false);
                    Util.SetButtonEnable(btnGrowthAdd.gameObject, false);
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Re-reads each passive's level into its slot label, then re-runs the detail view for the
    /// centerItem that an earlier centering set.
    /// </summary>
    public void RefreshUI()
    {
        for (int i = 0; i < TableManager.tableReaderPassive.GetCount(); i++)
        {
		    Transform tr = uiGrid.transform.GetChild(i);
		    TablePassive record = TableManager.tableReaderPassive.GetTableByArray(i);

            int level = 0;
            if(AccountInfo.pawnInfo.passives.ContainsKey(record.Index))
                level = AccountInfo.pawnInfo.passives[record.Index];

            UILabel lbl = Util.GetComponent<UILabel>(tr.gameObject, "lbl_level");
            lbl.text = string.Format(Tm.Text("T_UI_STAT_PASSIVE_LEVEL"), level);
        }
        OnScrollViewOnClick(centerItem);
    }

    #endregion
    public UIStat()
    {
    }
    #region -- ScrollView Item Contents ---------------------------------------

    /// <summary>
    /// Called by UICenterOnChild. It reads the UIScrollViewItem that OnShow attached to the
    /// centered slot.
    /// </summary>
    private void OnCentered(GameObject centeredObject)
    {
	    UIScrollViewItem itemInfo = centeredObject.GetComponent<UIScrollViewItem>();
	    OnScrollViewOnClick( itemInfo );
    }

    private void OnScrollViewOnClick(UIScrollViewItem uiScrollViewItem)
    {
	    // centerItem is set before the type check, so an item without a UIPassiveInfo still
	    // becomes the center but leaves the detail labels as they were.
	    centerItem = uiScrollViewItem;

        UIPassiveInfo uip = uiScrollViewItem.info as UIPassiveInfo;
        if (uip == null)
            return;

        TablePassive record = uip.tblPassive;

        int curLevel = 0;
        if(AccountInfo.pawnInfo.passives.ContainsKey(record.Index))
            curLevel = AccountInfo.pawnInfo.passives[record.Index];

        int nextLevel = curLevel + 1;
        int needpoint = 0;
        int curPoint = 0;

        lblCenterName.text = record.GetPassiveName();

        if (curLevel >= record.MaxLevel)
        {
            lblNeedPoint.gameObject.SetActive(false);
        }
        else
        {
            // UseCounts is indexed by the target level. At level 2 the cost is UseCounts[3]. This
            // runs only below MaxLevel.
            needpoint = record.UseCounts[nextLevel];
            lblNeedPoint.gameObject.SetActive(true);

            // The consume type picks whether gold or free stat points pay the cost. Any other type
            // leaves curPoint at 0 and the label text as before, so the cost is shown in red.
            if (record.ConsumeType == (int)UseConsumeType.UCT_GOLD)
            {
                curPoint = AccountInfo.gold;
                lblNeedPoint.text = string.Format(Tm.Text("T_UI_GOLD_NEED_COUNT"), needpoint);
            }
            else if (record.ConsumeType == (int)UseConsumeType.UCT_STATUS_POINT)
            {
                curPoint = AccountInfo.pawnInfo.statLeftPoint;
                lblNeedPoint.text = string.Format(Tm.Text("T_UI_STAT_NEED_POINT"), needpoint);
            }

            if (needpoint <= curPoint)
                lblNeedPoint.color = Color.white;
            else
                lblNeedPoint.color = Color.red;
        }

        // Effects are Increase times the level. With Increase 5 at level 2, the current text uses
        // 10 and the next uses 15. The current line is hidden at level 0.
        if (curLevel == 0)
        {
            lblPassiveDescCur.gameObject.SetActive(false);
        }
        else
        {
            lblPassiveDescCur.gameObject.SetActive(true);
            lblPassiveDescCur.text = string.Format(Tm.Text(record.DescCurKey), record.Increase * curLevel);
        }

        // The upgrade button is disabled at max level, on a non-positive cost, or when the gold or
        // points are short. For example, a cost of 4 with 3 gold disables it.
        if (curLevel == record.MaxLevel || needpoint <= 0 || needpoint > curPoint)
            Util.SetButtonEnable(btnPassiveUp.gameObject, false);
        else
            Util.SetButtonEnable(btnPassiveUp.gameObject, true);

        if (curLevel == record.MaxLevel)
        {
            lblPassiveDescNext.gameObject.SetActive(false);
        }
        else
        {
            lblPassiveDescNext.gameObject.SetActive(true);
            lblPassiveDescNext.text = string.Format(Tm.Text(record.DescNextKey), record.Increase * nextLevel);
        }

        // Lights the dot for this passive's order. An order of -1 leaves all dots black.
        SetDot(uip.order);
    }
    #endregion

    #region -- Pawn Info ------------------------------------------------------

    /// <summary>
    /// Repeats the poll loop's checks, then asks for confirmation. The reset request is sent only
    /// from the confirm callback.
    /// </summary>
    private void OnResetStat(GameObject go)
    {
        if (!AccountInfo.HasPointUsed())
            return;
        if (AccountInfo.gold < GlobalData.RESET_STAT_PRICE)
            return;

        UIManager.OkCancel(Tm.Text("T_UI_REWARD_RESET_VERIFY"), delegate() {
            TMnSingleton<NetworkManager>.Instance.Send_ResetStatPoint();
        }, false);
    }

    /// <summary>
    /// Points held down but not yet sent. The poll loop and GetReservedStat read them, and a button
    /// release sends and clears its own counter.
    /// </summary>
    private int addSpeed = 0;
    private int addAgility = 0;
    private int addGrowth = 0;

    /// <summary>
    /// Sum of every stat's pending points, used to cap each hold coroutine against the points left.
    /// </summary>
    private int GetReservedStat()
    {
        return addSpeed + addAgility + addGrowth;
    }


    private Coroutine coroutineAddSpeed;
    private void OnPressAddSpeed(GameObject go, bool isPressed)
    {
        // With no points left a press is ignored; a release still stops the coroutine and sends
        // the reserve.
        if (isPressed && AccountInfo.pawnInfo.statLeftPoint <= 0)
            return;

        // Pressing starts the counting coroutine. Releasing stops it, sends the counted points as
        // one request and clears the counter.
        if (isPressed)
            coroutineAddSpeed = StartCoroutine(IncSpeedProc());
        else
        {
            if (coroutineAddSpeed != null)
                StopCoroutine(coroutineAddSpeed);
            coroutineAddSpeed = null;

            if (addSpeed > 0)
            {
                TMnSingleton<NetworkManager>.Instance.Send_UseStatPoint(StatType.Speed, addSpeed);
                addSpeed = 0;
            }
        }
    }

    /// <summary>
    /// The first point is added at once. The waits then shrink from 0.28 s by 0.02 s per step,
    /// reach about 0.02 s after 14 steps and stay at the 0.01 s floor after that. The loop stops
    /// when all pending points reach statLeftPoint or the stat reaches MAX_POINT_PER_STAT. For
    /// example, with 5 left and 2 pending in agility, speed can gain 3.
    /// </summary>
    IEnumerator IncSpeedProc()
    {
        // Restarting a hold clears any count left from an earlier press of this stat.
        addSpeed = 0;
        float delayTime = 0.3f;

        while (GetReservedStat() < AccountInfo.pawnInfo.statLeftPoint
            && AccountInfo.pawnInfo.statSpeedPoint + addSpeed < GlobalData.MAX_POINT_PER_STAT)
        {
            addSpeed++;

            delayTime -= 0.02f;
            delayTime = Mathf.Max(delayTime, 0.01f);
            yield return new WaitForSeconds(delayTime);
        }
    }


    private Coroutine coroutineAddAgility;
    /// <summary>
    /// Follows the same press, release and send pattern as speed, using addAgility and
    /// StatType.Agility.
    /// </summary>
    private void OnPressAddAgility(GameObject go, bool isPressed)
    {
        if (isPressed && AccountInfo.pawnInfo.statLeftPoint <= 0)
            return;

        if (isPressed)
            coroutineAddAgility = StartCoroutine(IncAgilityProc());
        else
        {
            if (coroutineAddAgility != null)
                StopCoroutine(coroutineAddAgility);
            coroutineAddAgility = null;

            if (addAgility > 0)
            {
                TMnSingleton<NetworkManager>.Instance.Send_UseStatPoint(StatType.Agility, addAgility);
                addAgility = 0;
            }
        }
    }

    /// <summary>
    /// Uses the same timing and caps as IncSpeedProc, checked against the agility stat.
    /// </summary>
    IEnumerator IncAgilityProc()
    {
        addAgility = 0;
        float delayTime = 0.3f;

        while (GetReservedStat() < AccountInfo.pawnInfo.statLeftPoint
            && AccountInfo.pawnInfo.statAgilityPoint + addAgility < GlobalData.MAX_POINT_PER_STAT)
        {
            addAgility++;

            delayTime -= 0.02f;
            delayTime = Mathf.Max(delayTime, 0.01f);
            yield return new WaitForSeconds(delayTime);
        }
    }

    private Coroutine coroutineAddGrowth;
    /// <summary>
    /// Follows the same press, release and send pattern as speed, using addGrowth and
    /// StatType.Growth.
    /// </summary>
    private void OnPressAddGrowth(GameObject go, bool isPressed)
    {
        if (isPressed && AccountInfo.pawnInfo.statLeftPoint <= 0)
            return;

        if (isPressed)
            coroutineAddGrowth = StartCoroutine(IncGrowthProc());
        else
        {
            if (coroutineAddGrowth != null)
                StopCoroutine(coroutineAddGrowth);
            coroutineAddGrowth = null;

            if (addGrowth > 0)
            {
                TMnSingleton<NetworkManager>.Instance.Send_UseStatPoint(StatType.Growth, addGrowth);
                addGrowth = 0;
            }
        }
    }

    /// <summary>
    /// Uses the same timing and caps as IncSpeedProc, checked against the growth stat.
    /// </summary>
    IEnumerator IncGrowthProc()
    {
        addGrowth = 0;
        float delayTime = 0.3f;

        while (GetReservedStat() < AccountInfo.pawnInfo.statLeftPoint
            && AccountInfo.pawnInfo.statGrowthPoint + addGrowth < GlobalData.MAX_POINT_PER_STAT)
        {
            addGrowth++;

            delayTime -= 0.02f;
            delayTime = Mathf.Max(delayTime, 0.01f);
            yield return new WaitForSeconds(delayTime);
        }
    }

    /// <summary>
    /// The text is looked up only when showing. Hiding passes a null caller, which clears the last
    /// caller.
    /// </summary>
    private void ShowTooltip(bool show, GameObject caller, string textKey)
    {
        goTooltip.SetActive(show);
        goLastCallTooltip = caller;

        if (show)
            lblTooltip.text = Tm.Text(textKey);
    }

    /// <summary>
    /// Tapping the icon whose tooltip is open hides it. Tapping a different icon, or any icon while
    /// hidden, shows that icon's text. If speed's tooltip is open and agility is tapped, the
    /// agility text replaces it.
    /// </summary>
    private void OnTooltip(GameObject go)
    {
        bool show = false;
        GameObject caller = null;
        string textKey = string.Empty;

        if (goTooltip.activeSelf == false || goLastCallTooltip != go)
        {
            show = true;
            caller = go;

            if (go == goSpriteSpeed)
                textKey = "T_UI_REWARD_TOOLTIP_SPEED";
            else if (go == goSpriteAgility)
                textKey = "T_UI_REWARD_TOOLTIP_AGILITY";
            else if (go == goSpriteGrowth)
                textKey = "T_UI_REWARD_TOOLTIP_GROWTH";
        }

        ShowTooltip(show, caller, textKey);
    }

    /// <summary>
    /// The OK button and the background close both start hiding through UIManager's stat panel.
    /// </summary>
    private void OnOk(GameObject go)
    {
        UIManager.Instance.stat.BeginHidingDirection();
    }
    #endregion

    /// <summary>
    /// Sends an upgrade request for the centered passive only when AccountInfo.CanPassiveUp allows
    /// it. This handler does not change any labels.
    /// </summary>
    private void OnPassiveUp(GameObject go)
    {
        if (centerItem == null)
            return;

        UIPassiveInfo uip = centerItem.info as UIPassiveInfo;
        if (!AccountInfo.CanPassiveUp(uip.tblPassive.Index))
        {
            return;
        }

        TMnSingleton<NetworkManager>.Instance.Send_PassiveUp(uip.tblPassive.Index);
    }

    /// <summary>
    /// Sets every dot to black, then sets only the in-range index to white.
    /// </summary>
    void SetDot(int index)
    {
        for (int i = 0; i < sprSortDots.Count; i++) 
        {
            sprSortDots[i].color = Color.black;
        }
        if (index >= 0 && index < sprSortDots.Count)
            sprSortDots[index].color = Color.white;
    }

    public float fadeOutPawnScale = 0.3f;
}
