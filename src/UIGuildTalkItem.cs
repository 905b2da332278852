/*
 * Makes the menu sprite of a chat line open the guild member menu for the line's sender. SetData
 * stores the chat entry and hooks the click; OnMenu finds the sender among guild members and opens
 * the menu only for a member ranked strictly below the viewer.
 */
using UnityEngine;

public class UIGuildTalkItem : MonoBehaviour
{
    ChatInfo chatInfo;

    public void SetData(ChatInfo chatInfo)
    {
        this.chatInfo = chatInfo;

        GameObject go = Util.FindGameObject(gameObject, "spr_menu");
        UIEventListener.Get(go.gameObject).onClick = OnMenu;
    }

    void OnMenu(GameObject go)
    {
        UIGuild uiGuild = TSingleton<UIManager>.Instance.guild.GetComponent<UIGuild>();
        if (uiGuild == null)
            return;

        GuildMember guildMember = AccountInfo.guildInfo.GetMemeber(chatInfo.senderID);
        if (guildMember == null)
            return;

        if (guildMember.auth >= AccountInfo.guildInfo.auth)
            return;

        uiGuild.dlgMenuMember.SetVisible(true, guildMember);
    }
}
