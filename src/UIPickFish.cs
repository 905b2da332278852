/*
 * Runs the fish-purchase egg popup in two modes. In Ready mode the buy, book and close buttons
 * show and the egg idles. OnBuy checks gold, sends the buy request and starts the hatch
 * coroutines. The server answer arrives through OnResultBuy: success switches to Result mode and
 * loads the pawn model asynchronously, while failure stops the coroutines and returns to Ready.
 * ProcShowChar waits for both Result mode and the loaded pawn, grows the pawn in, and fills in the
 * name and grade plus either the stat reward or the description and skills. It then shows Ok or
 * hands off to the set-reward popup.
 */
using UnityEngine;
using System.Collections;

public class UIPickFish : MonoBehaviour 
{
	public enum UIMode 
	{
		Ready,
		Result,
	}

	UISprite sprEgg;

	UILabel lblFishName;
	UISprite sprStar;
	UILabel lblFishDesc;
	UISprite sprSkill1;
	UILabel lblSkillDesc1;
	UISprite sprSkill2;
	UILabel lblSkillDesc2;
	UIWidget widgetFish;
	UISprite sprStat;
	UILabel lblStat;

	GameObject goBtnClose;
	GameObject goBtnBook;
	GameObject goBtnBuy;
	GameObject goBtnOk;

	GameObject goEggEffect;	
	GameObject goSperms;

	Animation aniEgg;

	/// <summary>
	/// Timings in seconds, counted from OnBuy with the defaults: sperm hides at 2.5, the egg effect
	/// shows at 2.0 and hides at 4.5 (2.0 + 2.5), the fish reveal starts no earlier than 3.5, and
	/// the grow-in lasts 2.0.
	/// </summary>
	public float waitPeriodForHideSperm = 2.5f;
	public float waitPeriodForShowEggEffect = 2.0f;
	public float waitPeriodForHideEggEffect = 2.5f;
	public float waitPeriodForSpawnFish = 3.5f;
	public float periodForFish = 2.0f;

	/// <summary>
	/// The purchase result is stored by RefreshUI for ProcShowChar to read; pawnUI stays null until
	/// OnCompleted attaches the new model.
	/// </summary>
	bool addFish;
	TableChar tblChar;
	int addStat;
	int setFishIndex;
	PawnUI pawnUI;

	/// <summary>
	/// These handles are kept so that OnHide and the failure path can stop a hatch in progress.
	/// </summary>
	Coroutine coSperm;
	Coroutine coMoveSperm;
	Coroutine coShowChar;

	/// <summary>
	/// Read by OnClose and polled by ProcShowChar.
	/// </summary>
	UIMode uiMode;

	void Awake()
	{
		GameObject go = Util.FindGameObject(gameObject, "background_close");
		UIEventListener.Get(go).onClick = OnClose;

		goBtnClose = Util.FindGameObject(gameObject, "btn_close");
		UIEventListener.Get(goBtnClose).onClick = OnClose;

        goBtnBook = Util.FindGameObject(gameObject, "btn_book");
        UIEventListener.Get(goBtnBook).onClick = OnBook;

		goBtnBuy = Util.FindGameObject(gameObject, "btn_buy");
		UIEventListener.Get(goBtnBuy).onClick = OnBuy;

		goBtnOk = Util.FindGameObject(gameObject, "btn_ok");
		UIEventListener.Get(goBtnOk).onClick = OnOk;

		sprEgg = Util.GetComponent<UISprite>(gameObject, "spr_egg");

		lblFishName = Util.GetComponent<UILabel>(gameObject, "lbl_fish_name");
		sprStar = Util.GetComponent<UISprite>(gameObject, "lbl_fish_name/spr_star");
		lblFishDesc = Util.GetComponent<UILabel>(gameObject, "lbl_fish_desc");
		sprSkill1 = Util.GetComponent<UISprite>(gameObject, "spr_skill1");
		lblSkillDesc1= Util.GetComponent<UILabel>(gameObject, "spr_skill1/lbl_skill_desc");
		sprSkill2 = Util.GetComponent<UISprite>(gameObject, "spr_skill2");
		lblSkillDesc2= Util.GetComponent<UILabel>(gameObject, "spr_skill2/lbl_skill_desc");
		widgetFish = Util.GetComponent<UIWidget>(gameObject, "widget_fish");
		sprStat = Util.GetComponent<UISprite>(gameObject, "spr_stat");
		lblStat = Util.GetComponent<UILabel>(gameObject, "spr_stat/lbl_stat");

		goEggEffect = Util.FindGameObject(gameObject, "fx_egg");
		goSperms = Util.FindGameObject(gameObject, "sperms");
		aniEgg = sprEgg.GetComponent<Animation>();

		goEggEffect.SetActive(false);
		goSperms.SetActive(false);
	}

	void OnShow()
	{
		// Every show starts in Ready mode with all result values zeroed.
		RefreshUI(UIMode.Ready, false, 0, 0, 0);
	}

