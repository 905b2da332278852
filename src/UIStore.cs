/*
 * Builds the store popup from the store table and connects it to the Soomla in-app purchase
 * events. Awake caches one UIStoreBtn for each grid child already in the scene. RefreshUI, called
 * from OnShow, first drops lifetime items the account already owns. It then grows the grid by
 * cloning its first child, hides any spare rows, and fills each row either as a starter pack or as
 * a gold pack with event badges and a bonus-adjusted amount. Start subscribes to the store events
 * and initializes Soomla, and OnDestroy undoes both. isRequesting is set while a BuyItem call is
 * pending and is cleared by the purchase or cancel callbacks.
 */
using UnityEngine;
using System.Collections.Generic;



using Soomla.Store;

public class UIStore : MonoBehaviour
{
    private UIGrid uiGrid;
    private UISprite sprOpenEvent;
    private UISprite sprFirstEvent;
    private string buyItemID;
    private bool isRequesting;

    /// <summary>
    /// Entry i holds the widgets of grid child i, because Awake pushes children in order and
    /// RefreshUI appends one entry per clone.
    /// </summary>
    private List<UIStoreBtn> storeBtnList = new List<UIStoreBtn>();

    /// <summary>
    /// Wraps a grid child in a UIStoreBtn that looks up its widgets, then appends it so list
    /// positions keep matching child positions.
    /// </summary>
    private void PushItem(Transform child)
    {
        UIStoreBtn info = new UIStoreBtn();
        info.Set(child);
        storeBtnList.Add(info);
    }
    private void Awake()
    {
        uiGrid = Util.GetComponent<UIGrid>(gameObject, "scrollview/grid");
        sprOpenEvent = Util.GetComponent<UISprite>(gameObject, "spr_event_back/spr_open_event");
        sprFirstEvent = Util.GetComponent<UISprite>(gameObject, "spr_event_back/spr_first_event");

        Transform child = null;
        // Registers every row placed in the scene, so RefreshUI has a UIStoreBtn for each existing
        // child before it clones more.
        for (int i = 0; i < uiGrid.transform.childCount; i++)
        {
            child = uiGrid.transform.GetChild(i);
            PushItem(child);
        }

        GameObject go = Util.FindGameObject(gameObject, "background_close");
        UIEventListener.Get(go).onClick = OnClose;

        go = Util.FindGameObject(gameObject, "btn_ok");
        UIEventListener.Get(go).onClick = OnClose;
    }
    private void OnShow()
    {
        RefreshUI();
    }
    private void OnHide()
    {

    }
    public void RefreshUI()
    {
        List<TableStore> storeList = new List<TableStore>();

        SpecialEventInfo openEvent = AccountInfo.GetSpecialEvent(SpecialEventType.OpenEvent);
        SpecialEventInfo firstEvent = AccountInfo.GetSpecialEvent(SpecialEventType.FirstBuy);

        for (int i = 0; i < TableManager.tableReaderStore.list.Count; i++)
        {
            // Lifetime items can be bought only once; once the account owns one, it is left out
            // and later items move up one row.
            if (TableManager.tableReaderStore.list[i].IsLifeTimeItem()
                && AccountInfo.hasLifeTimeItem(TableManager.tableReaderStore.list[i].ProductID)) continue;
            
            storeList.Add(TableManager.tableReaderStore.list[i]);
        }

        // The header badges show whenever each event exists, even after the first-buy bonus no
        // longer applies.
        sprOpenEvent.gameObject.SetActive(openEvent == null ?  false : true);
        sprFirstEvent.gameObject.SetActive(firstEvent == null ? false : true);

        // After the account's first purchase, the first-buy header stays visible, but the event
        // adds no gold and no row badge below.
        if (AccountInfo.hasFirstBuy) firstEvent = null;

        // Rows beyond the filtered count are hidden, not destroyed, so they can be reused later;
        // with 6 children and 4 items, children 4 and 5 are hidden.
        Transform child = null;
        // 아이템 초기화
        for (int i = storeList.Count; i < uiGrid.transform.childCount; i++)
        {
            child = uiGrid.transform.GetChild(i);
            child.gameObject.SetActive(false);
        }

        // The first child serves as the clone template, so the grid must start with at least one
        // child or GetChild(0) throws.
        GameObject item = uiGrid.transform.GetChild(0).gameObject;

        // Clones only when items outnumber children; with 4 children and 6 items, item_4 and
        // item_5 are created and pushed so storeBtnList keeps pace.
        for (int i = uiGrid.transform.childCount; i < storeList.Count; i++)
        {
            GameObject clone = GameObject.Instantiate(item);
            clone.name = string.Format("item_{0}", i);

            uiGrid.AddChild(clone.transform);
            clone.transform.localScale = Vector3.one;

            PushItem(clone.transform);
        }
        TableStore table = null;
        UIStoreBtn storeBtn = null;

        for (int i = 0; i < storeList.Count; i++)
        {
            child = uiGrid.transform.GetChild(i);
            child.gameObject.SetActive(true);

            table = storeList[i];
            storeBtn = storeBtnList[i];

            if (table.IsLifeTimeItem())
            {
                storeBtn.goNormal.SetActive(false);
                storeBtn.goStarter.SetActive(true);

                storeBtn.lblStarterCount.text = string.Format(Tm.Text("T_UI_STORE_GOLD"), table.GoldCount);
                storeBtn.lblStarterPrice.text = string.Format(Tm.Text("T_UI_STORE_PRICE"), table.GetPrice());
                storeBtn.sprStarterGold.spriteName = table.IconName;

                UIScrollViewItem buyBtn = Util.AddComponent<UIScrollViewItem>(storeBtn.goStarterBtnBuy);
                buyBtn.Set(gameObject, table);
            }
            else
            {
                storeBtn.goNormal.SetActive(true);
                storeBtn.goStarter.SetActive(false);

                storeBtn.lblPrice.text = string.Format(Tm.Text("T_UI_STORE_PRICE"), table.GetPrice());
                // bonus event
                bool bonusEffect = table.Bonus > 0 ? true : false;
                // A badge that applies is moved under the row's inner grid, which is repositioned
                // below; an unused badge goes back under the row itself and is hidden.
                if (bonusEffect)
                {
                    storeBtn.sprPlusEvent.transform.parent = storeBtn.uiGrid.transform;
                    storeBtn.sprPlusEvent.gameObject.SetActive(true);
                }
                else
                {
                    storeBtn.sprPlusEvent.transform.parent = child;
                    storeBtn.sprPlusEvent.gameObject.SetActive(false);
                }
                if (openEvent != null)
                {
                    storeBtn.sprOpenEvent.transform.parent = storeBtn.uiGrid.transform;
                    storeBtn.sprOpenEvent.gameObject.SetActive(true);
                }
                else
                {
                    storeBtn.sprOpenEvent.transform.parent = child;
                    storeBtn.sprOpenEvent.gameObject.SetActive(false);
                }
                if (firstEvent != null)
                {
                    storeBtn.sprFirstEvent.transform.parent = storeBtn.uiGrid.transform;
                    storeBtn.sprFirstEvent.gameObject.SetActive(true);
                }
                else
                {
                    storeBtn.sprFirstEvent.transform.parent = child;
                    storeBtn.sprFirstEvent.gameObject.SetActive(false);
                }

                // spPlusEvent를 스프라이트 이름을 다르게 표시
                if (bonusEffect)
                {
                    // Chooses the badge by bonus band: under 35 gives icon_pay10, 35 to 49
                    // icon_pay20, 50 to 64 icon_pay30, 65 to 84 icon_pay50, 85 and up icon_pay90;
                    // a Bonus of 40 gives icon_pay20.
                    if (table.Bonus < 35)
                        storeBtn.sprPlusEvent.spriteName = "icon_pay10";
                    else if (table.Bonus < 50)
                        storeBtn.sprPlusEvent.spriteName = "icon_pay20";
                    else if (table.Bonus < 65)
                        storeBtn.sprPlusEvent.spriteName = "icon_pay30";
                    else if (table.Bonus < 85)
                        storeBtn.sprPlusEvent.spriteName = "icon_pay50";
                    else
                        storeBtn.sprPlusEvent.spriteName = "icon_pay90";
                }

                // Bonuses compound: the table bonus applies first, then each active event
                // percentage applies to that result; 1000 gold with Bonus 20 gives 1200, an open
                // event of 10 makes 1320, and a first-buy event of 50 makes 1980.
                float plus = table.GoldCount + (table.GoldCount * table.Bonus * 0.01f);
                if (openEvent != null)
                    plus += plus * openEvent.tblSpecialEvent.Value1 * 0.01f;
                if (firstEvent != null)
                    plus += plus * firstEvent.tblSpecialEvent.Value1 * 0.01f;

                storeBtn.lblCountOrig.text = string.Format(Tm.Text("T_UI_STORE_GOLD"), table.GoldCount);
                // The compounded amount is truncated, not rounded, before display.
                storeBtn.lblCountBonus.text = string.Format(Tm.Text("T_UI_STORE_GOLD"), (int)plus);
                storeBtn.sprGold.spriteName = table.IconName;

                // A Stat above zero shows the stat-point badge with its value; otherwise the badge
                // is hidden.
                if (table.Stat > 0)
                {
                    storeBtn.sprStatPoint.gameObject.SetActive(true);
                    storeBtn.lblStatPoint.text = table.Stat.ToString();
                }
                else
                {
                    storeBtn.sprStatPoint.gameObject.SetActive(false);
                }
                // Lays out the row's inner grid after its badges were moved in or out.
                storeBtn.uiGrid.Reposition();

                UIScrollViewItem buyBtn = Util.AddComponent<UIScrollViewItem>(storeBtn.goBtnBuy);
                buyBtn.Set(gameObject, table);
            }

        }
        // Lays out the outer grid once every row has been shown or hidden.
        uiGrid.Reposition();
    }

