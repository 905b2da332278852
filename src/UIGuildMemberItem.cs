/*
 * Fills one row of the guild member panel from either the member list or the join-request list,
 * chosen by the tab passed to SetData. On the Info tab the row shows login state, nickname and
 * rank, and clicking it can open the member menu; on the other tab it shows a join request with
 * accept and reject buttons for viewers of high enough rank. SetData must run before any click,
 * since it finds the widgets, hooks the handlers and stores the entry the handlers read.
 */
using UnityEngine;

public class UIGuildMemberItem : MonoBehaviour
{
    UILabel lblNickName;
    UILabel lblAuth;
    UILabel lblLogin;
    GameObject goAgree;
    GameObject goReject;

    /// <summary>
    /// Set only on the Info tab, while guildReserved is set only on the other tab; whichever is not
    /// set keeps its earlier value or null.
    /// </summary>
    GuildMember guildMember;
    GuildReserved guildReserved;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    void Load()
    {
        UIEventListener.Get(gameObject).onClick = OnMenu;
        lblNickName = Util.GetComponent<UILabel>(gameObject, "lbl_nickname");
        lblAuth = Util.GetComponent<UILabel>(gameObject, "lbl_auth");
        lblLogin = Util.GetComponent<UILabel>(gameObject, "lbl_login");
        goAgree = Util.FindGameObject(gameObject, "btn_agree");
        UIEventListener.Get(goAgree.gameObject).onClick = OnAgree;
        goReject = Util.FindGameObject(gameObject, "btn_reject");
        UIEventListener.Get(goReject.gameObject).onClick = OnReject;
    }

    public void SetData(int index, UIGuild.MemberTab memberTab)
    {
        if (memberTab == UIGuild.MemberTab.Info)
        {
            if (AccountInfo.guildInfo.members.Count <= index)
                return;
            guildMember = AccountInfo.guildInfo.members[index];
            if (guildMember == null)
                return;
        }
        else
        {
            if (AccountInfo.guildInfo.reserved.Count <= index)
                return;
            guildReserved = AccountInfo.guildInfo.reserved[index];
            if (guildReserved == null)
                return;
        }

        Load();

        // The rank label and both buttons start hidden; each branch shows only what it needs.
        lblAuth.gameObject.SetActive(false);
        goAgree.SetActive(false);
        goReject.SetActive(false);
                
        if (memberTab == UIGuild.MemberTab.Info)
        {
            // A login value of exactly 1 picks the login text; every other value picks the logout
            // text.
            lblLogin.text = (guildMember.login == 1) ? Tm.Text("T_UI_GUILD_LOGIN") : Tm.Text("T_UI_GUILD_LOGOUT");
            lblNickName.text = guildMember.nickname;
            lblAuth.gameObject.SetActive(true);
            lblAuth.text = guildMember.GetAuthName();             
        }
        else
        {
            lblLogin.text = (guildReserved.login == 1) ? Tm.Text("T_UI_GUILD_LOGIN") : Tm.Text("T_UI_GUILD_LOGOUT");
            lblNickName.text = guildReserved.nickname;

            // Accept and reject appear only when the viewer's own rank is at least Master.
            if (AccountInfo.guildInfo.auth >= GuildAuthType.Master)
            {
                goAgree.SetActive(true);
                goReject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Opens the member menu only while the guild screen is on the Info tab and the clicked
    /// member's auth is strictly below the viewer's; members of equal or higher rank get no menu.
    /// </summary>
    void OnMenu(GameObject go)
    {
        UIGuild uiGuild = TSingleton<UIManager>.Instance.guild.GetComponent<UIGuild>();
        if (uiGuild == null)
            return;

        if (uiGuild.memberTab != UIGuild.MemberTab.Info)
            return;

        if (guildMember.auth >= AccountInfo.guildInfo.auth)
            return;

        uiGuild.dlgMenuMember.SetVisible(true, guildMember);        
    }

    /// <summary>
    /// Accept sends the request's uid with true and reject below sends it with false; both ignore
    /// clicks made before a request was stored.
    /// </summary>
    void OnAgree(GameObject go)
    {
        if (guildReserved == null)
            return;

        TMnSingleton<NetworkManager>.Instance.Send_ProcessReservedGuild(guildReserved.uid, true);
    }

    void OnReject(GameObject go)
    {
        if (guildReserved == null)
            return;

        TMnSingleton<NetworkManager>.Instance.Send_ProcessReservedGuild(guildReserved.uid, false);
    }
}
