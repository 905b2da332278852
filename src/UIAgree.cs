/*
 * Runs the agreement screen. Start loads the service and user agreement texts into two scrolling
 * text areas. Each text has a toggle, and the start button is enabled only while both toggles are
 * on. On show, both toggles and the button are set from the stored agreement flag, and every later
 * toggle change checks both values again.
 */
using UnityEngine;

public class UIAgree : MonoBehaviour {
	UIToggle toggleService, toggleUser;
	
	GameObject goBtnStart;
	UIButton btnStart;
	Color btnStartColorNormal;
	Color btnStartColorDisable;
	
	void Awake()
	{
		toggleService = Util.GetComponent<UIToggle>(gameObject, "spr_service/check_notify");
		EventDelegate.Add(toggleService.onChange, OnToggleAgreement);
		
		toggleUser = Util.GetComponent<UIToggle>(gameObject, "spr_user/check_notify");
		EventDelegate.Add(toggleUser.onChange, OnToggleAgreement);
		
		goBtnStart = Util.FindGameObject(gameObject, "btn_start");
		UIEventListener.Get(goBtnStart).onClick = OnStart;
		btnStart = Util.GetComponent<UIButton>(goBtnStart);
		// The button's own normal and disabled colors are captured once, so the enable helper can
		// switch between them later.
		btnStartColorNormal = btnStart.defaultColor;
		btnStartColorDisable = btnStart.disabledColor;
	}

	void Start()
	{
		UITextListExt textList = Util.GetComponent<UITextListExt>(gameObject, "spr_service/txt_area");
		// Cleared before adding, so the area holds only the agreement text.
		textList.Clear();
		textList.Add(TableManager.GetTextFull("agreement/service_agreement"));

		textList = Util.GetComponent<UITextListExt>(gameObject, "spr_user/txt_area");
		textList.Clear();
		textList.Add(TableManager.GetTextFull("agreement/user_agreement"));
	}

	void OnShow()
	{
		bool agreement = LocalInfo.agreement;
		
		toggleService.value = agreement;
		toggleUser.value = agreement;
		
		Util.SetButtonEnable(btnStart, agreement, btnStartColorNormal, btnStartColorDisable);
	}
	
	void OnToggleAgreement()
	{
		// Both toggles share this handler. UIToggle.current tells which toggle fired, and changes
		// coming from any other toggle are ignored.
		if (null == UIToggle.current)
			return;
		
		if (false == UIToggle.current.Equals(toggleService) &&
		    false == UIToggle.current.Equals(toggleUser))
			return;
		
		if (true == toggleService.value && true == toggleUser.value)
		{
			Util.SetButtonEnable(btnStart, true, btnStartColorNormal, btnStartColorDisable);
		}
		else
		{
			Util.SetButtonEnable(btnStart, false, btnStartColorNormal, btnStartColorDisable);
		}
	}
	
	void OnStart(GameObject go)
	{
	}
}
