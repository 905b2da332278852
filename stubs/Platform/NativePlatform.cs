// Stands in for the native side of the Ema and Kakao SDKs: answers MnPlatformManager's requests, signing in a user for this device.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativePlatform : IPlatform
{
	// The messenger's message-block setting, flipped by its dialog.
	bool msgBlocked;

	public void SendToNative(string msg)
	{
		Dictionary<string, object> req = (Dictionary<string, object>)MiniJSON.Json.Deserialize(msg);
		NativeMsgType type = (NativeMsgType)Convert.ToInt32(req["type"]);
		string id = SystemInfo.deviceUniqueIdentifier;
		switch (type)
		{
		case NativeMsgType.EMA_TRY_LOGIN:
			Answer(type, true, "uid", id, "account", id, "channelId", "0", "session", Guid.NewGuid().ToString("N"));
			break;
		case NativeMsgType.KAKAO_LOGIN:
			Answer(type, true, "uid", id, "serviceUserId", id, "msgBlocked", msgBlocked);
			break;
		case NativeMsgType.KAKAO_LOGOUT:
		case NativeMsgType.KAKAO_UNLINK:
			Answer(type, true);
			break;
		case NativeMsgType.KAKAO_BLOCK_DIALOG:
			msgBlocked = !msgBlocked;
			Answer(type, true, "msgBlocked", msgBlocked);
			break;
		case NativeMsgType.KAKAO_INVITABLE_FRIENDS:
			Answer(type, true, "friends", new List<object>(), "done", true);
			break;
		case NativeMsgType.KAKAO_INVITE:
			// No friends here, so no uuid can be invited.
			Answer(type, false, "uuid", req["uuid"]);
			break;
		case NativeMsgType.HAS_EMA_GAME_EXIT:
			// The SDK's exit dialog, confirmed.
			Answer(NativeMsgType.GAME_EXIT, true);
			break;
		}
	}

	// As UnitySendMessage does: delivered to the named object on the next frame.
	static void Answer(NativeMsgType type, bool ok, params object[] args)
	{
		Dictionary<string, object> msg = new Dictionary<string, object> { { "type", (int)type }, { "result", ok ? 1 : 0 } };
		for (int i = 0; i + 1 < args.Length; i += 2)
			msg[(string)args[i]] = args[i + 1];
		string json = MiniJSON.Json.Serialize(msg);
		EngineHost.Post(() =>
		{
			GameObject go = GameObject.Find("MnPlatformManager");
			if (go != null) go.SendMessage("OnNativeMessage", json);
		});
	}
}
