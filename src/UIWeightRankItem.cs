/*
 * Displays one ranking row and lets the player invade that ranked player by tapping the row.
 * SetData reads the entry at its index from AccountInfo.realtimeRankInfos. It then sets the league
 * background, rank number, name colour, weight with its unit, character icon and medal. The tap
 * handler reads the same entry again and, once its checks pass, sends an invade request and hides
 * the ranking popup.
 */
using UnityEngine;
public class UIWeightRankItem : MonoBehaviour {

    private UISprite sprBack;
    private UILabel lblNickname;
    private UILabel lblRanking;
    private UISprite sprRankingBack;
    private UILabel lblWeight;
    private UISprite sprWeightUnit;
    private UISprite sprChar;
    private UISprite sprMedal;
    private int index;

    private void Awake()
    {        
        Load();
    }
	// Use this for initialization
	void Start () {
        
    }

    /// <summary>
    /// Runs from Awake and again at the start of SetData, so the widget references are in place
    /// whenever SetData runs; each call also reassigns the click handler.
    /// </summary>
    private void Load()
    {
        UIEventListener.Get(gameObject).onClick = OnInvade;
        
        sprBack = Util.GetComponent<UISprite>(gameObject, "back");
        lblNickname = Util.GetComponent<UILabel>(sprBack.gameObject, "lbl_nickname");
        lblRanking = Util.GetComponent<UILabel>(sprBack.gameObject, "Sprite/lbl_rank");
        sprRankingBack = Util.GetComponent<UISprite>(sprBack.gameObject, "Sprite");
        lblWeight = Util.GetComponent<UILabel>(sprBack.gameObject, "lbl_weight");
        sprWeightUnit = Util.GetComponent<UISprite>(sprBack.gameObject, "spr_unit");
        sprChar = Util.GetComponent<UISprite>(sprBack.gameObject, "spr_char");
        sprMedal = Util.GetComponent<UISprite>(sprBack.gameObject, "spr_medal");
    }

    public void SetData(int index)
    {
        Load();

        this.index = index;
        WeightRankInfo info = AccountInfo.realtimeRankInfos[index];

        int league = TableManager.GetLeague(info.weight);
        TableChar charTable = TableManager.GetTableChar(info.charTableIndex);


        // The background name is built from the league number, so league 2 gives Btn_MapRank2.
        sprBack.spriteName = string.Format("Btn_MapRank{0}", league);
        lblNickname.text = info.nickname;
        // Rank is shown one-based, so index 0 shows as rank 1.
        lblRanking.text = (index + 1).ToString();

        // 나랑 같은 랭킹일 경우
        if (info.uniqueID == AccountInfo.uniqueID)
        {
            // The player's own row gets a green name and the alternate number background; every
            // other row is set back to white and the normal background.
            lblNickname.color = Color.green;
            sprRankingBack.spriteName = "img_ranknumber2";
        }
        else
        {
            lblNickname.color = Color.white;
            sprRankingBack.spriteName = "img_ranknumber";
        }

        int unitIndex = 0;
        float unitValue = 0f;

        // Util.GetWeightUnit splits the raw weight into an index into Defines.sprWeights and a
        // value in that unit, which is shown with two decimals.
        Util.GetWeightUnit(info.weight, ref unitIndex, ref unitValue);

        sprWeightUnit.spriteName = Defines.sprWeights[unitIndex];
        lblWeight.text = string.Format("{0:0.00}", unitValue);

        sprChar.spriteName = charTable.IconName;
        // Resizes the sprite to match the newly assigned icon.
        sprChar.MakePixelPerfect();

        sprMedal.spriteName = TableManager.GetMedalIconName(info.killCount);
    }

    private void OnInvade(GameObject go)
    {
        // index comes from the last SetData; a row left past a list that has shrunk since is ignored.
        if (index >= AccountInfo.realtimeRankInfos.Count)
            return;
        WeightRankInfo info = AccountInfo.realtimeRankInfos[index];
        if (info == null)
            return;
        // A dead player gets a message and no request is sent.
        if (AccountInfo.dead)
        {
            UIManager.Verify(Tm.Text("T_UI_CANT_GO_COZ_DEAD"));
            return;
        }

        // Tapping one's own row does nothing.
        if (AccountInfo.uniqueID == info.uniqueID)
        {
            return;
        }

        // 다른 구간의 유저를 침공할려고 했을때 FAIL
        int infoLeague = TableManager.GetLeague(info.weight);
        // The target's league is recomputed from its weight and must equal the player's own
        // league.
        if (AccountInfo.pawnInfo.league != infoLeague)
        {
            UIManager.Verify(Tm.Text("NET_FAIL_INVADE_DIFFERENT_LEAGUE"));
            return;
        }

        // 비용 체크
        if(AccountInfo.gold < GlobalData.RANK_WEIGHT_USE_GOLD)
        {
            // With less gold than the invade cost, the tap stops without a message.
            return;
        }

        // The request carries the target's id and the local time, and the popup is hidden at once
        // without waiting for a reply.
        TMnSingleton<NetworkManager>.Instance.Send_Invade(BattleType.Rank, info.uniqueID, System.DateTime.Now);
        TSingleton<UIManager>.Instance.weightRank.Hide(null);
    }

}