	void OnHide()
	{
		// Stops any hatch coroutines still running, then refreshes the station UI for its
		// currently selected fish.
		if (coSperm != null) 
			StopCoroutine(coSperm);
		if (coMoveSperm != null) 
			StopCoroutine(coMoveSperm);
		if (coShowChar != null) 
			StopCoroutine(coShowChar);

        UIStation uiStation = TSingleton<UIManager>.Instance.station.GetComponent<UIStation>();
        if (uiStation != null)
        {
            uiStation.RefreshUI(uiStation.selectedFishIndex);
        }
	}

	void RefreshUI(UIMode mode, bool addFish, int charTableIndex, int addStat, int setFishIndex)
	{
		// The mode and result values are stored before any widget changes, so ProcShowChar, which
		// polls uiMode, reads this call's addFish, addStat and setFishIndex.
		uiMode = mode;

		// The result widgets are hidden in both modes and re-enabled by ProcShowChar. sprStar sits
		// under lbl_fish_name, so it is hidden along with it.
		lblFishName.gameObject.SetActive(false);
		lblFishDesc.gameObject.SetActive(false);
		sprSkill1.gameObject.SetActive(false);
		sprSkill2.gameObject.SetActive(false);
		widgetFish.gameObject.SetActive(false);
        sprStat.gameObject.SetActive(false);
		goBtnOk.SetActive(false);

		this.addFish = addFish;
		this.addStat = addStat;
		this.setFishIndex = setFishIndex;

		if (mode == UIMode.Ready)
		{
			goBtnClose.SetActive(true);
			goBtnBook.SetActive(true);
			goBtnBuy.SetActive(true);
			goBtnOk.SetActive(false);
			sprEgg.gameObject.SetActive(true);
			// A hatch stopped early leaves its effects on.
			goEggEffect.SetActive(false);
			goSperms.SetActive(false);
			
			aniEgg.Play("ui_egg_1");

			UIManager.BlockScreen(false);
		}
		else if (mode == UIMode.Result)
		{
			tblChar = TableManager.GetTableChar(charTableIndex);
			// An unknown fish index is handled as a failed purchase, back to Ready.
			if (tblChar == null) { OnResultBuy(false, false); return; }

			// Input stays blocked during the load and the reveal; ProcShowChar, a load failure, or
			// the return to Ready unblocks it.
			UIManager.BlockScreen(true);
			
            widgetFish.gameObject.SetActive(true);
			NGUITools.DestroyChildren(widgetFish.transform);
			
			// Cleared so that ProcShowChar waits for the new model. tblChar rides along as
			// customData and comes back in OnCompleted.
			pawnUI = null;
			Storage.Load(RscType.Pawn, RscPathType.Resources, tblChar.Resource, OnCompleted, tblChar);
		}
	}

	void OnCompleted(Storage.Result result)
	{
        TableChar tblChar = result.customData as TableChar;

		GameObject go = Storage.Create(RscType.Pawn, result.data.rscName);
        // If creation fails, the screen is unblocked and the failure path runs, which stops the
        // coroutines and returns to Ready.
        if (go == null)
        {
            UIManager.BlockScreen(false);
            OnResultBuy(false, false);
            return;
        }

        Util.ChangeLayersRecursively(go.transform, Defines.layerUI);

		pawnUI = go.AddComponent<PawnUI>();
		pawnUI.InitData(tblChar, true);

		Util.AttachTo(widgetFish.transform, go.transform);
		// Starts at zero scale, so the model is invisible until ProcShowChar grows it.
		pawnUI.transform.localScale = Vector3.zero;
    }

	void OnClose(GameObject go)
	{
		// In Result mode with Ok visible (reveal finished), the popup returns to Ready; in Result
		// mode during the reveal, the click does nothing; in Ready mode, it hides the popup.
		if(uiMode == UIMode.Result && goBtnOk.gameObject.activeSelf)
		{
			RefreshUI(UIMode.Ready, false, 0, 0, 0);
		}
		else if(uiMode == UIMode.Result)
		{
		}
		else
		{			
			TSingleton<UIManager>.Instance.pickFish.BeginHidingDirection();
		}
	}

    void OnBook(GameObject go)
    {
		// Hides this popup first, then opens the book.
		TSingleton<UIManager>.Instance.pickFish.BeginHidingDirection();
        TSingleton<UIManager>.Instance.book.Show(null);
    }

	void OnBuy(GameObject go)
	{
		// A local check against the price only; gold is not deducted here.
		if (AccountInfo.gold < GlobalData.BUY_FISH_GOLD)
		{
			UIManager.Verify(Tm.Text("T_UI_GUILD_MSG_NEED_GOLD"));
			return;
		}

		// The request goes out before the animation starts, and the buttons are hidden so that no
		// second purchase can start during the hatch.
		TMnSingleton<NetworkManager>.Instance.Send_BuyFish();
		goBtnClose.SetActive(false);
		goBtnBook.SetActive(false);
		goBtnBuy.SetActive(false);

		coSperm = StartCoroutine(ProcSperm());

		// Plays the AudioSource clip on the buy button, only if one exists.
		AudioSource audio = goBtnBuy.GetComponent<AudioSource>();
		if(audio != null)
		{
			SoundManager.PlayUISound(audio.clip);
		}
	}

