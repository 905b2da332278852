/*
 * Shows the app-review prompt. The button labels and the cancel result depend on
 * AccountInfo.reviewState: the first refusal sends Cancel1, a refusal from Cancel1 sends Cancel2,
 * and OK sends Done and opens Defines.reviewUrl.
 */
using UnityEngine;

public class UIReview : MonoBehaviour
{
	private UILabel lblOk;
	private UILabel lblCancel;
	private void Awake()
	{
		this.lblOk = Util.GetComponent<UILabel>(base.gameObject, "btn_ok/lbl_text");
		this.lblCancel = Util.GetComponent<UILabel>(base.gameObject, "btn_cancel/lbl_text");
		GameObject go = Util.FindGameObject(base.gameObject, "btn_ok");
		UIEventListener.Get(go).onClick = OnOk;
		go = Util.FindGameObject(base.gameObject, "btn_cancel");
		UIEventListener.Get(go).onClick = OnCancel;
	}
	private void Update()
	{
	}
	private void OnShow()
	{
		// For any other state the labels keep their previous text.
		if (AccountInfo.reviewState == ReviewState.None)
		{
			this.lblOk.text = Tm.Text("T_UI_REVIEW_OK");
			this.lblCancel.text = Tm.Text("T_UI_REVIEW_LATER");
		}
		else if (AccountInfo.reviewState == ReviewState.Cancel1)
		{
			this.lblOk.text = Tm.Text("T_UI_REVIEW_OK");
			this.lblCancel.text = Tm.Text("T_UI_REVIEW_CANCEL");
		}
	}
	private void OnOk(GameObject go)
	{
		TMnSingleton<NetworkManager>.Instance.Send_Review(ReviewState.Done);
		TSingleton<UIManager>.Instance.review.BeginHidingDirection();
		// The state is sent and hiding starts before the review URL is opened.
		Application.OpenURL(Defines.reviewUrl);
	}
	private void OnCancel(GameObject go)
	{
		// In any state other than None or Cancel1, cancel only hides the prompt and sends nothing.
		if (AccountInfo.reviewState == ReviewState.None)
		{
			TMnSingleton<NetworkManager>.Instance.Send_Review(ReviewState.Cancel1);
		}
		else if (AccountInfo.reviewState == ReviewState.Cancel1)
		{
			TMnSingleton<NetworkManager>.Instance.Send_Review(ReviewState.Cancel2);
		}
		TSingleton<UIManager>.Instance.review.BeginHidingDirection();
	}
}
