// Stand-in for NGUI's EventDelegate and NGUITools: the members the game calls.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();
	Callback callback;

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate del in list)
			if (del.callback == callback)
				return del;
		EventDelegate ed = new EventDelegate();
		ed.callback = callback;
		list.Add(ed);
		return ed;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
			del.callback();
	}
}

public static class NGUITools
{
	static AudioSource soundSource;

	public static void DestroyChildren(Transform t)
	{
		while (t.childCount != 0)
		{
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Sound plays from an object of this stub's own, where NGUI plays it on the scene's
	/// AudioListener object.
	/// </summary>
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		if (clip == null || volume <= 0.01f)
			return null;
		if (soundSource == null)
		{
			GameObject go = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(go);
			soundSource = go.AddComponent<AudioSource>();
		}
		soundSource.volume = volume;
		soundSource.PlayOneShot(clip);
		return soundSource;
	}

	// A touch reaches an object unless its collider is switched off (no collider: reached).
	internal static bool Touchable(Component c)
	{
		Collider col = c.GetComponent<Collider>();
		return col == null || col.enabled;
	}
}