    private void OnClose(GameObject go)
    {
        TSingleton<UIManager>.Instance.store.BeginHidingDirection();
    }

    /// <summary>
    /// Shows the cannot-use message for any row item passed in and does not call RequestBuy.
    /// </summary>
    void OnScrollViewOnClick(UIScrollViewItem uiScrollViewItem)
    {
        UIManager.Verify(Tm.Text("T_UI_COMMON_CANT_USE")); return;
    }


    /// <summary>
    /// The handlers are attached before Initialize runs, and Initialize is skipped when Soomla is
    /// already set up.
    /// </summary>
    void Start()
    {
        // Deal with SOOMLA initialization
        StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;

        // Deal with In App Purchase (IAP)
        StoreEvents.OnMarketPurchase += OnMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;

        // Initialize SOOMLA Store - don't forget this line!
        if (!SoomlaStore.Initialized)
            SoomlaStore.Initialize(new StoreAssets());
    }

    /// <summary>
    /// Stops the background billing service that OnSoomlaStoreInitialized starts and removes the
    /// handlers added in Start, so a destroyed store receives no further store events.
    /// </summary>
    void OnDestroy()
    {
        SoomlaStore.StopIabServiceInBg();

        // Deal with SOOMLA initialization
        StoreEvents.OnSoomlaStoreInitialized -= OnSoomlaStoreInitialized;

        // Deal with In App Purchase (IAP)
        StoreEvents.OnMarketPurchase -= OnMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
    }

