/*
 * Wraps one item button in a panel. Init binds the click handler and caches the child widgets,
 * then calls Refresh. Refresh loads the table item and shows either the owned count or the gold
 * price. SetSelected swaps the icon between its normal and disabled sprite. Init must run first,
 * because the other methods use the widgets it caches. SetSelected also needs the tblItem that
 * Refresh sets.
 */
using UnityEngine;

using UserInterface.Table;
using Net.Syleren.Protocol.Share;
using Object = UnityEngine.Object;

public class UIBtnItemToggle
{
    public UISprite sprIcon;
    public UILabel lblCount;

    public UISprite sprGold;
    public UILabel lblPrice;

    public UILabel lblName;

    public TableItem tblItem;
    public bool selected = false;

    /// <summary>
    /// The handler is added with +=, so each further Init call registers fn once more on the same
    /// root object.
    /// </summary>
    public void Init(GameObject parent, string rootName, UIEventListener.VoidDelegate fn, int itemIndex)
    {
        GameObject go = Util.FindGameObject(parent, rootName);
        UIEventListener.Get(go).onClick += fn;

        sprIcon = Util.GetComponent<UISprite>(go, "spr_icon");
        lblCount = Util.GetComponent<UILabel>(go, "lbl_itemcount");

        sprGold = Util.GetComponent<UISprite>(go, "spr_gold");
        lblPrice = Util.GetComponent<UILabel>(go, "lbl_price");

        lblName = Util.GetComponent<UILabel>(go, "lbl_name");

        Refresh(itemIndex, false);
    }

    /// <summary>
    /// Uses the tblItem loaded by Refresh. A selected button shows IconName, and an unselected one
    /// shows IconDisableName.
    /// </summary>
    public void SetSelected(bool select)
    {
        selected = select;

        if (select)
            sprIcon.spriteName = tblItem.IconName;
        else
            sprIcon.spriteName = tblItem.IconDisableName;
    }

    /// <summary>
    /// All three widgets are hidden first, then one branch shows its own. With 3 owned and a max of
    /// 5, the label reads "3/5" in white; at or above the max it turns yellow. With none owned, the
    /// price and gold sprite show instead. The selected parameter hides the field of the same name.
    /// The final SetSelected call replaces the icon set above.
    /// </summary>
    public void Refresh(int itemIndex, bool selected)
    {
        tblItem = TableManager.GetTableItem(itemIndex);
        sprIcon.spriteName = tblItem.IconName;

        lblPrice.gameObject.SetActive(false);
        sprGold.gameObject.SetActive(false);
        lblCount.gameObject.SetActive(false);

        if (AccountInfo.items.ContainsKey(itemIndex) && AccountInfo.items[itemIndex] > 0)
        {
            lblCount.gameObject.SetActive(true);
            lblCount.text = string.Format("{0}/{1}", AccountInfo.items[itemIndex], GlobalData.ITEM_MAX_COUNT);
            if (AccountInfo.items[itemIndex] >= GlobalData.ITEM_MAX_COUNT)
                lblCount.color = Color.yellow;
            else
                lblCount.color = Color.white;
        }
        else
        {
            lblPrice.gameObject.SetActive(true);
            sprGold.gameObject.SetActive(true);
            lblPrice.text = tblItem.ConsumeGold.ToString();
        }

        lblName.text = tblItem.GetItemName();
        SetSelected(selected);
    }
}
