/*
 * Character selection screen. Showing it builds a scroll grid with one item per top owned fish,
 * cloned from the first grid child, and loads each pawn model asynchronously. When every load has
 * returned, the grid is laid out and centred on the current pawn. Centring refreshes the
 * description, skill rows, scales and emote. The new game buttons confirm and then run EnterGame,
 * which fades out the pawns and either switches fish or enters the map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICharSelect : MonoBehaviour {
	public float fadeOutPawnScale = 0.3f;

	UISprite sprGrade;
	UILabel lblPawnName;
	UILabel lblPawnDesc;

	UISprite sprSpecialSkill1;
	UILabel lblSkillName1;
	UILabel lblSkillDesc1;

	UISprite sprSpecialSkill2;
	UILabel lblSkillName2;
	UILabel lblSkillDesc2;

	GameObject goNewGame;
	GameObject goNewGameIncWeight;
	GameObject goSprRebirth;
	UILabel lblIncWeightPrice;
	UILabel lblIncWeightDesc;
	UILabel lblMaxWeight;

	UIGrid uiGrid;
	GameObject goGridItem;
	/// <summary>
	/// totalCount is the number of pawn loads requested; countCreated is the number returned so far
	/// and also the next grid child to fill.
	/// </summary>
	int totalCount;
	int countCreated;

	List<PawnUIInfoEx> pawnUIInfoList = new List<PawnUIInfoEx>();

	PawnUIInfoEx selectedPawnUIInfo;

	public Color grayColor = Color.gray;
	public float pawnScale = 45f;
	public float expandScale = 1.5f;
	
	/// <summary>
	/// Handle of the running scale animation, kept so a new centring can stop it first.
	/// </summary>
	Coroutine coroutinScale;

	//-----------------------------------------------------------------------------

	void  Awake() {
		goNewGame = Util.FindGameObject(gameObject, "btn_newgame");
		UIEventListener.Get(goNewGame).onClick = OnNewGame;
		goNewGameIncWeight = Util.FindGameObject(gameObject, "btn_newgame_incweight");
		UIEventListener.Get(goNewGameIncWeight).onClick = OnNewGameWithIncWeight;
		goSprRebirth = Util.FindGameObject(gameObject, "spr_rebirth");
		
		// text
		lblIncWeightPrice = Util.GetComponent<UILabel>(goNewGameIncWeight, "/lbl_price");
		lblIncWeightDesc = Util.GetComponent<UILabel>(goNewGameIncWeight, "/lbl_desc");
		sprGrade = Util.GetComponent<UISprite>(gameObject, "spr_star");
		lblPawnName = Util.GetComponent<UILabel>(gameObject, "desc/lbl_pawn_name");
		lblPawnDesc = Util.GetComponent<UILabel>(gameObject, "desc/lbl_pawn_desc");
		
		sprSpecialSkill1 = Util.GetComponent<UISprite>(gameObject, "desc/natural_skill_1/spr_special_skill");
		lblSkillName1 = Util.GetComponent<UILabel>(gameObject, "desc/natural_skill_1/lbl_skill_name");
		lblSkillDesc1 = Util.GetComponent<UILabel>(gameObject, "desc/natural_skill_1/lbl_skill_desc");
		
		sprSpecialSkill2 = Util.GetComponent<UISprite>(gameObject, "desc/natural_skill_2/spr_special_skill");
		lblSkillName2 = Util.GetComponent<UILabel>(gameObject, "desc/natural_skill_2/lbl_skill_name");
		lblSkillDesc2 = Util.GetComponent<UILabel>(gameObject, "desc/natural_skill_2/lbl_skill_desc");

		lblMaxWeight = Util.GetComponent<UILabel>(gameObject, "spr_max_weight_back/lbl_max_weight");
		sprSpecialSkill1.gameObject.SetActive(false);
		sprSpecialSkill2.gameObject.SetActive(false);
		
		// scrollview
		uiGrid = Util.GetComponent<UIGrid>(gameObject, "scrollview/grid");
		// Child 0 is the template item and is never destroyed; the clones are copied from it.
		goGridItem = uiGrid.GetChild(0).gameObject;
		
		// set components
		lblIncWeightPrice.text = GlobalData.INC_INITIAL_WEIGHT_GOLD.ToString(); 
		// Either the increased weight button or the rebirth sprite is shown, depending on hasDead.
		if (AccountInfo.hasDead) {
			goNewGameIncWeight.SetActive(false);
			goSprRebirth.SetActive(true);
		} else {
			goNewGameIncWeight.SetActive(true);
			goSprRebirth.SetActive(false);
			
			lblIncWeightDesc.text = string.Format(Tm.Text("T_UI_CHAR_SELECT_INC_WEIGHT"), GlobalData.INC_INITIAL_WEIGHT_PERCENT);
		}
		
		lblMaxWeight.text = string.Format(Tm.Text("T_UI_CHAR_SELECT_MAX_WEIGHT"), AccountInfo.pawnInfo.weightWeek);
	}
	
	void OnShow() {
		// Refreshed here as well as in Awake, so a weekly weight that changed since the first
		// showing is displayed.
		lblMaxWeight.text = string.Format(Tm.Text("T_UI_CHAR_SELECT_MAX_WEIGHT"), AccountInfo.pawnInfo.weightWeek);
		
		UIManager.ShowWating();
		
		CreateScrollList();
	}
	
	/// <summary>
	/// Keeps the template at index 0 and adds list.Count - 1 clones, so the grid holds exactly one
	/// child per pawn before any load returns.
	/// </summary>
	void CreateScrollList() {
		UICenterOnChild uiCenterOnChild = Util.GetComponent<UICenterOnChild>(uiGrid.gameObject);
		// Removed first so that showing the screen again keeps a single OnCentered handler.
		uiCenterOnChild.onCenter -= OnCentered;
		uiCenterOnChild.onCenter += OnCentered;

		// A second showing starts again from the template alone, without the last pawns.
		for (int i = 0; i < pawnUIInfoList.Count; i++) {
			Object.Destroy(pawnUIInfoList[i].pawnUI.gameObject);
		}
		pawnUIInfoList.Clear();
		// Walks down to index 1 so the template at index 0 survives.
		for (int i = uiGrid.transform.childCount - 1; i > 0; i--) {
			Object.Destroy(uiGrid.GetChild(i).gameObject);
		}
		countCreated = 0;

		List<PawnUIInfoEx> list = GetPawnList();
		totalCount = list.Count;
		for (int i = 1; i < list.Count; i++) {
			GameObject item = Object.Instantiate<GameObject>(goGridItem);
			item.name = string.Format("item_{0}", i);
			uiGrid.AddChild(item.transform);
			item.transform.localScale = Vector3.one;
		}
		for (int i = 0; i < list.Count; i++) {
			CreatePawn(list[i]);
		}
	}

	/// <summary>
	/// Only fish with a table entry are passed to SetFishInfo. Every pawn it returns is marked as
	/// possessed.
	/// </summary>
	List<PawnUIInfoEx> GetPawnList() {
		// set main fish
		SetFishInfo setFishInfo = new SetFishInfo();
		TableChar tblChar = null;
		for(int i = 0; i < AccountInfo.playerFishes.Count; i++) {
			tblChar = TableManager.GetTableChar(AccountInfo.playerFishes[i]);
			if (tblChar == null) {
				continue;
			}
			
			setFishInfo.Add(tblChar);
		}
		List<TableChar> listChar = setFishInfo.GetTopFishes();
		
		List<PawnUIInfoEx> list = new List<PawnUIInfoEx>();
		for (int i = 0; i < listChar.Count; i++) {
			tblChar = listChar[i];
			
			PawnUIInfoEx pawnUIInfo = new PawnUIInfoEx();
			pawnUIInfo.charTableIndex = tblChar.Index;
			pawnUIInfo.possession = true;
			pawnUIInfo.tblChar = tblChar;
			list.Add(pawnUIInfo);
		}
		
		return list;
	}
	
	void CreatePawn(PawnUIInfoEx pawnUIInfo) {
		string resName = pawnUIInfo.tblChar.Resource;
		Storage.Load(RscType.Pawn, RscPathType.Resources, resName, OnCompleted, pawnUIInfo);
	}
	
	/// <summary>
	/// Models are attached in the order loads return, not in list order, because the parent is the
	/// grid child at countCreated.
	/// </summary>
	void  OnCompleted(Storage.Result result) {
		PawnUIInfoEx pawnUIInfo = result.customData as PawnUIInfoEx;
		
		TableChar tblChar = pawnUIInfo.tblChar;
		GameObject go = Storage.Create(RscType.Pawn, result.data.rscName);
		if (go != null) {
			Util.ChangeLayersRecursively(go.transform, Defines.layerUI);
			PawnUI pawnUI = go.AddComponent<PawnUI>();
			pawnUI.InitData(tblChar, true);
			
			pawnUIInfo.pawnUI = pawnUI;
			
			pawnUIInfoList.Add(pawnUIInfo);
			
			SetPawnState(pawnUI, pawnUIInfo.possession);
			
			// Each filled item gets visibility culling against the UI camera and a
			// UIScrollViewItem that carries its pawn info for OnCentered.
			Transform parent = uiGrid.GetChild(countCreated);
			MnAutoVisibleChild visible = parent.gameObject.AddComponent<MnAutoVisibleChild>();
			visible.viewCamera = TSingleton<UIManager>.Instance.uiCamera.GetComponent<Camera>();
			visible.radius = 0.25f;
			Util.AttachTo(parent, go.transform);
			go.transform.localScale = Vector3.one * pawnScale;
			
			UIScrollViewItem scrollViewItem = Util.AddComponent<UIScrollViewItem>(parent.gameObject);
			scrollViewItem.Set(gameObject, pawnUIInfo);
		}
		
		// Counted even when Storage.Create returns null, so the grid is still laid out and the
		// waiting indicator hidden once every load has returned.
		countCreated++;
		if (countCreated == totalCount) {
			uiGrid.Reposition();
			SetCenterChar(AccountInfo.pawnInfo.tableIndex);
			
			UIManager.FadeOverlay(FadeType.In);
			UIManager.HideWating();
		}
	}
	
	void SetPawnState(PawnUI pawnUI, bool possesion) {
		if (possesion) {
			pawnUI.SetColor(Color.white);
		} else {
			pawnUI.SetColor(grayColor);
		}
	}
	
	/// <summary>
	/// Confirms starting with the current weight. EnterGame runs only after the dialog is accepted.
	/// </summary>
	void OnNewGame(GameObject go) {
		string desc = string.Format(Tm.Text("T_UI_CHAR_SELECT_VERIFY_INITIAL_WEIGHT"), AccountInfo.pawnInfo.weight);
		UIManager.OkCancel(desc, delegate() {
			EnterGame();
		});
	}

	/// <summary>
	/// The increased weight is weightWeek times the percent, truncated. For example, 1000 at 20
	/// percent gives 200, which is usable only if the current weight is below 200.
	/// </summary>
	bool CanUseIncWeight() {
		long incWeight = (long)(AccountInfo.pawnInfo.weightWeek * GlobalData.INC_INITIAL_WEIGHT_PERCENT * 0.01f);
		if (incWeight <= AccountInfo.pawnInfo.weight) {
			return false;
		}
		return true;
	}

	void OnNewGameWithIncWeight(GameObject go) {
		if (!CanUseIncWeight()) {
			return;
		}

		// Checked after the weight rule, so a player who could not use the option is never told
		// about gold.
		if (GlobalData.INC_INITIAL_WEIGHT_GOLD > AccountInfo.gold) {
			UIManager.Verify(Tm.Text("T_UI_GUILD_MSG_NEED_GOLD"));
			return;
		}
		
		long incWeight = (long)(AccountInfo.pawnInfo.weightWeek * GlobalData.INC_INITIAL_WEIGHT_PERCENT * 0.01f);
		string desc = string.Format(Tm.Text("T_UI_CHAR_SELECT_VERIFY_INITIAL_WEIGHT"), incWeight);
		UIManager.OkCancel(desc, delegate() {
		}, false);
	}
	
	/// <summary>
	/// Records the current time in the game main screen's lastReqFriendRanking when the pawn fade
	/// starts.
	/// </summary>
	public void EnterGame() {
		StartCoroutine(ProcWaitChar(0.4f));
		
		UIGameMain gameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
		gameMain.lastReqFriendRanking = Time.time;
	}
	
	/// <summary>
	/// Does nothing unless a possessed pawn is centred. It hides every other pawn and fades the
	/// selected one's alpha from 1 to 0. With a duration of 0.4, after 0.1 seconds the alpha is
	/// 0.75.
	/// </summary>
	IEnumerator ProcWaitChar(float duration) {
		if (selectedPawnUIInfo == null) {
			yield break;
		}
		
		if (!selectedPawnUIInfo.possession) {
			yield break;
		}

		AccountInfo.hasReward = false;

		UIManager.Fade(FadeType.Out, 0.4f, null);
		for (int i = 0; i < pawnUIInfoList.Count; i++) {
			if (pawnUIInfoList[i] == selectedPawnUIInfo) {
				continue;
			}
			pawnUIInfoList[i].pawnUI.gameObject.SetActive(false);
		}

		UpdateTimer timer = new UpdateTimer(duration, true, false);
		while (!timer.isTimed) {
			float rate = 1f - (timer.elapsedTime / timer.periodTime);
			selectedPawnUIInfo.pawnUI.SetColor(new Color(1f, 1f, 1f, rate));

			yield return null;
			timer.Update();
		}

		// A different pawn from the current one is sent as a fish change; the same pawn goes
		// straight to the map at AccountInfo.mapIndex.
		if (AccountInfo.pawnInfo.tableIndex != selectedPawnUIInfo.charTableIndex) {
			TMnSingleton<NetworkManager>.Instance.Send_ChangeFish(selectedPawnUIInfo.charTableIndex);
		} else {
			TMnSingleton<NetworkManager>.Instance.GoToAloneMap(AccountInfo.mapIndex);
		}
	}
	
	/// <summary>
	/// Grid children without a UIScrollViewItem are ignored.
	/// </summary>
	void OnCentered(GameObject go) {
		UIScrollViewItem uiScrollViewItem = go.GetComponent<UIScrollViewItem>();
		if (uiScrollViewItem == null) {
			return;
		}
		
		OnChangedCenter(uiScrollViewItem);
	}
	
	void OnChangedCenter(UIScrollViewItem uiScrollViewItem) {
		PawnUIInfoEx info = uiScrollViewItem.info as PawnUIInfoEx;
		if (info == null) {
			return;
		}
		
		// Recentring on the pawn already selected leaves the panel, scale and animation untouched.
		if (selectedPawnUIInfo == info) {
			return;
		}
		selectedPawnUIInfo = info;
		
		if (info == null) {
			lblPawnName.text = string.Empty;

			ChangeMode(false, true);
			return;
		}
		
		TableChar tblChar = info.tblChar;
		
		sprGrade.spriteName = Defines.sprStarsFlat[tblChar.Grade];
		sprGrade.MakePixelPerfect();
		lblPawnName.text = tblChar.GetCharName();
		lblPawnDesc.text = tblChar.GetCharDesc();

		// skill 1
		TableSkill skill = tblChar.NaturalSkill1 > 0 ? TableManager.GetTableSkill(tblChar.NaturalSkill1) : null;
		if (skill != null) {
			sprSpecialSkill1.gameObject.SetActive(true);
			lblSkillName1.gameObject.SetActive(true);
			lblSkillDesc1.gameObject.SetActive(true);
			sprSpecialSkill1.spriteName = skill.IconName;
			lblSkillName1.text = skill.GetSkillName();
			lblSkillDesc1.text = skill.GetSkillDesc();
		} else {
			sprSpecialSkill1.gameObject.SetActive(false);
			lblSkillName1.gameObject.SetActive(false);
			lblSkillDesc1.gameObject.SetActive(false);
		}

		// skill 2
		TableSkill subSkill = tblChar.NaturalSkill2 > 0 ? TableManager.GetTableSkill(tblChar.NaturalSkill2) : null;
		if (subSkill != null) {
			sprSpecialSkill2.gameObject.SetActive(true);
			lblSkillName2.gameObject.SetActive(true);
			lblSkillDesc2.gameObject.SetActive(true);
			sprSpecialSkill2.spriteName = subSkill.IconName;
			lblSkillName2.text = subSkill.GetSkillName();
			lblSkillDesc2.text = subSkill.GetSkillDesc();
		} else {
			sprSpecialSkill2.gameObject.SetActive(false);
			lblSkillName2.gameObject.SetActive(false);
			lblSkillDesc2.gameObject.SetActive(false);
		}

		RefreshPawnUIState();

		// Change the size of the current pawn.
		if (coroutinScale != null) {
			StopCoroutine(coroutinScale);
		}
		coroutinScale = StartCoroutine(ProcPawnScale(uiScrollViewItem));
		
		// play animation
		string aniName = Defines.aniName_Emos[Random.Range(0, Defines.aniName_Emos.Count)];
		if (selectedPawnUIInfo.pawnUI.HasAnimation(aniName)) {
			selectedPawnUIInfo.pawnUI.PlayAnimation(aniName, false);
			selectedPawnUIInfo.pawnUI.AddAnimation("idle", true);
		}
	}

	/// <summary>
	/// Always shows the plain new game button. The increased weight button is enabled only when
	/// CanUseIncWeight holds.
	/// </summary>
	void ChangeMode(bool buyMode, bool question) {
		goNewGame.SetActive(true);

		if (AccountInfo.hasDead) {
			goNewGameIncWeight.SetActive(false);
			goSprRebirth.SetActive(true);
		} else {
			goNewGameIncWeight.SetActive(true);
			goSprRebirth.SetActive(false);
			
			Util.SetButtonEnable(goNewGameIncWeight, CanUseIncWeight());
		}
	}

	/// <summary>
	/// Needs selectedPawnUIInfo to be set. Every pawn is treated as owned and drawn at sorting
	/// order 10; the selected one is raised to 11 so it draws on top.
	/// </summary>
	public void RefreshPawnUIState() {
		for (int i = 0; i < pawnUIInfoList.Count; i++) {
			PawnUIInfoEx pawnUIInfo = pawnUIInfoList[i];
			pawnUIInfo.possession = true;
			SetPawnState(pawnUIInfo.pawnUI, pawnUIInfo.possession);
			pawnUIInfo.pawnUI.SetSortingOrder(10);
		}
		selectedPawnUIInfo.pawnUI.SetSortingOrder(11);

		bool buyMode = !selectedPawnUIInfo.possession;
		bool question = !selectedPawnUIInfo.possession && selectedPawnUIInfo.pawnUI.dontSell;
		ChangeMode(buyMode, question);
	}
	
	/// <summary>
	/// Each frame, every item moves fraction t of its remaining gap toward its target scale:
	/// expandScale for the centred item, 1 for the rest. At t = 0.5, half the remaining gap is
	/// closed. The loop stops after one second.
	/// </summary>
	IEnumerator ProcPawnScale(UIScrollViewItem uiScrollViewItem) {
		List<Transform> list = uiGrid.GetChildList();

		float duration = 1f;
		float elapsedTime = 0f;
		float t = 0f;
		Transform cur = uiScrollViewItem.gameObject.transform;
		while (elapsedTime < duration) {
			t = elapsedTime / duration;
			for (int i = 0; i < list.Count; i++) {
				if (list[i].transform == cur) {
					cur.localScale = Vector3.Lerp(list[i].transform.localScale, Vector3.one * expandScale, t);
				} else {
					list[i].transform.localScale = Vector3.Lerp(list[i].transform.localScale, Vector3.one, t);
				}
			}

			yield return null;
			elapsedTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Returns without centring if the current pawn is not in the list.
	/// </summary>
	void SetCenterChar(int charTableIndex) {
		PawnUIInfoEx pawnUIInfo = null;
		for (int i = 0; i < pawnUIInfoList.Count; i++) {
			if (pawnUIInfoList[i].charTableIndex != charTableIndex) {
				continue;
			}
			
			pawnUIInfo = pawnUIInfoList[i];
			break;
		}
		
		if (pawnUIInfo == null) {
			return;
		}

		// The grid item is the pawn's parent. Its OnClick receivers run as they would for a user
		// click, and no error is raised if it has none.
		GameObject item = pawnUIInfo.pawnUI.transform.parent.gameObject;
		item.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
