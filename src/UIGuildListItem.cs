/*
 * Fills one row of a guild list from the entry at a given index in the account's guild list, and
 * offers a join, reserve or cancel-reserve button depending on the player's own guild state.
 * SetData must run before any button is clicked, because it finds the child widgets, hooks the
 * click handlers and stores the row's guild entry that those handlers read. Each handler shows an
 * OK/Cancel prompt and sends its network request only from the OK callback.
 */
using UnityEngine;

public class UIGuildListItem : MonoBehaviour
{
    UISprite sprBack;
    UISprite sprPublic;
    UISprite sprPrivate;
    UISprite sprMine;
    UILabel lblGuildname;
    UILabel lblCount;
    UILabel lblOpenState;
    UIButton btnJoin;
    UIButton btnReserve;
    UIButton btnCancelReserve;

    /// <summary>
    /// The entry shown by this row; the click handlers read its name for the prompt and its id for
    /// the request.
    /// </summary>
    GuildListInfo guildListInfo;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Finds the row's widgets by child name and assigns the three click handlers; onClick is
    /// assigned with =, so calling this on every SetData replaces the handlers rather than stacking
    /// them.
    /// </summary>
    void LoadRsc()
    {
        // No child path is given, so the row's own sprite serves as the background that SetData
        // recolours.
        sprBack = Util.GetComponent<UISprite>(gameObject);
        sprPublic = Util.GetComponent<UISprite>(gameObject, "spr_public");
        sprPrivate = Util.GetComponent<UISprite>(gameObject, "spr_private");
        sprMine = Util.GetComponent<UISprite>(gameObject, "spr_mine");
        lblGuildname = Util.GetComponent<UILabel>(gameObject, "lbl_guild_name");
        lblCount = Util.GetComponent<UILabel>(gameObject, "lbl_count");
        lblOpenState = Util.GetComponent<UILabel>(gameObject, "lbl_open_state");
        btnJoin = Util.GetComponent<UIButton>(gameObject, "btn_join");
        UIEventListener.Get(btnJoin.gameObject).onClick = OnJoin;
        btnReserve = Util.GetComponent<UIButton>(gameObject, "btn_reserve");
        UIEventListener.Get(btnReserve.gameObject).onClick = OnReserve;
        btnCancelReserve = Util.GetComponent<UIButton>(gameObject, "btn_cancel_reserve");
        UIEventListener.Get(btnCancelReserve.gameObject).onClick = OnCancelReserve;
    }

    /// <summary>
    /// An index past the end of the list or a null entry returns before anything is loaded, leaving
    /// the row as it was.
    /// </summary>
    public void SetData(int index)
    {
        if (AccountInfo.guildLists.Count <= index)
            return;
        guildListInfo = AccountInfo.guildLists[index];
        if (guildListInfo == null)
            return;

        LoadRsc();

        // All three buttons are hidden first so that at most one is turned back on below.
        btnJoin.gameObject.SetActive(false);
        btnReserve.gameObject.SetActive(false);
        btnCancelReserve.gameObject.SetActive(false);

        // The player's own guild gets the mine marker and the green background, with no access
        // marker and no button.
        if (guildListInfo.id.Equals(AccountInfo.guildInfo.gid))
        {
            sprMine.gameObject.SetActive(true);
            sprPublic.gameObject.SetActive(false);
            sprPrivate.gameObject.SetActive(false);
            sprBack.spriteName = "Btn_Green";
        }
        else
        {
            sprMine.gameObject.SetActive(false);
            sprPublic.gameObject.SetActive(guildListInfo.access == GuildAccessType.Public);
            sprPrivate.gameObject.SetActive(guildListInfo.access == GuildAccessType.Private);
            sprBack.spriteName = "Btn_Nomal";

            // Buttons appear only when the player's gid is null or empty; a player already in
            // another guild sees none.
            if (string.IsNullOrEmpty(AccountInfo.guildInfo.gid))
            {
                // The guild the player has a pending reservation for (rgid) offers only the cancel
                // button.
                if (guildListInfo.id.Equals(AccountInfo.guildInfo.rgid))
                {
                    btnCancelReserve.gameObject.SetActive(true);
                }
                else
                {
                    // Public guilds offer a direct join and private guilds a reservation; any
                    // other access value leaves every button hidden.
                    if (guildListInfo.access == GuildAccessType.Public)
                    {
                        btnJoin.gameObject.SetActive(true);
                    }
                    else if (guildListInfo.access == GuildAccessType.Private)
                    {
                        btnReserve.gameObject.SetActive(true);
                    }
                }
            }
        }

        lblGuildname.text = guildListInfo.name;
        // Shows the member count against the global cap, e.g. a count of 12 with a cap of 30
        // prints "12/30".
        lblCount.text = string.Format("{0}/{1}", guildListInfo.count, GlobalData.GUILD_MAX_MEMBERS);

        // Every access value other than Public gets the private text.
        lblOpenState.text = (guildListInfo.access == GuildAccessType.Public) ? Tm.Text("T_UI_GUILD_PUBLIC") : Tm.Text("T_UI_GUILD_PRIVATE");
    }

    void OnJoin(GameObject go)
    {
        string msg = string.Format(Tm.Text("T_UI_GUILD_MSG_TRY_JOIN"), guildListInfo.name);
        UIManager.OkCancel(msg, () =>
        {
            TMnSingleton<NetworkManager>.Instance.Send_JoinGuild(guildListInfo.id);
        });
    }

    void OnReserve(GameObject go)
    {
        string msg = string.Format(Tm.Text("T_UI_GUILD_MSG_RESERVE_JOIN"), guildListInfo.name);
        UIManager.OkCancel(msg, () =>
        {
            TMnSingleton<NetworkManager>.Instance.Send_AddReservedGuild(guildListInfo.id);
        });
    }

    void OnCancelReserve(GameObject go)
    {
        string msg = string.Format(Tm.Text("T_UI_GUILD_MSG_CANCEL_JOIN"), guildListInfo.name);
        UIManager.OkCancel(msg, () =>
        {
            // No guild id is sent, matching the single rgid the account stores.
            TMnSingleton<NetworkManager>.Instance.Send_RemoveReservedGuild();
        });
    }
}
