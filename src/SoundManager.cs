/*
 * SoundComponent moves its object to its target's position every frame. SoundManager keeps one
 * looping BGM AudioSource on itself and creates a temporary GameObject for each effect sound.
 * Clips are loaded through Storage.Load and played in callbacks, and the on/off toggles are
 * mirrored to LocalInfo.
 */
using UnityEngine;

public class SoundComponent : MonoBehaviour
{
	public GameObject target;

	private void Update()
	{
		if (target != null) transform.position = target.transform.position;
	}
}

public class SoundManager : TMnSingleton<SoundManager> 
{
	/// <summary>
	/// Created in Start and null before then, which is why MusicOn, OnPlayBGM's callers and StopBGM
	/// depend on it existing.
	/// </summary>
	private static AudioSource bgm;

	public static float bgmVolume = 1f;
    public static float fxVolume = 1f;
	public static bool soundOn;
	public static bool musicOn;

	private void Start()
	{
		bgm = gameObject.AddComponent<AudioSource>();
        bgm.volume = bgmVolume;
		bgm.loop = true;

		soundOn = LocalInfo.soundOn;
		musicOn = LocalInfo.musicOn;
	}

	public static void MusicOn(bool on)
	{
		// Returning on an unchanged value means LocalInfo is only written on a real change.
		if (musicOn == on) return;

		if (bgm != null)
		{
			if (on) bgm.Play();
			else bgm.Stop();
		}

		LocalInfo.musicOn = on;
		musicOn = on;
	}

	public static void SoundOn(bool on)
	{
		if (soundOn == on) return;

		LocalInfo.soundOn = on;
		soundOn = on;

		if (!on)
		{
			// Turning sound off destroys every sound object under the root. The bgm source is
			// skipped so the manager's own object survives.
			AudioSource[] sources = TMnSingleton<SoundManager>.root.GetComponentsInChildren<AudioSource>();
			for (int i = sources.Length-1; i >= 0; i--)
			{
				if (sources[i] == bgm) continue;
				GameObject.Destroy(sources[i].gameObject);
			}
		}

		// Environmental sounds on map triggers follow the same toggle.
		MapTrigger[] triggers = GameObject.FindObjectsOfType<MapTrigger>();
		for (int i = 0; i < triggers.Length; i++)
		{
			if (on) triggers[i].PlayEnvironmentalSound();
			else triggers[i].StopEnvironmentalSound();
		}
	}

	/// <summary>
	/// The eat sound cycles through indexes 1 to maxEatCount.
	/// </summary>
	static int eatIndex = 1;
	static int maxEatCount = 6;

	static int growthIndex = 1;
	static int maxGrowthCount = 1;
		
	public static void PlayBGM(string filename)
	{
        if (string.IsNullOrEmpty(filename)) return;
        // The current track is stopped before the asynchronous load; OnPlayBGM then swaps the clip
        // and plays it only if musicOn is true.
        StopBGM();
		Storage.Load(RscType.Sound, RscPathType.Resources, filename, OnPlayBGM);
    }

	private static void OnPlayBGM(Storage.Result result)
    {
		AudioClip ac = Storage.Find(RscType.Sound, result.data.rscName) as AudioClip;
		if (ac == null) return;

		if (bgm.isPlaying) bgm.Stop();
		bgm.clip = ac;

		if (musicOn) bgm.Play();
		else bgm.Stop();
    }

	public static void StopBGM()
	{
		if (bgm == null) return;
		bgm.Stop();
	}

    public static void PlayUISound(AudioClip audioClip)
    {
        if (!soundOn) return;
        NGUITools.PlaySound(audioClip, fxVolume);
    }

	public static void PlaySound(string filename, GameObject target = null)
	{
		// soundOn is checked here and again in OnCompletedSound, because sound may be turned off
		// while the clip is loading.
		if (!soundOn) return;
		if (string.IsNullOrEmpty(filename)) return;

		Storage.Load(RscType.Sound, RscPathType.Resources, filename, OnCompletedSound, target);
	}

	private static void OnCompletedSound(Storage.Result result)
	{
		if (!soundOn) return;

		AudioClip ac = Storage.Find(RscType.Sound, result.data.rscName) as AudioClip;
		if (ac == null) return;

		GameObject go = new GameObject(ac.name);
		if (go == null) return;

		SoundComponent sc = go.AddComponent<SoundComponent>();
		if (sc == null) return;

		AudioSource aso = go.AddComponent<AudioSource>();
		if (aso == null) return;

		aso.volume = fxVolume;
		aso.PlayOneShot(ac);
		
		// The object is destroyed after the clip's length, once the one-shot has played.
		GameObject.Destroy(go, ac.length);

		// The follow target is the GameObject passed to Storage.Load as custom data, if one was
		// given.
		if (result.customData != null) sc.target = result.customData as GameObject;

		// Parenting the object under the root lets SoundOn(false) find and destroy it.
		Util.AttachTo(TMnSingleton<SoundManager>.root, go);
	}

	// 먹을 때
	public static void PlayEatSound()
	{
		string filename = string.Format("character_eat_{0}", eatIndex);
		SoundManager.PlaySound(filename);

		// Example: eatIndex 6 plays "character_eat_6", then becomes 7, which is above 6, so it
		// wraps back to 1.
		eatIndex++;
		if (eatIndex > maxEatCount) eatIndex = 1;
	}

	public static void PlayGrowthSound()
	{
		string filename = string.Format("character_growth_1", growthIndex);
		SoundManager.PlaySound(filename);

		growthIndex++;
		if (growthIndex > maxGrowthCount) growthIndex = 1;
	}
}
