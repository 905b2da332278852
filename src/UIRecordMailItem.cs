/*
 * Shows one row of the mail list. SetData shows the title, the read state, a background chosen by
 * whether the attachments have been collected, and the date. Tapping the row marks the mail as
 * read and opens its detail view. The delete button refuses mail whose attachments have not been
 * collected.
 */
using UnityEngine;

public class UIRecordMailItem : MonoBehaviour
{
	public UISprite sprBack;
	public UILabel lblRead;
	public UILabel lblDate;
	public UILabel lblTitle;
	public int index;
	private void Awake()
	{
		UIEventListener.Get(base.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnOpen);
		GameObject go = Util.FindGameObject(base.gameObject, "btn_delete");
		UIEventListener.Get(go).onClick = new UIEventListener.VoidDelegate(this.OnDelete);
		this.sprBack = Util.GetComponent<UISprite>(base.gameObject, "spr_back");
		this.lblRead = Util.GetComponent<UILabel>(base.gameObject, "lbl_read");
		this.lblDate = Util.GetComponent<UILabel>(base.gameObject, "lbl_date");
		this.lblTitle = Util.GetComponent<UILabel>(base.gameObject, "lbl_title");
	}
	private void Start()
	{
	}
	private void OnOpen(GameObject go)
	{
		// The read flag is set locally and the row redrawn before the server call, so the row
		// shows as read at once. The read request is sent only the first time the mail is opened.
		if (!AccountInfo.mailInfos[this.index].read)
		{
			AccountInfo.mailInfos[this.index].read = true;
			this.SetData(this.index);
			TMnSingleton<NetworkManager>.Instance.Send_MailRead(AccountInfo.mailInfos[this.index].key);
		}
		TSingleton<UIManager>.Instance.mailDetail.Show(this.index);
	}
	private void OnDelete(GameObject go)
	{
		MailInfo mailInfo = AccountInfo.mailInfos[this.index];
		if (mailInfo == null)
		{
			return;
		}
		// Mail that still has uncollected gold, fish or reward items cannot be deleted. Mail with
		// no attachments, or whose attachments were already collected, goes straight to the delete
		// request. This row does not remove the mail itself.
		if (!mailInfo.got && (mailInfo.gold > 0 || mailInfo.fish > 0 || mailInfo.rewards.Count > 0))
		{
			UIManager.Verify(Tm.Text("T_UI_MAIL_CANT_DELETE_DIDNT_GET"), null, false);
			return;
		}
		TMnSingleton<NetworkManager>.Instance.Send_MailDelete(mailInfo.key);
	}
	public void SetData(int index)
	{
		this.index = index;
		MailInfo mailInfo = AccountInfo.mailInfos[index];
		this.lblTitle.text = mailInfo.title;
		if (mailInfo.read)
		{
			this.lblRead.text = Tm.Text("T_UI_MAIL_READ");
		}
		else
		{
			this.lblRead.text = Tm.Text("T_UI_MAIL_UNREAD");
		}
		if (mailInfo.got)
		{
			this.sprBack.spriteName = "img_it_messege2";
		}
		else
		{
			this.sprBack.spriteName = "img_it_messege1";
		}
		// The localized date format receives year, month, day, hour and minute as arguments 0 to
		// 4.
		this.lblDate.text = string.Format(Tm.Text("T_UI_MAIL_DATE"), new object[]
		{
			mailInfo.date.Year,
			mailInfo.date.Month,
			mailInfo.date.Day,
			mailInfo.date.Hour,
			mailInfo.date.Minute
		});
	}
}
