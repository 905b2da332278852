/*
 * Runs the game scene by assigning currentState to Scene_Load, then Resources_Load, then Play;
 * each state's Enter coroutine or Update method does one step and sets the next state. Scene_Load
 * loads the Unity scene, and Resources_Load creates the player and waits for Storage. Play tells
 * the server the join is complete and starts the battle. Once the player is ready, it fades the
 * screen, then sets up the camera and initializes the spawn and battle managers.
 */
using UnityEngine;
using System.Collections;

public class SceneGame : SceneBase
{
	private void Awake()
	{
	}
	// Use this for initialization
	private void Start ()
	{
		StartCoroutine(ResetMemory());
		
		currentState = SceneGameState.Scene_Load;

		// Spawning is unpaused here, but Resources_Load_Update later sets the final pause state
		// from the battle type.
		TMnSingleton<SpawnManager>.Instance.pause = false;
		AccountInfo.pauseAutoMove = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}	

	// ----------------------------------------------------------------------

	// Scene_Load
	private IEnumerator Scene_Load_Enter()
	{
		// A mapIndex of 0 or less loads by levelName with no BGM. Otherwise the map table row
		// supplies both the scene resource and the BGM.
		if (mapIndex <= 0) operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName);
		else
		{
			tblMap = TableManager.GetTableMap(mapIndex);
			operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(tblMap.Resource);
			SoundManager.PlayBGM(tblMap.BGM);
		}

		// Yielding the AsyncOperation resumes this coroutine only after the scene has finished
		// loading.
		yield return operation;
		currentState = SceneGameState.Resources_Load;
	}

	// Resources_Load
	private IEnumerator Resources_Load_Enter()
	{
		// Clears the layerMonopoly bit so the main camera stops rendering that layer.
		Camera.main.cullingMask &= ~(1 << Defines.layerMonopoly);
		EffectManager.LoadEffects();

		// The player is created with no completion callback; Play_Enter instead polls
		// player.ready.
		TSingleton<PawnManager>.Instance.CreatePlayer(AccountInfo.serverID, AccountInfo.nickname, AccountInfo.initialPos, AccountInfo.initialRot, AccountInfo.pawnInfo, null);

		yield break;
	}

	private void Resources_Load_Update()
	{
		// Polled every frame until Storage reports that all queued loads are done.
		if (!Storage.isDone) return;

		EffectManager.PrepareEffect();

		AccountInfo.mapEntered = true;
		// Only Peace starts spawning right away; other battle types keep the spawner paused.
		if (AccountInfo.battleType == BattleType.Peace) TMnSingleton<SpawnManager>.Instance.pause = false;
		else TMnSingleton<SpawnManager>.Instance.pause = true;

		UIManager.BlockScreen(false);
		TSingleton<UIManager>.Instance.gameMain.Show();

		currentState = SceneGameState.Play;
	}

	// Play
	private IEnumerator Play_Enter()
	{
		while (TSingleton<UIManager>.Instance.gameMain.isLoading) yield return null;

		TSingleton<PawnManager>.Instance.ClearRemovedPawn();

		// The gotoStation flag decides which single message announces the entry to the server.
		if (AccountInfo.gotoStation) TMnSingleton<NetworkManager>.Instance.Send_GotoStation();
		else TMnSingleton<NetworkManager>.Instance.Send_CompletedJoinRoom();

		TMnSingleton<NetworkManager>.Instance.BeginBattle(AccountInfo.battleEndTime);

// 리그업 튜토리얼 적용.
		if (TableManager.CanUseTutorial(TutKind.LeagueUp))
		{
            AccountInfo.hasLeagueUp = false;
		}

		while (!TSingleton<PawnManager>.Instance.player.ready) yield return null;

		// Runs only after the player pawn reports ready, so player.fsm and parameterBox are
		// usable.
		OnCompletedPlayer(TSingleton<PawnManager>.Instance.player);
	}
	
    private void OnCompletedPlayer(Pawn pawn)
    {
        // If the fade screen is already showing, setup continues at once. Otherwise it starts a 1
        // s fade-out and continues from the callback.
        if (TSingleton<UIManager>.Instance.screenFade.IsVisible()) OnCompletedPlayerAfterFadeOut();
        else UIManager.Fade(FadeType.Out, 1f, OnCompletedPlayerAfterFadeOut);
    }

    private void OnCompletedPlayerAfterFadeOut()
    {
		Pawn player = TSingleton<PawnManager>.Instance.player;
		player.fsm.PlayCreateMine();

		// Util.AddComponent may return null, so the camera target is only set when a component
		// came back.
		TraceCamera2D tc = Util.AddComponent<TraceCamera2D>(Camera.main.gameObject);
		if (tc != null) tc.target = player.transform;

		Camera.main.orthographicSize = player.parameterBox.tblGrowth.Camera;
		TMnSingleton<SceneManager>.Instance.current.BeginOverlayCamera(player.transform);

		// The spawn and battle managers are initialized last, after the player and camera exist.
		TMnSingleton<SpawnManager>.Instance.Initialize();
		TMnSingleton<BattleManager>.Instance.Initialize();
    }

	private IEnumerator ShowReviewProc()
	{
		// The review window appears one second after this coroutine starts.
		yield return new WaitForSeconds(1f);

		// 게임을 1판 플레이하고나서 출력되는 리뷰 창.
		TSingleton<UIManager>.Instance.review.Show();
	}

	// ----------------------------------------------------------------------

	// 자동으로 친구 리스트에 아이디 추가 처리.
	private void AddFriend(string uuid, string nickname, string thumbnailImage, string talkOs, bool isAllowedMsg)
	{
		// Builds one invitable friend entry and appends it. LastIndex and TotalCount are both
		// incremented so they move with the list.
		FriendInfo friendInfo = new FriendInfo();
		friendInfo.uuid = uuid;
		friendInfo.nickname = nickname;
		friendInfo.thumbnailImage = thumbnailImage;
		friendInfo.talkOs = talkOs;
		friendInfo.isAllowedMsg = isAllowedMsg;

		AccountInfo.invitableFriends.Add(friendInfo);
		AccountInfo.invitableFriends_LastIndex++;
		AccountInfo.invitableFriends_TotalCount++;
	}

    // Play
    private void Play_Update()
    {
        // Each Play frame handles debug input first, then player input.
        ProcessDebugInput();

		if (!ProcessPlayerInput()) return;  
	}

	// Play_Exit
	private IEnumerator Play_Exit()
	{
		yield break;
	}
}