    public void OnSoomlaStoreInitialized()
    {
        SoomlaStore.StartIabServiceInBg();
    }

    /// <summary>
    /// Clears the pending flag, stores the payload locally, then sends the receipt's originalJson
    /// and signature to the server as a google market purchase. A null payload stops after the flag
    /// is cleared, and a payload missing either key is stored but not sent.
    /// </summary>
    public void OnMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string,string> payload)
    {
        isRequesting = false;

        string str = string.Format("-- OnMarketPurchase ItemID: {0}, purchaseToken: {1}", pvi.ItemId, purchaseToken);
        if (payload == null) return;
        
        foreach (KeyValuePair<string, string> pair in payload)
        {
            str = string.Format("{0}, {1}: {2}", str, pair.Key, pair.Value);
        }

        LocalInfo.PushBuyInfo(payload);
        
        if (payload.ContainsKey("originalJson") && payload.ContainsKey("signature"))
        {
            TMnSingleton<NetworkManager>.Instance.Send_MarketBuy("google", payload["originalJson"], payload["signature"]);
        }
    }

    /// <summary>
    /// A cancelled purchase only clears the pending flag.
    /// </summary>
    public void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
        isRequesting = false;
    }

    /// <summary>
    /// Looks the item up in the store table and stops on unknown ids or lifetime items the account
    /// already owns. If BuyItem throws, the pending flag is cleared so another attempt can start.
    /// </summary>
    private void RequestBuy(string itemId)
    {
        TableStore table = TableManager.GetTableStore(itemId);
        if (table == null) return;

        if (AccountInfo.hasLifeTimeItem(table.ProductID))
        {
            UIManager.Verify("T_UI_STORE_CAN_BUY_ONCE"); return;
        }

        try
        {
            isRequesting = true;
            buyItemID = itemId;
            StoreInventory.BuyItem(itemId);
        }
        catch
        {
            isRequesting = false;
        }
    }
}
