using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bridge to the native Kakao and Ema SDKs. Requests go out as JSON objects {"type": NativeMsgType,
/// ...named arguments}; the native side answers by sending OnNativeMessage to this object with
/// {"type", "result" (1 = success), ...named values}.
/// </summary>
public class MnPlatformManager : TMnSingleton<MnPlatformManager>
{
	IPlatform platform;
	// A login answer is taken only while its request is pending, so one made before Reset is dropped.
	bool loggingIn;

	protected override void Awake()
	{
		base.Awake();
#if UNITY_ANDROID && !UNITY_EDITOR
		platform = new AndroidPlugin();
#else
		platform = new NativePlatform();
#endif
	}

	public void Reset()
	{
		loggingIn = false;
	}

	public void RequestInitKakao() { Send(NativeMsgType.INIT_KAKAO_SDK); }
	public void RequestInitEma() { Send(NativeMsgType.INIT_EMA_SDK); }
	public void RequestKakaoLogin() { Login(NativeMsgType.KAKAO_LOGIN); }
	public void Request_EmaTryLogin() { Login(NativeMsgType.EMA_TRY_LOGIN); }
	public void RequestKakaoLogout() { Send(NativeMsgType.KAKAO_LOGOUT); }
	public void RequestKakaoUnlink() { Send(NativeMsgType.KAKAO_UNLINK); }
	public void RequestKakaoBlockDialog() { Send(NativeMsgType.KAKAO_BLOCK_DIALOG); }
	public void Request_HasEmaGameExit() { Send(NativeMsgType.HAS_EMA_GAME_EXIT); }
	public void RequestCopyToClipboard(string text) { Send(NativeMsgType.COPY_TO_CLIPBORAD, "text", text); }

	public void RequestKakaoInvitableFriends(bool refresh, int lastIndex, int count)
	{
		AccountInfo.invitableFriends_Reading = true;
		Send(NativeMsgType.KAKAO_INVITABLE_FRIENDS, "refresh", refresh, "offset", lastIndex, "count", count);
	}

	public void RequestKakaoInvite(string uuid, string nickname, string templateId)
	{
		Send(NativeMsgType.KAKAO_INVITE, "uuid", uuid, "nickname", nickname, "templateId", templateId);
	}

	public void RequestVibrationPattern(long[] pattern, int repeat)
	{
		// The settings toggle turns every vibration off.
		if (!LocalInfo.turnOnVibration) return;
		Send(NativeMsgType.VIBRATION_PATTERN, "pattern", pattern, "repeat", repeat);
	}

	public void Request_EmaSubmitLoginGameRole(EmaGameRole role)
	{
		Send(NativeMsgType.EMA_SUBMIT_LOGIN_GAME_ROLE, "roleId", role.roleId, "roleName", role.roleName, "roleLevel", role.roleLevel,
			"zoneId", role.zoneId, "zoneName", role.zoneName, "dataType", role.dataType, "ext", role.ext);
	}

	void Login(NativeMsgType type)
	{
		// The intro asks once by itself and again from its start button; one request is enough.
		if (loggingIn) return;
		loggingIn = true;
		Send(type);
	}

	void Send(NativeMsgType type, params object[] args)
	{
		Dictionary<string, object> msg = new Dictionary<string, object>();
		msg["type"] = (int)type;
		for (int i = 0; i + 1 < args.Length; i += 2)
			msg[(string)args[i]] = args[i + 1];
		platform.SendToNative(MiniJSON.Json.Serialize(msg));
	}

	static string Str(Dictionary<string, object> d, string key)
	{
		object value;
		return d.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
	}

	static bool Flag(Dictionary<string, object> d, string key)
	{
		return Str(d, key) == bool.TrueString;
	}

	public void OnNativeMessage(string json)
	{
		Dictionary<string, object> d = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		if (d == null) return;
		bool ok = Str(d, "result") == "1";
		NativeMsgType type = (NativeMsgType)Convert.ToInt32(d["type"]);

		switch (type)
		{
		case NativeMsgType.KAKAO_LOGIN:
		case NativeMsgType.EMA_TRY_LOGIN:
			if (!loggingIn) return;
			loggingIn = false;
			// A failed or cancelled login leaves the intro waiting; its start button asks again.
			if (!ok) return;
			AccountInfo.uid = Str(d, "uid");
			AccountInfo.channelId = Str(d, "channelId");
			if (type == NativeMsgType.EMA_TRY_LOGIN)
			{
				AccountInfo.emaLoginInfo = new EmaLoginInfo { islogin = true, uid = AccountInfo.uid, session = Str(d, "session"), sign = Str(d, "sign"),
					account = Str(d, "account"), name = Str(d, "name"), avatar = Str(d, "avatar") };
			}
			else
			{
				AccountInfo.tmpKakaoNickname = Str(d, "nickname");
				AccountInfo.tmpKakaoThumbnailImage = Str(d, "thumbnailImage");
				AccountInfo.tmpKakaoServiceUserId = Str(d, "serviceUserId");
				AccountInfo.tmpKakaoMsgBlocked = Flag(d, "msgBlocked");
			}
			SceneIntro intro = TMnSingleton<SceneManager>.Instance.GetScene<SceneIntro>();
			if (intro != null) intro.readyAccount = true;
			break;

		case NativeMsgType.KAKAO_LOGOUT:
		case NativeMsgType.KAKAO_UNLINK:
			// The account was already cleared; the intro signs in again.
			if (ok) TMnSingleton<SceneManager>.Instance.GoToFirstScene();
			break;

		case NativeMsgType.KAKAO_BLOCK_DIALOG:
			if (ok) AccountInfo.tmpKakaoMsgBlocked = Flag(d, "msgBlocked");
			break;

		case NativeMsgType.KAKAO_INVITABLE_FRIENDS:
			AccountInfo.invitableFriends_Reading = false;
			if (!ok) return;
			foreach (object item in (List<object>)d["friends"])
			{
				Dictionary<string, object> f = (Dictionary<string, object>)item;
				AccountInfo.invitableFriends.Add(new FriendInfo { uuid = Str(f, "uuid"), nickname = Str(f, "nickname"),
					thumbnailImage = Str(f, "thumbnailImage"), talkOs = Str(f, "talkOs"), isAllowedMsg = Flag(f, "isAllowedMsg") });
				AccountInfo.invitableFriends_LastIndex++;
				AccountInfo.invitableFriends_TotalCount++;
			}
			AccountInfo.isDoneInvitableFriendsGetting = Flag(d, "done");
			UIFriendInvite uiFriendInvite = TSingleton<UIManager>.Instance.friendInvite.GetComponent<UIFriendInvite>();
			if (uiFriendInvite != null) uiFriendInvite.RefreshUI();
			break;

		case NativeMsgType.KAKAO_INVITE:
			// The server grants the invite reward.
			if (ok) TMnSingleton<NetworkManager>.Instance.Send_KakaoFriendInvite(Str(d, "uuid"), DateTime.Now);
			break;

		case NativeMsgType.GAME_EXIT:
			TMnSingleton<MainFrame>.Instance.OnExit();
			break;
		}
	}
}
