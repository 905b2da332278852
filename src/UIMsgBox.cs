/*
 * Generic message popup that is set up again on each show from a MsgBoxParams. The type chooses
 * which buttons are visible and msg fills the label. Ok and Verify run the optional callback first
 * and then start hiding the box, while Cancel only hides it.
 */
using UnityEngine;

public class MsgBoxParams
{
	public MsgBoxType msgBoxType;
	public System.Action fnCallback;
	public string msg;
}

public class UIMsgBox : MonoBehaviour 
{
	UILabel lblDesc;
	UIButton btnOk;
	UIButton btnCancel;
	UIButton btnVerify;

	MsgBoxParams msgBoxParams;

	void Awake()
	{
		lblDesc = Util.GetComponent<UILabel>(gameObject, "lbl_desc");
		btnOk = Util.GetComponent<UIButton>(gameObject, "btn_ok");
		btnCancel = Util.GetComponent<UIButton>(gameObject, "btn_cancel");
		btnVerify = Util.GetComponent<UIButton>(gameObject, "btn_verify");
		
		UIEventListener.Get(btnOk.gameObject).onClick = OnOk;
		UIEventListener.Get(btnCancel.gameObject).onClick = OnCancel;
		UIEventListener.Get(btnVerify.gameObject).onClick = OnVerify;

	}

	void Update()
	{
	}

	void OnShow(object customData)
	{
		if (customData == null) return;
		// Kept so that the button handlers can still reach the callback after the show.
		msgBoxParams = customData as MsgBoxParams;

		// Any type other than Verify or OkCancel leaves the button visibility as the previous show
		// set it.
		switch (msgBoxParams.msgBoxType)
		{
			case MsgBoxType.Verify:
				btnOk.gameObject.SetActive(false);
				btnCancel.gameObject.SetActive(false);
				btnVerify.gameObject.SetActive(true);
				break;

			case MsgBoxType.OkCancel:
				btnOk.gameObject.SetActive(true);
				btnCancel.gameObject.SetActive(true);
				btnVerify.gameObject.SetActive(false);
				break;
		}

		lblDesc.text = msgBoxParams.msg;
	}

	void OnOk(GameObject go)
	{
		if (msgBoxParams == null) return;

		if (msgBoxParams.fnCallback != null)
			msgBoxParams.fnCallback();

		TSingleton<UIManager>.Instance.msgBox.BeginHidingDirection();
	}

	/// <summary>
	/// Cancel never runs the callback.
	/// </summary>
	void OnCancel(GameObject go)
	{
		TSingleton<UIManager>.Instance.msgBox.BeginHidingDirection();
	}

	void OnVerify(GameObject go)
	{
		if (msgBoxParams == null) return;

		if (msgBoxParams.fnCallback != null)
			msgBoxParams.fnCallback();

		TSingleton<UIManager>.Instance.msgBox.BeginHidingDirection();
	}
}
