/*
 * Shows a notice's title and text, and when the user closes it, opens the next pending notice, or
 * else the attendance reward screen, or else help if the tutorial is unwatched. OnClose sets a
 * flag before hiding so OnHide can tell a user close from other hides.
 */
using UnityEngine;


public class UIGameNotice : MonoBehaviour {

    /// <summary>
    /// Set by OnClose and cleared in OnHide, so the follow-up chain runs only for button or
    /// background clicks.
    /// </summary>
    bool tryingClose;

    UILabel lblTitle;
    UILabel lblContent;

    
    void Awake()
    {
        GameObject obj = null;
        obj = Util.FindGameObject(gameObject, "back_pannel/background_close");
        UIEventListener.Get(obj).onClick = OnClose;
        obj = Util.FindGameObject(gameObject, "back_ground/btn_ok");
        UIEventListener.Get(obj).onClick = OnClose;

        lblTitle = Util.GetComponent<UILabel>(gameObject, "back_ground/lbl_title");
        lblContent = Util.GetComponent<UILabel>(gameObject, "back_ground/days/lbl_content");
    }

    void OnShow(object customData)
    {
        // A null or non-GameNoticeInfo value throws here or below.
        GameNoticeInfo info = (GameNoticeInfo)customData;

        lblTitle.text = info.title;
        lblContent.text = info.contents;
    }

    void OnHide()
    {
        if (tryingClose)
        {
            tryingClose = false;
            SpecialEventInfo info = AccountInfo.GetNextNotice(null);
            if (info != null)
                UIManager.ShowNotice(info);
            else
            {
                if (AccountInfo.hasAttendanceReward)
                {
                    TSingleton<UIManager>.Instance.attendance.Show(null);
                    // Cleared so the attendance screen appears once.
                    AccountInfo.hasAttendanceReward = false;
                }
                else
                {
                    if (!LocalInfo.HasWatchedTutorial)
                    {
                        TSingleton<UIManager>.Instance.help.Show(null);
                    }
                }
            }
        }
    }

    void OnClose(GameObject go)
    {
        tryingClose = true;
        TSingleton<UIManager>.Instance.gameNotice.Hide(null);
    }
}
