/*
 * Fetches Unity's current Android activity when constructed and passes each message string to that
 * activity's Java CallByUnity method.
 */
using UnityEngine;

public class AndroidPlugin : IPlatform
{
	private AndroidJavaObject currentActivity;

	public AndroidPlugin()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		if (unityPlayer == null)
			return;
		
		this.currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public void SendToNative(string msg)
	{
		this.currentActivity.Call("CallByUnity", msg);
	}
}
