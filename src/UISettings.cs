/*
 * Drives the settings window. Awake finds the child widgets by path and wires their callbacks
 * once, and each OnShow calls RefreshUI to copy the stored sound, music, notification, vibration
 * and language values back into the widgets. Toggle callbacks write changes straight to LocalInfo,
 * AccountInfo, SoundManager or the server. A language change is held in reservedLanguage until the
 * player confirms it, and then the game restarts from its first scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISettings : MonoBehaviour
{
	private UIToggle			toggleSound;
	private UIToggle			toggleMusic;
	private UIToggle			toggleNotify;
	private UIToggle			toggleKakaoNotify;
	private UIToggle			toggleVibration;
	private UIInput				inputEventCode;
	private GameObject			goFacebook;
	private GameObject			goKakao;
	private GameObject			goBtnEvent;
	
	/// <summary>
	/// Maps each selectable language to its button sprite. It is filled with four keys in Awake and
	/// is used both to tint the buttons and to tell which one was clicked.
	/// </summary>
	private Dictionary<SystemLanguage, UISprite>	uiNations = new Dictionary<SystemLanguage, UISprite>();
	private SystemLanguage		reservedLanguage;



	void Awake()
	{
		toggleSound			= Util.GetComponent<UIToggle>(gameObject, "sound/check_sound");
		toggleMusic			= Util.GetComponent<UIToggle>(gameObject, "music/check_music");
		toggleNotify		= Util.GetComponent<UIToggle>(gameObject, "notification/check_notify");
		toggleKakaoNotify	= Util.GetComponent<UIToggle>(gameObject, "kakao_notify/check");
		toggleVibration		= Util.GetComponent<UIToggle>(gameObject, "vibration/check_notify");
		inputEventCode		= Util.GetComponent<UIInput>(gameObject, "eventcode/spr_event/input_eventcode");

		uiNations[SystemLanguage.Korean]	= Util.GetComponent<UISprite>(gameObject, "language/btn_korean");
		uiNations[SystemLanguage.English]	= Util.GetComponent<UISprite>(gameObject, "language/btn_english");
		uiNations[SystemLanguage.Chinese]	= Util.GetComponent<UISprite>(gameObject, "language/btn_chinese");
		uiNations[SystemLanguage.Japanese]	= Util.GetComponent<UISprite>(gameObject, "language/btn_japanese");
		
		goFacebook = Util.FindGameObject(gameObject, "account");
		goKakao = Util.FindGameObject(gameObject, "kakao");

		// Only a Kakao login shows the Kakao panel and wires its logout, copy and unlink buttons;
		// the account panel is hidden in both branches.
		if (Defines.loginType == LoginType.Kakao)
		{
			goFacebook.SetActive(false);
			goKakao.SetActive(true);

			UILabel uiKakaoID = Util.GetComponent<UILabel>(goKakao, "spr_kakao_id/lbl_kakao_id");
			uiKakaoID.text = AccountInfo.uid.ToString();

			GameObject go = Util.FindGameObject(goKakao, "btn_logout");
			UIEventListener.Get(go).onClick = OnKakaoLogout;

			go = Util.FindGameObject(goKakao, "btn_copy");
			UIEventListener.Get(go).onClick = OnKakaoCopy;

			go = Util.FindGameObject(goKakao, "btn_unlink");
			UIEventListener.Get(go).onClick = OnKakaoUnlink;
		}
		else	// etc 
		{
			goFacebook.SetActive(false);
			goKakao.SetActive(false);
		}

		goBtnEvent = Util.FindGameObject(gameObject, "eventcode/btn_send_eventcode");
		UIEventListener.Get(goBtnEvent).onClick = OnSendEventCode;
		Util.SetButtonEnable(goBtnEvent, AccountInfo.CanInputEventCode());



		UILabel uiKakaoInquire = Util.GetComponent<UILabel>(gameObject, "kakao/lbl_inquire");
		UIEventListener.Get(uiKakaoInquire.gameObject).onClick = OnInquire;

		
		EventDelegate.Add(toggleSound.onChange, OnToggleSound);
		EventDelegate.Add(toggleMusic.onChange, OnToggleMusic);
		EventDelegate.Add(toggleNotify.onChange, OnToggleNotify);
		// The Kakao notify toggle has no onChange handler. Clicking its parent opens the platform
		// block dialog, and the checkmark only mirrors AccountInfo.tmpKakaoMsgBlocked on refresh.
		UIEventListener.Get(toggleKakaoNotify.transform.parent.gameObject).onClick = OnClickKakaoNotify;


		EventDelegate.Add(toggleVibration.onChange, OnToggleVibration);
		
		UIEventListener.Get(uiNations[SystemLanguage.Korean].gameObject).onClick = OnChangeLanguage;
		UIEventListener.Get(uiNations[SystemLanguage.English].gameObject).onClick = OnChangeLanguage;
		UIEventListener.Get(uiNations[SystemLanguage.Chinese].gameObject).onClick = OnChangeLanguage;
		UIEventListener.Get(uiNations[SystemLanguage.Japanese].gameObject).onClick = OnChangeLanguage;
		
		GameObject btnClose = Util.FindGameObject(gameObject, "btn_close");
		UIEventListener.Get(btnClose).onClick = OnClose;
		
		GameObject backgroundClose = Util.FindGameObject(gameObject, "background_close");
		UIEventListener.Get(backgroundClose).onClick = OnClose;




		GameObject btnHelp = Util.FindGameObject(gameObject, "btn_help");
		UIEventListener.Get(btnHelp).onClick =
			(item) =>
		{
			TSingleton<UIManager>.Instance.help.Show(null);
		};
	}


	void OnShow()
	{
		RefreshUI();
	}


	/// <summary>
	/// Copies stored state into the widgets. The notify toggles are inverted because the stored
	/// flags mean off or blocked. Resetting reservedLanguage drops any unconfirmed choice from an
	/// earlier showing.
	/// </summary>
	public void RefreshUI()
	{
		toggleSound.value = LocalInfo.soundOn;
		toggleMusic.value = LocalInfo.musicOn;
		toggleNotify.value = !AccountInfo.gameNotifyOff;
		toggleKakaoNotify.value = !AccountInfo.tmpKakaoMsgBlocked;
		
		toggleVibration.value = LocalInfo.turnOnVibration;

		reservedLanguage = LocalInfo.language;
		SetNationColor(LocalInfo.language);
		
		Util.SetButtonEnable(goBtnEvent, AccountInfo.CanInputEventCode());
	}


	/// <summary>
	/// Dims every language button to 50% grey, then makes the given one white. The language must be
	/// one of the four keys, or the dictionary indexer throws KeyNotFoundException.
	/// </summary>
	void SetNationColor(SystemLanguage language)
	{
		foreach (var item in uiNations)
		{
			item.Value.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}

		uiNations[language].color = Color.white;
	}

	
	void OnCollisionEnter(Collision collision)
	{
		OnClose(null);
	}


    /// <summary>
    /// (콜백) 사운드 On/off 토글
    /// </summary>
    void OnToggleSound()
    {
		// UIToggle.current names the toggle reporting the change, so these two checks make each
		// handler ignore calls with no current toggle or from another toggle.
		if(UIToggle.current == null)	return;
		if(!UIToggle.current.Equals(toggleSound))		return;


		SoundManager.SoundOn(UIToggle.current.value);
    }



    /// <summary>
    /// (콜백) 음악 On/off 토글
    /// </summary>
    void OnToggleMusic()
    {
		if(UIToggle.current == null)	return;
		if(!UIToggle.current.Equals(toggleMusic))	return;
		
		
		SoundManager.MusicOn(UIToggle.current.value);
    }



    /// <summary>
    /// (콜백) Game 알림 On/off 토글
    /// </summary>
    void OnToggleNotify()
    {
		if(UIToggle.current == null)	return;
		if(!UIToggle.current.Equals(toggleNotify))	return;


		// The stored flag means notifications are off, so it is the inverse of the checkmark; for
		// example, unchecking sets gameNotifyOff to true and sends true to the server.
		AccountInfo.gameNotifyOff = !UIToggle.current.value;
		TMnSingleton<NetworkManager>.Instance.Send_GameNotify(AccountInfo.gameNotifyOff);
    }



    void OnClickKakaoNotify(GameObject go)
    {
        TMnSingleton<MnPlatformManager>.Instance.RequestKakaoBlockDialog();
    }



    /// <summary>
    /// (콜백) 이펙트 진동 On/off 토글
    /// </summary>
    void OnToggleVibration()
    {
		if(UIToggle.current == null)	return;
		if(!UIToggle.current.Equals(toggleVibration))	return;


		LocalInfo.turnOnVibration = UIToggle.current.value;
    }



    /// <summary>
    /// (콜백) 언어변경 토글 
    /// </summary>
    void OnChangeLanguage(GameObject go)
    {
		// Starts from the current language, so a click on the current language's button, or on an
		// object not in uiNations, ends in the early return below.
		SystemLanguage reserved = LocalInfo.language;
		foreach (var item in uiNations)
		{
			if (item.Value.gameObject != go)	continue;
			
			reserved = item.Key;
			break;
		}
		
		if (reserved == LocalInfo.language)	return;

		reservedLanguage = reserved;
		UIManager.Verify(Tm.Text("T_UI_SETTINGS_READY"), OnApplyLanguage, false);
    }
	
	
	void OnApplyLanguage()
	{
		// Commits the confirmed language and flags the game connection for disconnection before
		// restarting from the first scene.
		LocalInfo.language = reservedLanguage;
		
		TMnSingleton<NetworkManager>.Instance.disconnectReservedGame = true;
		TMnSingleton<SceneManager>.Instance.GoToFirstScene();
	}




    /// <summary>
    /// (콜백) 창(윈도우) 닫기 
    /// </summary>
    void OnClose(GameObject go)
    {
		TSingleton<UIManager>.Instance.settings.BeginHidingDirection();
    }



    void OnKakaoLogout(GameObject go)
    {
        AccountInfo.InitAccountInfo();
        TMnSingleton<MnPlatformManager>.Instance.RequestKakaoLogout();
    }



    void OnKakaoCopy(GameObject go)
    {
        TMnSingleton<MnPlatformManager>.Instance.RequestCopyToClipboard(AccountInfo.uid);
    }


    void OnKakaoUnlink(GameObject go)
    {
        // Unlinking only runs after the player accepts the confirmation, and it clears local
        // account data before sending the unlink request.
        UIManager.OkCancel(Tm.Text("T_UI_SETTINGS_KAKAO_UNLINK_CONFIRM"),
			() =>
		{
			AccountInfo.InitAccountInfo();
			TMnSingleton<MnPlatformManager>.Instance.RequestKakaoUnlink();
		}, true);
    }

	
	void OnSendEventCode(GameObject go)
	{
		// Normalises the code before sending it: lower case with hyphens removed, so "AB-12-CD"
		// becomes "ab12cd". A code that is empty afterwards, such as "--", is not sent.
		string eventCode = inputEventCode.value;
		eventCode = eventCode.ToLower();
		eventCode = eventCode.Replace("-", string.Empty);
		if (string.IsNullOrEmpty(eventCode))	return;

		TMnSingleton<NetworkManager>.Instance.Send_EventCode(eventCode);
	}



	void OnInquire(GameObject go)
	{
		string email = "help@support.example";
		string subject = MyEscapeURL(string.Empty);
		string body = string.Format(Tm.Text("T_UI_SETTINGS_INQUIRE_BODY"), AccountInfo.uid, AccountInfo.uniqueID);
		body = MyEscapeURL(body);
		
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}


	
	string MyEscapeURL (string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}




}