	void OnOk(GameObject go)
	{
		RefreshUI(UIMode.Ready, false, 0, 0, 0);
	}

	IEnumerator ProcSperm()
	{
		// Starts the other two coroutines first, so all three timers begin together.
		coMoveSperm = StartCoroutine(ProcMoveSperm());
		coShowChar = StartCoroutine(ProcShowChar());

		yield return new WaitForSeconds(waitPeriodForShowEggEffect);

		goEggEffect.SetActive(true);
		aniEgg.Play("ui_egg_2");
		
		yield return new WaitForSeconds(waitPeriodForHideEggEffect);

		goEggEffect.SetActive(false);
	}

    IEnumerator ProcMoveSperm()
    {
        goSperms.SetActive(true);

        yield return new WaitForSeconds(waitPeriodForHideSperm);

        goSperms.SetActive(false);
    }
	
	IEnumerator ProcShowChar()
	{
		yield return new WaitForSeconds(waitPeriodForSpawnFish);

		while (uiMode != UIMode.Result) yield return null;

		while (pawnUI == null) yield return null;

		float elapsedTime = 0.0f;
		while (elapsedTime < periodForFish)
		{
			elapsedTime += Time.deltaTime;
			// Scale grows linearly toward 70; with periodForFish 2.0 it is 35 after 1.0s. The last
			// frame can overshoot slightly, for example 2.016s gives 70.56.
			pawnUI.transform.localScale = Vector3.one * (elapsedTime / periodForFish) * 70f; 

			yield return null;
		}
		
		// Plays rush once and queues an idle loop after it, only if the model has a rush
		// animation.
		if (pawnUI.HasAnimation("rush"))
		{
			pawnUI.PlayAnimation("rush", false);
			pawnUI.AddAnimation("idle", true, 0f);
		}

		lblFishName.gameObject.SetActive(true);
		sprStar.gameObject.SetActive(true);
		lblFishDesc.gameObject.SetActive(true);

		lblFishName.text = tblChar.GetCharName();
		sprStar.spriteName = Defines.sprStars[tblChar.Grade];
		sprStar.MakePixelPerfect();

		// When addFish is false, the stat panel shows addStat in place of the description and
		// skills.
		if (!addFish)
		{
            sprStat.gameObject.SetActive(true);
			lblFishDesc.text = Tm.Text("T_UI_PICK_REWARD_STAT");
			lblStat.text = addStat.ToString();
		}
        else
        {
			lblFishDesc.text = tblChar.GetCharDesc();
            
            // A skill index of 0 or less means no skill; a missing skill table entry also leaves
            // the slot hidden.
            if (tblChar.NaturalSkill1 > 0)
            {
                TableSkill tblSkill = TableManager.GetTableSkill(tblChar.NaturalSkill1);
                if (tblSkill != null)
                {
                    sprSkill1.gameObject.SetActive(true);
                    sprSkill1.spriteName = tblSkill.IconName;
                    lblSkillDesc1.text = tblSkill.GetSkillName();
                }
            }

            if (tblChar.NaturalSkill2 > 0)
            {
                TableSkill tblSkill = TableManager.GetTableSkill(tblChar.NaturalSkill2);
                if (tblSkill != null)
                {
                    sprSkill2.gameObject.SetActive(true);
                    sprSkill2.spriteName = tblSkill.IconName;
                    lblSkillDesc2.text = tblSkill.GetSkillName();
                }
            }
        }

        UIManager.BlockScreen(false);

		// A setFishIndex of 0 shows Ok. Any other value opens the rewardFish popup with that table
		// entry and leaves Ok hidden until EnableOkButton is called.
		if(setFishIndex == 0)
		{
			goBtnOk.SetActive(true);
		}
		else
		{
			var tblSetChar = TableManager.GetTableChar(setFishIndex);
			TSingleton<UIManager>.Instance.rewardFish.Show(tblSetChar);
		}
	}

	/// <summary>
	/// Entry point for the buy result; the defaults of 0 match the Ready-mode values.
	/// </summary>
	public void OnResultBuy(bool success, bool addFish, int charTableIndex = 0, int addStat = 0, int setFishIndex = 0)
	{
		if (success)
		{
			RefreshUI(UIMode.Result, addFish, charTableIndex, addStat, setFishIndex);
		}
		else
		{
			if (coSperm != null) 
				StopCoroutine(coSperm);
			if (coMoveSperm != null) 
				StopCoroutine(coMoveSperm);
			if (coShowChar != null) 
				StopCoroutine(coShowChar);

			RefreshUI(UIMode.Ready, false, 0, 0, 0);
		}
	}
	
	public void EnableOkButton()
	{
		goBtnOk.SetActive(true);
	}
}
