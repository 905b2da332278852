/*
 * Tutorial version of the game scene. It turns tutorial mode on and keeps spawning and auto-move
 * paused, then loads the scene and resources. It creates the player with a callback that hooks the
 * spawn handler and fades the screen before setting up the camera and managers. After Storage
 * finishes, it branches to Play_Alone or Play_Pvp by tutorialType. Play_Alone passes input through
 * only once the tutorial focus and message UIs are visible and finished loading.
 */
using UnityEngine;
using System.Collections;

public class SceneTutorial : SceneBase
{
	private void Awake()
	{
	}
	
	// Use this for initialization
	private void Start ()
	{
		StartCoroutine(ResetMemory());

		TMnSingleton<TutorialManager>.Instance.isTutorialMode = true;

		// Unlike SceneGame, spawning and auto-move stay paused here.
		TMnSingleton<SpawnManager>.Instance.pause = true;
		AccountInfo.pauseAutoMove = true;

		currentState = SceneTutorialState.Scene_Load;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}	

	// ----------------------------------------------------------------------

	// Scene_Load
	private IEnumerator Scene_Load_Enter()
	{
		// Tutorial UIs left from an earlier step are hidden before the map loads.
		TSingleton<UIManager>.Instance.tutorialMsg.Hide();
		TSingleton<UIManager>.Instance.tutorialFocus.Hide();
		// Uses the same rule as SceneGame: a mapIndex of 0 or less loads by levelName, otherwise
		// the map table row supplies the scene and BGM.
		if (mapIndex <= 0) operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName);
		else
		{
			tblMap = TableManager.GetTableMap(mapIndex);
			operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(tblMap.Resource);
			SoundManager.PlayBGM(tblMap.BGM);
		}

		yield return operation;
		currentState = SceneTutorialState.Resources_Load;
	}

	// Resources_Load
	private IEnumerator Resources_Load_Enter()
	{
		Camera.main.cullingMask &= ~(1 << Defines.layerMonopoly);
		Camera.main.cullingMask &= ~(1 << Defines.layerMonopoly);
		EffectManager.LoadEffects();

		// 스폰 포인트로 시작 하는 경우 위치값을 직접입력해준다.
		if (TMnSingleton<TutorialManager>.Instance.tutorialType == TutorialType.Alone)
			AccountInfo.initialPos = new Vector3(tblMap.HoleX, tblMap.HoleY, 0f);

		// mapEntered is set here, before the player exists and before Storage has finished.
		AccountInfo.mapEntered = true;
		TSingleton<PawnManager>.Instance.CreatePlayer(AccountInfo.serverID, AccountInfo.nickname, AccountInfo.initialPos, AccountInfo.initialRot, AccountInfo.pawnInfo, OnCompletedPlayer);
		yield break;
	}

	private void OnCompletedPlayer(Pawn pawn)
	{
		// The spawn handler is registered before PlayCreateMine runs, so it is already set when
		// the spawn completes.
		pawn.fsm.fnCompletedSpawn = CompletedSpawnPlayer;

		if (TSingleton<UIManager>.Instance.screenFade.IsVisible()) OnCompletedPlayerAfterFadeOut();
		else UIManager.Fade(FadeType.Out, 1f, OnCompletedPlayerAfterFadeOut);
	}

	private void OnCompletedPlayerAfterFadeOut()
	{
		// gameMain is shown only after the fade, and Play_Alone_Enter waits for it to finish
		// loading.
		TSingleton<UIManager>.Instance.gameMain.Show();

		Pawn player = TSingleton<PawnManager>.Instance.player;
		player.fsm.PlayCreateMine();

		TraceCamera2D tc = Util.AddComponent<TraceCamera2D>(Camera.main.gameObject);
		if (tc != null) tc.target = player.transform;

		Camera.main.orthographicSize = player.parameterBox.tblGrowth.Camera;
		TMnSingleton<SceneManager>.Instance.current.BeginOverlayCamera(player.transform);

		TMnSingleton<SpawnManager>.Instance.Initialize();
		TMnSingleton<BattleManager>.Instance.Initialize();
	}

	private void Resources_Load_Update()
	{
		if (!Storage.isDone) return;

		EffectManager.PrepareEffect();

		// Any tutorialType other than Alone goes to Play_Pvp.
		if (TMnSingleton<TutorialManager>.Instance.tutorialType == TutorialType.Alone)
			currentState = SceneTutorialState.Play_Alone;
		else
			currentState = SceneTutorialState.Play_Pvp;
	}

	// Play_Alone
	private IEnumerator Play_Alone_Enter()
	{
		while (TSingleton<UIManager>.Instance.gameMain.isLoading) yield return null;

		// The screen is unblocked only after gameMain finishes loading.
		UIManager.BlockScreen(false);
	}

	private void Play_Alone_Update()
	{
		// 포커스 애니메이션이 다 끝나지 않았으면 더이상 진행 불가.
		if (TSingleton<UIManager>.Instance.tutorialFocus.isLoading)
			return;

		// 포그 스크린을 채우는 중에는 진행시키지 않는다.
        if (TSingleton<UIManager>.Instance.tutorialMsg.isLoading)
			return;

		// 튜토리얼 포커스 UI가 보이기 전까지 대기.
        if (!TSingleton<UIManager>.Instance.tutorialFocus.IsVisible())
			return;

		// 말풍선이 보이기 전까지 대기.
        if (!TSingleton<UIManager>.Instance.tutorialMsg.IsVisible())
			return;

		// Input is processed only on frames where all four UI checks above pass.
		ProcessDebugInput();

        if (!ProcessPlayerInput()) return;  
	}

	// 플레이어가 스폰되면 
	private void CompletedSpawnPlayer(Pawn pawn)
	{
		// Advances to step 2 only for the Alone tutorial and only when TutorialManager allows
		// entering it.
		if (TutorialManager.CanEnterTutorial() && TMnSingleton<TutorialManager>.Instance.tutorialType == TutorialType.Alone)
			TMnSingleton<TutorialManager>.Instance.SetStep(2);
	}

}
