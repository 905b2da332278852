/*
 * Shows a captured screenshot in one of two modes chosen by UIScreenShotInfo.isScreenshotUI. One
 * is a plain viewer with a title and a close button; the other is a death screen with level and
 * stat text and a new-game button. In death mode, confirming resets battle, spawn, pawn and
 * resource state, hides all UI and shows the station, and hiding also shows the station. Saving
 * goes through ScreenshotManager, whose saved event shows a notice for three seconds.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using MnLib;

public class UIScreenShot : MonoBehaviour
{
	private UILabel lblTitle = null;
	private GameObject goDie = null;
	private UILabel lblDieDesc1 = null;
	private UILabel lblDieDesc2 = null;
	private UILabel lblOk = null;

	private UITexture texScreenShot = null;
	private UILabel lblSavedShot = null;
	private string filename = null;
	/// <summary>
	/// Set in OnShow and read by OnHide, Update and OnOk to pick the mode.
	/// </summary>
	private bool isScreenshotUI = false;
	private GameObject goOk = null;

	private Texture2D texScreenshot = null;
	Coroutine coroutine =null;

	private void Awake()
	{
		lblTitle = Util.GetComponent< UILabel>( gameObject, "lbl_title");
		goDie = Util.FindGameObject( gameObject, "die");
		lblDieDesc1 = Util.GetComponent< UILabel>( goDie, "lbl_die_desc1");
		lblDieDesc2 = Util.GetComponent< UILabel>( goDie, "lbl_die_desc2");
		lblOk = Util.GetComponent< UILabel>( gameObject, "btn_ok/Label");

		texScreenShot = Util.GetComponent< UITexture>( gameObject, "screenshot/tex_screenshot");
		lblSavedShot = Util.GetComponent< UILabel>( gameObject, "screenshot/lbl_saved_shot");
		GameObject go = null;
		go = Util.FindGameObject( gameObject, "background_close");
		UIEventListener.Get( go).onClick = OnOk;

		goOk = Util.FindGameObject( gameObject, "btn_ok");
		UIEventListener.Get( goOk).onClick = OnOk;

		go = Util.FindGameObject( gameObject, "btn_share");
		UIEventListener.Get( go).onClick = OnShare;

		go = Util.FindGameObject( gameObject, "btn_save_screenshot");
		UIEventListener.Get( go).onClick = OnSaveScreenshot;
	}

	void OnEnable()
	{
        ScreenshotManager.OnImageSaved += ScreenshotSaved;
	}

	void OnDisable()
	{
        ScreenshotManager.OnImageSaved -= ScreenshotSaved;
	}

	private void OnShow( object customData)
	{
		if ( customData == null)
			return;
		
        UIScreenShotInfo info = customData as UIScreenShotInfo;

		texScreenshot = info.texture;
		filename = info.filename;
		isScreenshotUI = info.isScreenshotUI;

		texScreenShot.mainTexture = Util.MakeTexture2D(texScreenshot, 0.5f);
		lblSavedShot.gameObject.SetActive( false);

		// The death group and the title are never shown together.
		goDie.SetActive(!isScreenshotUI);
		lblTitle.gameObject.SetActive(isScreenshotUI);
		if ( isScreenshotUI)
			lblOk.text = Tm.Text( "T_UI_SCREENSHOT_CLOSE");
		else
		{
			lblOk.text = Tm.Text( "T_UI_SCREENSHOT_NEW_GAME");
			// Shows rewardLevel minus one, e.g. 8 is printed as 7.
			lblDieDesc1.text = string.Format( Tm.Text( "T_UI_SCREENSHOT_DIE_DESC1"), AccountInfo.rewardLevel-1);
			lblDieDesc2.text = string.Format( Tm.Text( "T_UI_SCREENSHOT_DIE_DESC2"), AccountInfo.rewardStat);
		}
	}

	private void OnHide()
	{
		if ( coroutine != null)
			StopCoroutine( coroutine);
        
        // The plain viewer just closes, while the death screen continues to the station.
        if ( isScreenshotUI)
            return;

		TSingleton< UIManager>.Instance.station.Show( null);
	}

	private void Update()
	{
		if ( !isScreenshotUI)
		{
			// In death mode an inactive OK button is reactivated once AccountInfo.hasReward
			// becomes true.
			if ( goOk.activeSelf == false && AccountInfo.hasReward == true)
				goOk.SetActive( true);
		}
	}
	
	private void OnOk( GameObject go)
	{
		if ( !isScreenshotUI)
		{
			// The reset runs before the station is shown, so the station starts from cleared
			// managers.
			Storage.Reset();
			TMnSingleton< SpawnManager>.Instance.Reset();
			TSingleton< PawnManager>.Instance.Reset();
			TMnSingleton< BattleManager>.Instance.Reset();
			
			UIManager.HideAllUI();
			
			
			TSingleton< UIManager>.Instance.station.Show( null);
		}
		TSingleton< UIManager>.Instance.screenshot.BeginHidingDirection();
	}

	private void OnShare( GameObject go)
	{
	}

	private void OnSaveScreenshot( GameObject go)
	{
		// Saves the preview texture built by MakeTexture2D in OnShow, not the texture that was
		// passed in.
		Texture2D srcTexture = texScreenShot.mainTexture as Texture2D;
        ScreenshotManager.SaveImage( srcTexture, filename, "png");
	}

	private void ScreenshotSaved( string path)
	{
		lblSavedShot.gameObject.SetActive( true);
		lblSavedShot.text = Tm.Text( "T_UI_REWARD_DEAD_SAVED_SHOT");
		// The coroutine is kept so OnHide can stop it before it hides the notice.
		coroutine = StartCoroutine( WaitSeconds());
	}

	private IEnumerator WaitSeconds()
	{
		yield return new WaitForSeconds( 3f);
		
		lblSavedShot.gameObject.SetActive( false);
	}
}
