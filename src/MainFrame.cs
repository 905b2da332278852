/*
 * Runs as the singleton root object that boots, drives and tears down the client. Awake keeps the
 * screen awake and settles the stored language. Start creates the manager singletons in dependency
 * order and opens the first scene. Update forwards each frame to UIManager and PawnManager, and
 * OnApplicationQuit logs out and destroys the managers in reverse creation order. A coroutine
 * started in Start watches a speed-hack flag; once the flag is set while connected, with tables
 * loaded and a server ID present, it pings, shows a notice and quits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainFrame : TMnSingleton<MainFrame>
{
    public bool stopPatrol = false;

	public int spawnNpcID = 21020;
	
	protected override void Awake()
	{
		base.Awake();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		if( !LocalInfo.didSaveLanguage )
		{
			// Switching gameMode, which MakeKey reads, makes SetLanguage write under each mode's
			// key prefix. The stored mode is then restored, and the flag stops this from repeating
			// on later launches.
			GameMode storedGameMode = LocalInfo.gameMode;
            
			LocalInfo.gameMode = GameMode.Release;
			SetLanguage( Application.systemLanguage );
			
			LocalInfo.gameMode = GameMode.Local;
			SetLanguage( Application.systemLanguage );
			
			LocalInfo.gameMode = GameMode.TestServer;
			SetLanguage( Application.systemLanguage );
			
			LocalInfo.gameMode = storedGameMode;
			LocalInfo.didSaveLanguage = true;
		}
		
		if(Defines.loginType == LoginType.Kakao)
		{
			LocalInfo.language = SystemLanguage.Korean;
			MnPlatformManager.Instance.RequestInitKakao();
		}
		else if(Defines.loginType == LoginType.Ema)
		{
			LocalInfo.language = SystemLanguage.Chinese;
			MnPlatformManager.Instance.RequestInitEma();
		}
		
		// This assignment runs after both login branches, so the stored language ends as Chinese.
		LocalInfo.language = SystemLanguage.Chinese;	//중국어 고정.
	}
	
	// 프레임 단위 초기화	
	void Start()
	{
		// 프레임 구성품 시작
		Storage.CreateInstance();
		SoundManager.CreateInstance();
		
		UIManager.CreateInstance();
		
		// SceneManager has UIManager in it. So, this must be below that
		SceneManager.CreateInstance();
		
		// PawnManager is dependent on the correct data loading of SceneManager
		PawnManager.CreateInstance();
		SpawnManager.CreateInstance();
		
		BattleManager.CreateInstance();
		NetworkManager.CreateInstance();
		
		SceneManager.Instance.GoToFirstScene();
		
		StartCoroutine(MonitorHack());
	}
	
	void Update()
	{
		UIManager.Instance.Update();
		PawnManager.Instance.Update();
	}
	
	void OnApplicationQuit()
	{
		DCAccount.logout();
		
		NetworkManager.Instance.Destory();	
		BattleManager.Instance.Destory();
		SpawnManager.Instance.Destory();
		PawnManager.Instance.Destory();
		SceneManager.Instance.Destory();
		UIManager.Instance.Destory();
		SoundManager.Instance.Destory();
		Storage.Instance.Destory();
		
		System.GC.Collect();
	}	
	
	public void OnExit()
	{
		Application.Quit();
    }
	
	public void OnApplicationFocus (bool focusStatus) {
	}
	
	public void SetLanguage(SystemLanguage language)
	{
		// Set Language
		if( Defines.languageList.Contains(language) )
		{
			LocalInfo.language = language;
        }
		else
		{
			LocalInfo.language = SystemLanguage.English;
		}
		
		if(Defines.loginType == LoginType.Kakao)
		{
			LocalInfo.language = SystemLanguage.Korean;
        }
		else if(Defines.loginType == LoginType.Ema)
		{
			LocalInfo.language = SystemLanguage.Chinese;
		}
		
		LocalInfo.language = SystemLanguage.Chinese;
		LocalInfo.didSaveLanguage = true;
	}
	
	private IEnumerator MonitorHack()
	{
		CodeStage.AntiCheat.Detectors.SpeedHackDetector.StartDetection(OnSpeedHackDetected, 1f, 3, 5);
		
		while (true)
		{
			// All four conditions must hold together; while any of them is false the loop waits a
			// second and checks again.
			if (cheater && NetworkManager.Instance.IsConnected(ServerType.Game) && TableManager.completedLoadText 
				&& !string.IsNullOrEmpty(AccountInfo.serverID))
			{
				NetworkManager.Instance.Send_Ping3();
				
				yield return new WaitForSeconds(3);
				UIManager.Verify(Tm.Text("FIND_HACK"), 
					() => { MainFrame.Instance.OnExit(); }, false);
				yield return new WaitForSeconds(10);
				// Quits after 10 seconds even if the player never answers the dialog.
				MainFrame.Instance.OnExit();
				
				cheater = false;
			}
			
			yield return new WaitForSeconds(1);
		}
	}
	
    public bool cheater
    {
        get;
        private set;
    }
	
	private void OnSpeedHackDetected()
	{
		cheater = true;
	}
}
