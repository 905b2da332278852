/*
 * Shows the weight ranking popup as a CUIListView over AccountInfo.realtimeRankInfos. Awake fills
 * the explanation text with the gold cost and wires the close background. OnShow attaches the item
 * and count callbacks before Init, and each row defers to UIWeightRankItem.SetData with its index.
 */
using UnityEngine;
public class UIWeightRank : MonoBehaviour {

    public CUIListView listView;

    private void Awake()
    {
        UILabel lblExplain = Util.GetComponent<UILabel>(gameObject, "lbl_explain");
        lblExplain.text = string.Format(TableManager.GetText("T_UI_WEIGHT_RANK_DESC"), GlobalData.RANK_WEIGHT_USE_GOLD);


        GameObject go = Util.FindGameObject(gameObject, "background_close");
        UIEventListener.Get(go).onClick = OnClose;
    }
    void Start () {
        
	}

    private void OnShow()
    {
        listView.OnUpdateItem = OnUpdateItem;
        listView.OnGetItemCount = OnGetItemCount;

        listView.Init();
    }
    private void OnHide()
    {

    }
    private void OnClose(GameObject go)
    {
        TSingleton<UIManager>.Instance.weightRank.BeginHidingDirection();
    }

    public void OnUpdateItem(int index, GameObject go)
    {
        // Rows at or past the current count are skipped, so a list that has shrunk leaves those
        // rows untouched.
        if (index >= OnGetItemCount())
        {
            return;
        }

        UIWeightRankItem item = go.GetComponent<UIWeightRankItem>();
        item.SetData(index);
    }

    public int OnGetItemCount()
    {
        return AccountInfo.realtimeRankInfos.Count;
    }
}
