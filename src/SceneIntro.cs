using UnityEngine;
using System.Collections;

/// <summary>
/// Intro scene: loads the text table, then waits for a platform login before moving to the lobby.
/// </summary>
public class SceneIntro : SceneBase
{
	public bool readyAccount;

	private void Awake()
	{
	}

	// Use this for initialization
	private void Start ()
	{
		StartCoroutine(ResetMemory());

		currentState = SceneIntroState.LoadTable;
		TSingleton<UIManager>.Instance.intro.Show();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private IEnumerator LoadTable_Enter()
	{
		while (TSingleton<UIManager>.Instance.intro.isLoading)
			yield return null;

		// The intro stays on screen for 1.5 s, then a 0.3 s fade-out fully covers the text
		// loading.
		yield return new WaitForSeconds(1.5f);
		UIManager.Fade(FadeType.Out, 0.3f);
		yield return new WaitForSeconds(0.3f);

		TableManager.LoadText();
		while (!TableManager.completedLoadText) yield return null;

		TSingleton<UIManager>.Instance.screenFade.Hide();


		// 카카오 로그인
		if (Defines.loginType == LoginType.Kakao)
		{
			// 약관에 이미 동의했으면 바로 로그인창으로. (중복 동의 방지)
			if (LocalInfo.agreement)
			{
				TMnSingleton<MnPlatformManager>.Instance.RequestKakaoLogin();
			}
			else
			{
				// 처음 실행이라면 약관 동의창으로. & 게임시작버튼 Active 시키기.
				UIIntro uiIntro = TSingleton<UIManager>.Instance.intro.GetComponent<UIIntro>();
				uiIntro.ShowGameStart();
				TSingleton<UIManager>.Instance.agree.Show();
			}
		}

		// Ema 로그인
		else if (Defines.loginType == LoginType.Ema)
		{
			// html 로그인 페이지로딩 될 수 있는 시간동안 게임시작버튼 Active 시키기.
			UIIntro uiIntro = TSingleton<UIManager>.Instance.intro.GetComponent<UIIntro>();
			uiIntro.ShowGameStart();

			// 이마 로그인 시도.
			TMnSingleton<MnPlatformManager>.Instance.Request_EmaTryLogin();
		}
		else
		{
			// Login types other than Kakao and Ema need no login; the account counts as ready at
			// once.
			readyAccount = true;
			TSingleton<UIManager>.Instance.intro.Hide();
		}
	}

	private void LoadTable_Update()
	{
		// Both the text table and the account must be ready; readyAccount is set here or from
		// outside this class.
		if (TableManager.completedLoadText && readyAccount)
		{
			currentState = SceneIntroState.Intro;
		}
	}

	// Intro
	private IEnumerator Intro_Enter()
	{
		TSingleton<UIManager>.Instance.screenFade.Hide();
		yield break;
	}

	private void Intro_Update()
	{		
		// Runs on the first Intro frame and requests the lobby scene, which the scene manager
		// applies on its next Update.
		TSingleton<UIManager>.Instance.agree.Hide();
		TMnSingleton<SceneManager>.Instance.SetNextScene(typeof(SceneLobby), "lobby");
	}
}
