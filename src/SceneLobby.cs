/*
 * Lobby scene that picks its starting state from AccountInfo, checking in this order: invade info
 * goes to Invade, gotoStation goes to GotoStation, anything else goes to LoadTable. LoadTable
 * loads every table, then moves to ConnectFront when login info exists. Otherwise it moves to
 * CreateAccount after at least one more second.
 */
using UnityEngine;
using System.Collections;

public class SceneLobby : SceneBase
{
	private void Awake()
	{
		TSingleton<UIManager>.Instance.intro.Hide();

		// Awake tests the flags in the same order as Start, so the lobby UI matches the chosen
		// state. Start clears gotoStation, and because Awake runs before Start, Awake still sees
		// the flag.
		if (AccountInfo.hasInvadeInfo) TSingleton<UIManager>.Instance.lobby.Show(SceneLobbyState.Invade);
		else if (AccountInfo.gotoStation)
			;	// 스테이션으로 이동일 때는 메시지 처리를 필요로 하지 않음.
		else TSingleton<UIManager>.Instance.lobby.Show(SceneLobbyState.LoadTable);
	}
	
	private void Start()
	{
		StartCoroutine(ResetMemory());
		TMnSingleton<TutorialManager>.Instance.isTutorialMode = false;	// 튜토리얼 상태에서 레이드 진입할 경우 있음.

		if (AccountInfo.hasInvadeInfo) currentState = SceneLobbyState.Invade;
		else if (AccountInfo.gotoStation)
		{
			// The flag is cleared so a later lobby entry does not jump to the station again, and
			// the spawn position is reset to the origin.
			AccountInfo.gotoStation = false;
			currentState = SceneLobbyState.GotoStation;
			AccountInfo.initialPos = Vector3.zero;
		}
		else currentState = SceneLobbyState.LoadTable;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private IEnumerator LoadTable_Enter()
	{
		TableManager.LoadAll();

		while (!TableManager.completed) yield return null;

		if (AccountInfo.HasLoginInfo()) currentState = SceneLobbyState.ConnectFront;
		else
		{
			// Waits one second measured with Time.time before showing account creation.
			float startTime = Time.time;
			while ((Time.time - startTime) < 1f) yield return null;

			currentState = SceneLobbyState.CreateAccount;
		}
	}

	private IEnumerator ConnectFront_Enter()
	{
		// Connects to the front server only if it is not already connected.
		if (!TMnSingleton<NetworkManager>.Instance.IsConnected(ServerType.Front)) TMnSingleton<NetworkManager>.Instance.ConnectFront();
		yield break;
	}

	private IEnumerator CreateAccount_Enter()
	{
		UILobby uiLobby = TSingleton<UIManager>.Instance.lobby.GetComponent<UILobby>();
		uiLobby.InitUIForCreateAccount();
		yield break;
	}

	private IEnumerator Login_Enter()
	{
		TSingleton<UIManager>.Instance.lobby.Show(SceneLobbyState.Login);
		yield break;
	}

	private IEnumerator Invade_Enter()
	{
		// The connect callback is assigned before ConnectGame so it is in place when the
		// connection completes.
		TMnSingleton<NetworkManager>.Instance.onGameConnected = TMnSingleton<NetworkManager>.Instance.OnGameConnected;
		TMnSingleton<NetworkManager>.Instance.ConnectGame();

		TSingleton<UIManager>.Instance.lobby.Show(SceneLobbyState.Login);
		yield break;
	}

	private IEnumerator GotoStation_Enter()
	{
		if (AccountInfo.rankWeekReset)
		{
			// The ranking reset notice is shown once, then the flag is cleared.
			UIManager.Verify(Tm.Text("T_UI_RANKING_RESET"));
			AccountInfo.rankWeekReset = false;
		}

		UIManager.BlockScreen(false);
		// gameMain is force-closed before Show. The station UI is refreshed if it is already
		// visible and shown otherwise.
		TSingleton<UIManager>.Instance.gameMain.ForceClose();
		TSingleton<UIManager>.Instance.gameMain.Show();
		if (TSingleton<UIManager>.Instance.station.IsVisible()) UIManager.RefreshStationUI();
		else TSingleton<UIManager>.Instance.station.Show();

		yield break;
	}
	private void GotoStation_Update()
	{
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
		}
	}
}
