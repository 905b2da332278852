/*
 * Singleton that owns the active SceneBase component. SetNextScene only records a request in
 * makeSceneInfo. On the next Update, ProcessChangeScene resets the managers, creates the new scene
 * on this GameObject, destroys the old one and clears the request. The getters return 0,
 * MapType.None or null when no scene exists.
 */
using UnityEngine;

public class SceneManager : TMnSingleton<SceneManager> 
{
	protected MakeSceneInfo makeSceneInfo = new MakeSceneInfo();

	public	SceneBase					current						{ get; protected set; }

	public virtual void Initialize(System.Type t, string levelName)
	{
		SetNextScene(t, levelName);
	}

	protected virtual void Update()
	{
		ProcessChangeScene();
	}
	
	public void SetNextScene(System.Type t, string levelName)
	{
		makeSceneInfo.Set(t, levelName);
	}

	public void SetNextScene(System.Type t, int mapIndex)
	{
		makeSceneInfo.Set(t, mapIndex);
	}

	protected void ProcessChangeScene()
	{
		if (!makeSceneInfo.active) return;

		// Managers are reset before creation. If Create returns null, the request stays active and
		// the whole step repeats on the next frame.
		ResetManagers();

		SceneBase newScene = SceneBase.Create(gameObject, makeSceneInfo);
		if (newScene == null) return;

		if (current != null)
		{
			// The old scene is disabled first because Destroy only takes effect at the end of the
			// frame.
			current.enabled = false;
			Destroy(current);
		}
		current = newScene;

		makeSceneInfo.Reset();
	}

	private void ResetManagers()
	{
		Storage.Reset();

		TMnSingleton<SpawnManager>.Instance.Reset();
		TSingleton<PawnManager>.Instance.Reset();
		TMnSingleton<BattleManager>.Instance.Reset();

		UIManager.HideAllUI();
	}
	
	/// <summary>
	/// Returns null both when no scene exists and when the current scene is not a T.
	/// </summary>
	public T GetScene<T>() where T : SceneBase
	{
		if (current == null) return null;
		else return current as T;
	}

	public float GetMapSize()
	{
		if (current == null) return 0f;
		return current.GetMapSize();
	}

	public float GetMapSizeSqr()
	{
		if (current == null) return 0f;
		return current.GetMapSizeSqr();
	}

	public int GetMapIndex()
	{
		if (current == null) return 0;
		return current.mapIndex;
	}

	public MapType GetMapType()
	{
		if (current == null) return MapType.None;
		return current.GetMapType();
	}

	/// <summary>
	/// Resets account, platform, table and UI state, marks the game connection for disconnect, and
	/// requests the intro scene, which is switched in on the next Update.
	/// </summary>
	public void GoToFirstScene()
	{
		// 게임 처음으로 돌아가기.
		TSingleton<UIManager>.Instance.gameMain.Hide();

		AccountInfo.InitInstanceData();							// 재접속 리소스를 초기화 한다.
		TMnSingleton<MnPlatformManager>.Instance.Reset();		// 플랫폼 리소스를 초기화 한다.
		TSingleton<TableManager>.Instance.Reset();				// 테이블 로딩 관련 리소스를 초기화 한다.
		TSingleton<UIManager>.Instance.Reset();					// UI 관련 리소스를 초기화 한다.
		TMnSingleton<NetworkManager>.Instance.disconnectReservedGame = true;
		TMnSingleton<SceneManager>.Instance.SetNextScene(typeof(SceneIntro), "intro");
	}
}
