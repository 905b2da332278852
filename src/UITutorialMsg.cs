/*
 * Shows a tutorial message in either a top or a bottom notice panel. OnShow takes a TutorialMsg
 * and passes its text, position and button flag to RefreshUI. RefreshUI shows one panel, hides the
 * other and sets the close controls. Any close control asks TutorialManager whether the current
 * step waits for a message to be acknowledged, and advances the step if so.
 */
using UnityEngine;

public class TutorialMsg
{
    public string msg;
    public TutorialMsgPos msgPos;
    public bool turnOnButton;
}

public class UITutorialMsg : MonoBehaviour {
    private UILabel lblMsgTop;
    private UILabel lblMsgBottom;

    private GameObject goTop;
    private GameObject goBottom;

    private GameObject goCloseTop;
    private GameObject goCloseBottom;

    private GameObject goClose;


    private void Awake()
    {
        lblMsgTop = Util.GetComponent<UILabel>(gameObject, "spr_notice_top/lbl_msg");
        lblMsgBottom = Util.GetComponent<UILabel>(gameObject, "spr_notice_bottom/lbl_msg");

        goTop = Util.FindGameObject(gameObject, "spr_notice_top");
        goBottom = Util.FindGameObject(gameObject, "spr_notice_bottom");

        goCloseTop = Util.FindGameObject(goTop, "btn_close");
        goCloseBottom = Util.FindGameObject(goBottom, "btn_close");

        goClose = Util.FindGameObject(gameObject, "spr_close");


        UIEventListener.Get(goCloseTop).onClick = OnClose;
        UIEventListener.Get(goCloseBottom).onClick = OnClose;
        UIEventListener.Get(goClose).onClick = OnClose;
        
    }

    void Start () {
        
	}

    private void OnShow(object custom)
    {
        TutorialMsg info = custom as TutorialMsg;
        // A custom object that is not a TutorialMsg leaves the panels as they were.
        if (info != null)
        {
            RefreshUI(info.msg, info.msgPos, info.turnOnButton);
        }
    }
    private void OnHide()
    {

    }
    public void RefreshUI(string msg, TutorialMsgPos msgPos, bool turnOnButton)
    {
        // Only Top and Bottom are handled; any other position changes no panel but still sets the
        // shared close sprite.
        switch (msgPos)
        {
            case TutorialMsgPos.Bottom:
                goTop.SetActive(false);
                goBottom.SetActive(true);
                lblMsgBottom.text = msg;
                goCloseBottom.SetActive(turnOnButton);
                break;
            case TutorialMsgPos.Top:
                goTop.SetActive(true);
                goBottom.SetActive(false);
                lblMsgTop.text = msg;
                goCloseTop.SetActive(turnOnButton);
                break;
        }

        // The full-screen close sprite follows the same flag, so when turnOnButton is false no
        // visible close control remains.
        goClose.SetActive(turnOnButton);
    }


    private void OnClose(GameObject go)
    {
        if(TMnSingleton<TutorialManager>.Instance.Check(QuestCompleteCond.MsgVerify))
        {
            TMnSingleton<TutorialManager>.Instance.SetNext();
        }
    }
}
