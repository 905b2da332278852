/*
 * Runs a lobby screen where the player views the current fish, reserves up to four consumable
 * items against their gold, and starts or revives a run. Awake caches widgets, wires button
 * handlers and rebuilds the item toggles once. OnShow handles first-login popups and then calls
 * RefreshUI, which redraws items, fish, skills, weight and revival buttons, and loads the fish
 * model asynchronously into OnCompleted. Item reservations live both in the toggles and in
 * LocalInfo, checked against gold through GetTotalItemGold. EnterGame and EnterTutorial fade the
 * loaded pawn out in a coroutine, then leave the station, and do nothing if OnCompleted never set
 * pawnUI. UIStoreBtn separately caches the widgets of one store entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//============================================================================
public class UIStation : MonoBehaviour
{
	/// <summary>
	/// Shown by RefreshUI only while at least one lifetime store product is still unowned.
	/// </summary>
	private GameObject			goStarterPack;
	/// <summary>
	/// Found in Awake and toggled on each RefreshUI by TutorialManager.CanEnterTutorial.
	/// </summary>
	public GameObject			goTutorial;

	private UISprite			sprSkill1;
	private UILabel				lblSkill1Name;
	private UILabel				lblSkill1Desc;
	private UILabel				lblSkill1Cooltime;

	private UISprite			sprSkill2;
	private UILabel				lblSkill2Name;
	private UILabel				lblSkill2Desc;
	private UILabel				lblSkill2Cooltime;

	private UILabel				lblDefaultStart0;
	private UILabel				lblDefaultStart1;
	private UILabel				lblDefaultStart2;

	private UIButton			btnStartHalf;
	private UILabel				lblHalfPercent;
	private UILabel				lblHalfPrice;

	private UIButton			btnStartLinear;
	private UILabel				lblLinearPercent;
	private UILabel				lblLinearPrice;

	private UISprite			sprFishGrade;
	private UILabel				lblFishName;

	private UILabel				lblWeightMax;

	private UIWidget			widgetFish;

	private GameObject			goTooltip;


	/// <summary>
	/// Set only in OnCompleted once the fish model loads; both fade coroutines exit at once while
	/// it is null.
	/// </summary>
	private PawnUI				pawnUI;

	//	제공되는 아이템 매니저 리스트
	private List<UIBtnItemToggle>	btnItems			= new List<UIBtnItemToggle>();
	//	해쉬 테이블로 아이템을 찾기 위함
	private Dictionary<int,UIBtnItemToggle> btnItemsHash= new Dictionary<int,UIBtnItemToggle>();
	//	아이템들의 이벤트 핸들러
	private List<UIEventListener.VoidDelegate> btnFns	= new	List<UIEventListener.VoidDelegate>();

	/// <summary>
	/// Written by RefreshUI only after a top fish is resolved; ProcWaitChar compares it with the
	/// account's current fish to choose between a change-fish request and entering a map.
	/// </summary>
	public int selectedFishIndex{ get; protected set; }

	/// <summary>
	/// Runs once, so every widget lookup and handler binding here stays fixed for the component's
	/// life; the percent and price labels are filled from constants and never refreshed later.
	/// </summary>
	void Awake()
	{
		GameObject	go	= null;

		go	= Util.FindGameObject( gameObject, "btn_store" );
		UIEventListener.Get(go).onClick		= OnStore;

		goStarterPack	= Util.FindGameObject( gameObject, "btn_starter_pack" );
		UIEventListener.Get(goStarterPack).onClick		= OnStore;

		go	= Util.FindGameObject( gameObject, "btn_charge_free" );
		UIEventListener.Get(go).onClick		= OnChargeFree;

		goTutorial	= Util.FindGameObject( gameObject, "btn_tutorial" );
		UIEventListener.Get(goTutorial).onClick		= OnTutorial;

		//	item
		btnFns.Add( OnItem0 );
		// Handlers are taken by button position, so Defines.equipItems must have at most four
		// entries or btnFns[i] throws in the loop below.
		btnFns.Add( OnItem1 );
		btnFns.Add( OnItem2 );
		btnFns.Add( OnItem3 );

		UIBtnItemToggle	btnItem		= null;
		// These are declared outside the loop because reservedItemGold must accumulate the cost of
		// every reserved, unowned item across iterations.
		int	itemIndex				= 0;
		bool isReservedItem			= false;
		int reservedItemGold		= 0;
		// Example with gold 100: reserved unowned items costing 60, 50 and 10 give sums 60, 110,
		// 120, so the first is kept and the other two are dropped; the popped item's cost stays in
		// the sum, so every later unowned reserved item is dropped as well.
		for( int i=0; i< Defines.equipItems.Count; i++ )
		{
			itemIndex	= Defines.equipItems[i];
			
			btnItem		= new UIBtnItemToggle();
			btnItem.Init( gameObject, "spr_back_item/btn_"+i.ToString(), btnFns[i], itemIndex );

			isReservedItem	= LocalInfo.IsReservedItem(itemIndex);
			if( isReservedItem && !AccountInfo.HasItem(itemIndex) )					//	소유하지 않았다면 골드 소유를 확인해야 한다.
			{
				reservedItemGold	+= btnItem.tblItem.ConsumeGold;
				if( reservedItemGold > AccountInfo.gold )	//	골드 보유가 없다면, reservedItem을 제거한다.
				{
					LocalInfo.PopReservedItem(itemIndex);
					isReservedItem	= false;
				}
			}
			btnItem.SetSelected( isReservedItem );
			btnItems.Add( btnItem );
			// Dictionary.Add throws on a repeated key, so each entry of Defines.equipItems must be
			// distinct.
			btnItemsHash.Add( itemIndex, btnItem );
		}

		go		= Util.FindGameObject( gameObject, "spr_back_item/btn_item_help" );
		UIEventListener.Get(go).onClick		= OnItemHelp;

		goTooltip	= Util.FindGameObject( gameObject, "tooltip" );
		UIEventListener.Get(goTooltip).onClick		= OnTooltip;
		// The tooltip starts hidden; OnItemHelp shows it and tapping the tooltip itself hides it
		// again.
		goTooltip.SetActive( false );

		go		= Util.FindGameObject( gameObject, "btn_select_fish" );
		UIEventListener.Get(go).onClick		= OnSelectFish;
		go		= Util.FindGameObject( gameObject, "btn_pick_fish" );
		UIEventListener.Get(go).onClick		= OnPickFish;

		go		= Util.FindGameObject( gameObject, "btn_start_default" );
		UIEventListener.Get(go).onClick		= OnStartDefault;

		//	버튼의 레이블 관련
		go	= Util.FindGameObject( gameObject, "btn_start_default" );
		lblDefaultStart0		= Util.GetComponent<UILabel>(go,"lbl_start_0");
		lblDefaultStart1		= Util.GetComponent<UILabel>(go,"lbl_start_1");
		lblDefaultStart2		= Util.GetComponent<UILabel>(go,"lbl_start_2");

		go		= Util.FindGameObject( gameObject, "btn_start_half" );
		UIEventListener.Get(go).onClick		= OnStartHalf;
		btnStartHalf			= Util.GetComponent<UIButton>(go);
		lblHalfPercent			= Util.GetComponent<UILabel>(go,"lbl_percent");
		lblHalfPrice			= Util.GetComponent<UILabel>(go,"lbl_price");

		go		= Util.FindGameObject( gameObject, "btn_start_linear" );
		UIEventListener.Get(go).onClick		= OnStartLinear;
		btnStartLinear			= Util.GetComponent<UIButton>(go);
		lblLinearPercent		= Util.GetComponent<UILabel>(go,"lbl_percent");
		lblLinearPrice			= Util.GetComponent<UILabel>(go,"lbl_price");


		//	물고기 prop
		sprSkill1				= Util.GetComponent<UISprite>(gameObject,"spr_skill1");
		lblSkill1Name			= Util.GetComponent<UILabel>(sprSkill1.gameObject,"lbl_name");
		lblSkill1Desc			= Util.GetComponent<UILabel>(sprSkill1.gameObject,"lbl_desc");
		lblSkill1Cooltime		= Util.GetComponent<UILabel>(sprSkill1.gameObject,"lbl_cooltime");

		//	skill2
		sprSkill2				= Util.GetComponent<UISprite>(gameObject,"spr_skill2");
		lblSkill2Name			= Util.GetComponent<UILabel>(sprSkill2.gameObject,"lbl_name");
		lblSkill2Desc			= Util.GetComponent<UILabel>(sprSkill2.gameObject,"lbl_desc");
		lblSkill2Cooltime		= Util.GetComponent<UILabel>(sprSkill2.gameObject,"lbl_cooltime");


		sprFishGrade			= Util.GetComponent<UISprite>(gameObject,"spr_fish_grade");
		lblFishName				= Util.GetComponent<UILabel>(gameObject,"lbl_fish_name");
		
		lblWeightMax			= Util.GetComponent<UILabel>(gameObject,"lbl_weight_max");

		widgetFish				= Util.GetComponent<UIWidget>(gameObject,"fish_pos");

		//	텍스트	구하는거 하지 않고 바로 붙여넣는거 말고는 방법이 없다.
		lblHalfPercent.text		= string.Format(Tm.Text("T_UI_STATION_WEIGHT_MAX_RATE"), GlobalData.INC_INITIAL_WEIGHT_PERCENT);
		lblHalfPrice.text		= GlobalData.INC_INITIAL_WEIGHT_GOLD.ToString();

		lblLinearPercent.text	= string.Format(Tm.Text("T_UI_STATION_WEIGHT_MAX_RATE"), GlobalData.INC_LINEAR_WEIGHT_PERCENT);
		lblLinearPrice.text		= GlobalData.INC_LINEAR_WEIGHT_GOLD.ToString();
	}

	//========================================================================
	private void	OnShow()
	{
		//	첫접속시
		if( AccountInfo.isNotFirstLogin == false )
		{				
			// On the first showing after login, a game notice, if present, is shown unless this is
			// the first game start; otherwise at most one popup is chosen, in the order help
			// (tutorial not yet watched), next notice, then attendance reward.
			if( AccountInfo.gameNoticeInfo != null )
			{
				if( !LocalInfo.gameFirstStart )
				{
					UIManager.ShowGameNotice( AccountInfo.gameNoticeInfo );
				}
			}
			else
			{
				SpecialEventInfo	notice	= AccountInfo.GetNextNotice(null);
				bool hasNotice	= (notice == null) ? false : true;
			
				if( !LocalInfo.HasWatchedTutorial )		//	튜토리얼 보기 이전
				{
					TSingleton<UIManager>.Instance.help.Show(null);
				}
				else if( hasNotice )
				{
					UIManager.ShowNotice( notice );
				}
				else if( AccountInfo.hasAttendanceReward && !LocalInfo.gameFirstStart )	//	시작했던 튜터리얼만 패스
				{
					TSingleton<UIManager>.Instance.attendance.Show(null);
					// Clearing the flag keeps the attendance popup from reappearing on later
					// shows.
					AccountInfo.hasAttendanceReward	= false;
				}
			}
			// Set after the branches so none of these popups run again until the flag is reset
			// elsewhere.
			AccountInfo.isNotFirstLogin	= true;
		}

		// Skipped while the main screen is still loading so InitUI does not run on a half-built
		// screen.
		if( TSingleton<UIManager>.Instance.gameMain.IsVisible() && !TSingleton<UIManager>.Instance.gameMain.isLoading )
		{
			UIGameMain	script	= TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
			script.InitUI();
		}


		// OnShow reads LocalInfo.gameFirstStart above before this call, because RefreshUI may
		// clear it.
		RefreshUI( AccountInfo.pawnInfo.tableIndex );
	}

	//========================================================================
	public void RefreshUI( int selectedFishIndex )
	{
		goTutorial.SetActive( TutorialManager.CanEnterTutorial() );

		//	item
		for( int i=0; i< btnItems.Count; i++ )
		{
			// Redraws each toggle with its own item index and current selection; selection state
			// is not changed here.
			btnItems[i].Refresh( btnItems[i].tblItem.Index, btnItems[i].selected );
		}

		//	fish
		SetFishInfo	setFishInfo	= new SetFishInfo();
		TableChar tblChar		= null;
		// Fish ids with no table entry are skipped; the rest go into the set that GetTopFish picks
		// from.
		for( int i=0; i< AccountInfo.playerFishes.Count; i++ )
		{
			tblChar	= TableManager.GetTableChar( AccountInfo.playerFishes[i] );
			if( tblChar == null ){ continue; }

			//	구현이 안된 물고기도 보여진다.
			setFishInfo.Add( tblChar );
		}

		// When no fish is resolved the method returns here, leaving selectedFishIndex, skills,
		// revival buttons and the model as they were.
		tblChar		= setFishInfo.GetTopFish( selectedFishIndex );

		if( tblChar == null )
		{
			return;
		}

		//	구매 버튼
		int count			= 0;
		// Counts lifetime products the player lacks: with three such products and two owned, count
		// ends at 1 and the starter-pack button shows; with all three owned it ends at 0 and
		// hides.
		for( int i=0; i< TableManager.tableReaderStore.list.Count; i++ )
		{
			if( TableManager.tableReaderStore.list[i].IsLifeTimeItem() == false ){	continue; }	//	일시스탬형만

			count++;
			if( AccountInfo.lifeTimeItems.Contains(TableManager.tableReaderStore.list[i].ProductID) ){	count--; }
		}
		goStarterPack.SetActive( count > 0 );

		this.selectedFishIndex	= selectedFishIndex;

		// Grade is used directly as an index, so it must fall within Defines.sprStarsFlat.
		sprFishGrade.spriteName	= Defines.sprStarsFlat[tblChar.Grade];				sprFishGrade.MakePixelPerfect();
		lblFishName.text		= tblChar.GetCharName();

		//	skill
		TableSkill tblSkill1	= tblChar.NaturalSkill1 > 0 ? TableManager.GetTableSkill(tblChar.NaturalSkill1) : null ;
		// A skill id of zero or less, or one with no table entry, hides that skill panel.
		if( tblSkill1 != null ){
			sprSkill1.gameObject.SetActive( true );
			sprSkill1.spriteName	= tblSkill1.IconName;

			lblSkill1Name.text		= tblSkill1.GetSkillName();
			lblSkill1Desc.text		= tblSkill1.GetSkillDesc();
			lblSkill1Cooltime.text	= string.Format( Tm.Text("T_UI_STATION_SKILL_COOLTIME")
													, tblSkill1.Cooltime );
		}else{
			sprSkill1.gameObject.SetActive( false );
		}

		//	skill2
		TableSkill tblSkill2	= tblChar.NaturalSkill2 > 0 ? TableManager.GetTableSkill(tblChar.NaturalSkill2) : null ;
		if( tblSkill2 != null )
		{
			sprSkill2.gameObject.SetActive( true );
			sprSkill2.spriteName	= tblSkill2.IconName;

			lblSkill2Name.text		= tblSkill2.GetSkillName();
			lblSkill2Desc.text		= tblSkill2.GetSkillDesc();
			lblSkill2Cooltime.text	= string.Format( Tm.Text("T_UI_STATION_SKILL_COOLTIME")
													, tblSkill2.Cooltime );

		}else{
			sprSkill2.gameObject.SetActive( false );
		}

		lblWeightMax.text	= string.Format( Tm.Text("T_UI_STATION_WEIGHT_MAX_CUR"), Util.GetCommaString(AccountInfo.pawnInfo.weightWeek) );

		// A dead pawn gets the two paid revival buttons plus the default labels; a living one
		// shows only the single start label.
		if( AccountInfo.dead )
		{
			btnStartHalf.gameObject.SetActive( true );
			btnStartLinear.gameObject.SetActive( true );

			lblDefaultStart0.gameObject.SetActive( true );
			lblDefaultStart1.gameObject.SetActive( true );
			lblDefaultStart2.gameObject.SetActive( false );

			// The paid buttons are disabled when their boost would not raise the weight above the
			// current one.
			Util.SetButtonEnable( btnStartHalf.gameObject, CanUseIncWeight(GlobalData.INC_INITIAL_WEIGHT_PERCENT) );
			Util.SetButtonEnable( btnStartLinear.gameObject, CanUseIncWeight(GlobalData.INC_LINEAR_WEIGHT_PERCENT) );
		}
		else
		{
			btnStartHalf.gameObject.SetActive( false );
			btnStartLinear.gameObject.SetActive( false );

			lblDefaultStart0.gameObject.SetActive( false );
			lblDefaultStart1.gameObject.SetActive( false );
			lblDefaultStart2.gameObject.SetActive( true );
		}

		// Old children are destroyed before the load so repeated refreshes do not stack models;
		// tblChar rides along as custom data and comes back in OnCompleted.
		NGUITools.DestroyChildren( widgetFish.transform );
		Storage.Load( RscType.Pawn, RscPathType.Resources, tblChar.Resource, OnCompleted, tblChar );

		// On the first game start, a step index of zero or below is moved to 1 and the first-start
		// flag is cleared; later visits advance the tutorial only when its current step waits for
		// a lobby visit.
		if( TutorialManager.CanEnterTutorial() )
		{
			if( LocalInfo.gameFirstStart )
			{
				if( TMnSingleton<TutorialManager>.Instance.stepIndex <= 0 ){
					//	it's new account, don't send step 0, 1
					TMnSingleton<TutorialManager>.Instance.SetStep(1);
				}
				LocalInfo.gameFirstStart	= false;
			}
			else
			{
				if( TMnSingleton<TutorialManager>.Instance.Check( QuestCompleteCond.GotoLobby ) ){
					TMnSingleton<TutorialManager>.Instance.SetNext();
				}
			}
		}
	}

	private void OnStore( GameObject go )
	{
		// Both shop buttons only show a notice; no purchase flow runs.
		UIManager.Verify( Tm.Text("T_UI_COMMON_CANT_USE"), null );
	}
	private void OnChargeFree( GameObject go )
	{
		UIManager.Verify( Tm.Text("T_UI_COMMON_CANT_USE"), null );
	}

	private void OnTutorial( GameObject go )
	{
		if( TutorialManager.CanEnterTutorial() == false){ return; }

		EnterTutorial();
	}

	/// <summary>
	/// Each of the four handlers maps its button position to the same index in btnItems.
	/// </summary>
	private void OnItem0( GameObject go )
	{
		ProcessItemSelect( 0 );
	}
	private void OnItem1( GameObject go )
	{
		ProcessItemSelect( 1 );
	}
	private void OnItem2( GameObject go )
	{
		ProcessItemSelect( 2 );
	}
	private void OnItem3( GameObject go )
	{
		ProcessItemSelect( 3 );
	}

	/// <summary>
	/// Deselecting is always allowed; selecting an unowned item needs the selected total plus its
	/// cost within gold. Example: gold 100, selected total 60, cost 50 gives 110, so the click is
	/// ignored.
	/// </summary>
	private void ProcessItemSelect( int btnIndex )
	{
		UIBtnItemToggle	btnItem		= btnItems[btnIndex];
		if( btnItem.selected )	//	첫클릭에 항상 false이다.
		{
		}
		else			//	선택되지 않음, 사용을 원한다!
		{
			if( !AccountInfo.HasItem(btnItem.tblItem.Index) )	//	아이템 소유하지 않으면, 계산을 해서 진행한다.
			{
				int totalItemGold	= GetTotalItemGold();
				bool canBuy			= totalItemGold + btnItem.tblItem.ConsumeGold <= AccountInfo.gold;
				if( !canBuy ){	return; }
			}
		}


		//	item의 키값에 따른 계산	예상소모금액도
		bool selected	= !btnItem.selected;

		// The reservation in LocalInfo mirrors the toggle so Awake can restore it on the next
		// load.
		if( selected )
		{
			LocalInfo.PushReservedItem( btnItem.tblItem.Index );
		}
		else
		{
			LocalInfo.PopReservedItem( btnItem.tblItem.Index );
		}

		btnItem.SetSelected( selected );
	}

	private void OnItemHelp(GameObject go)
	{
		goTooltip.SetActive( true );
	}

	private void OnTooltip(GameObject go)
	{
		goTooltip.SetActive( false );
	}

	private void OnSelectFish( GameObject go )
	{
		TSingleton<UIManager>.Instance.selectFish.Show(null);
	}

	private void OnPickFish( GameObject go )
	{
		TSingleton<UIManager>.Instance.pickFish.Show(null);
	}

	private void OnStartDefault( GameObject go )
	{
		// Default revival sends at once with no gold or weight checks and no confirmation.
		TMnSingleton<NetworkManager>.Instance.Send_Revival( RevivalType.Default );
	}

	private void OnStartHalf( GameObject go )
	{
		// The same weight check that enables the button is repeated here before the gold check and
		// confirmation.
		if( !CanUseIncWeight( GlobalData.INC_INITIAL_WEIGHT_PERCENT ) ){ return; }

		if( GlobalData.INC_INITIAL_WEIGHT_GOLD > AccountInfo.gold ){
			UIManager.Verify( Tm.Text("T_UI_GUILD_MSG_NEED_GOLD") );
			return;
		}

		// Computed in float and rounded by Convert.ToInt64: weekly max 1000 at 50 percent gives
		// 500, shown in the confirm message.
		long incWeight	= System.Convert.ToInt64( AccountInfo.pawnInfo.weightWeek * GlobalData.INC_INITIAL_WEIGHT_PERCENT * 0.01f );

		string message	= string.Format( Tm.Text("T_UI_CHAR_SELECT_VERIFY_INITIAL_WEIGHT"), incWeight );
		UIManager.OkCancel( message, ()=>
		{
			TMnSingleton<NetworkManager>.Instance.Send_Revival( RevivalType.Half );
		});
	}

	private void OnStartLinear( GameObject go )
	{
		// Same flow as OnStartHalf, with the linear percent, price and revival type.
		if( !CanUseIncWeight( GlobalData.INC_LINEAR_WEIGHT_PERCENT ) ){ return; }

		if( GlobalData.INC_LINEAR_WEIGHT_GOLD > AccountInfo.gold ){
			UIManager.Verify( Tm.Text("T_UI_GUILD_MSG_NEED_GOLD") );
			return;
		}

		long	incWeight	= System.Convert.ToInt64( AccountInfo.pawnInfo.weightWeek * GlobalData.INC_LINEAR_WEIGHT_PERCENT * 0.01f );

		string	message		= string.Format( Tm.Text("T_UI_CHAR_SELECT_VERIFY_INITIAL_WEIGHT"), incWeight );
		UIManager.OkCancel( message, ()=>
		{
			TMnSingleton<NetworkManager>.Instance.Send_Revival( RevivalType.Linear );
		});
	}

	//========================================================================
	//	선택된 아이템이 누적된 골드를 구할 수 있는 함수
	public int GetTotalItemGold()
	{
		// Owned items are skipped since selecting them costs no gold; only selected, unowned items
		// add to the total.
		int	totalConsumeGold	= 0;
		for( int i=0; i< btnItems.Count; i++ )
		{
			if( !btnItems[i].selected || AccountInfo.HasItem(btnItems[i].tblItem.Index) ){ continue; }
			totalConsumeGold	+= btnItems[i].tblItem.ConsumeGold;
		}
		return	totalConsumeGold;
	}

	//============================================================================
	//	현재 무게와 적용 퍼센트 무게가 현재 무게보다 적어질 수 있는지 확인
	private bool CanUseIncWeight( float incPercent )
	{
		// True only when the boosted weight exceeds the current one: weekly max 1000 at 50 percent
		// gives 500, so current 600 returns false and current 400 returns true.
		float increasedWeight	= AccountInfo.pawnInfo.weightWeek * incPercent;
		long calcWeight			= System.Convert.ToInt64( increasedWeight * 0.01f );
		if( calcWeight <= AccountInfo.pawnInfo.weight ){	return false; }
		return true;
	}


	//============================================================================
	private void OnCompleted( Storage.Result result )
	{
		// Runs when the async load from RefreshUI finishes; on a failed create it only lifts the
		// screen block and leaves pawnUI unchanged.
		TableChar tblChar			= result.customData as TableChar;
		GameObject goPawn			= Storage.Create( RscType.Pawn, result.data.rscName );
		if( goPawn == null )
		{
			UIManager.BlockScreen( false );

			return;
		}

		// The model moves to the UI layer and is parented under the fish widget so the UI camera
		// draws it in the panel.
		Util.ChangeLayersRecursively( goPawn.transform, Defines.layerUI );
		pawnUI						= goPawn.AddComponent<PawnUI>();
		pawnUI.InitData( tblChar, true );

		Renderer renderer	= goPawn.GetComponent<Renderer>();
		renderer.sortingOrder	= 0;

		Util.AttachTo( widgetFish.transform, goPawn.transform );

		goPawn.transform.localScale	= Vector3.one * 70f;	//	prefab 맞는 크기
	}

	//============================================================================
	public void	EnterGame()
	{
		// The coroutine does the fade and the actual map or fish request; the timestamp below is
		// written right away.
		StartCoroutine(ProcWaitChar( 0.4f ));

		if( TSingleton<UIManager>.Instance.gameMain.IsVisible() )
		{
			UIGameMain	script	= TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
			script.lastReqFriendRanking	= Time.time;	//	지연시간에 -를 해준다.
		}
	}

	private IEnumerator ProcWaitChar( float duration )
	{
		// Without a loaded model nothing happens: no fade, no request, and the station stays open.
		if( pawnUI == null ){ yield break; }

		AccountInfo.hasReward	= false;

		//	FadeOut
		UIManager.Fade( FadeType.Out, duration );
		UpdateTimer		timer	= new UpdateTimer(duration,true,false);
		while(!timer.isTimed)
		{
			// Alpha falls from 1 to 0 over the duration: at 0.1 of 0.4 seconds it is 0.75.
			float rate		= 1f - timer.elapsedTime / timer.periodTime;
			pawnUI.SetColor( new Color(1f, 1f, 1f, rate) );
			yield return null;
			// Updating after the yield keeps the first frame at full alpha.
			timer.Update();
		}

		// A different chosen fish sends a change-fish request instead of entering a map; otherwise
		// map index 0 falls back to the pawn's league value.
		if( AccountInfo.pawnInfo.tableIndex != selectedFishIndex )
		{
			TMnSingleton<NetworkManager>.Instance.Send_ChangeFish( selectedFishIndex );
		}
		else
		{
			//	일단 icebeg map으로 보낸다. ==> map선택이 되면 map선택 상태에 따라서 boat가 새로 시작되고 해당 맵으로 들어간다.
			if( AccountInfo.mapIndex == 0 )
			{
				TMnSingleton<NetworkManager>.Instance.GoToAloneMap( AccountInfo.pawnInfo.league );
			}
			else
			{
				TMnSingleton<NetworkManager>.Instance.GoToAloneMap( AccountInfo.mapIndex );
			}
		}

		TSingleton<UIManager>.Instance.station.Hide(null);
	}
	
	public void	EnterTutorial()
	{
		// The tutorial type is set and tutorial overlays hidden before the fade starts.
		TMnSingleton<TutorialManager>.Instance.tutorialType	= TutorialType.Alone;

		TSingleton<UIManager>.Instance.tutorialMsg.Hide(null);
		TSingleton<UIManager>.Instance.tutorialFocus.Hide(null);

		StartCoroutine(ProcGoToTutorial( 0.4f ));
	}
	
	private IEnumerator ProcGoToTutorial( float duration )
	{
		// Same fade as ProcWaitChar, ending in a scene switch instead of a network request.
		if( pawnUI == null ){ yield break; }

		//	FadeOut
		UIManager.Fade( FadeType.Out, duration );
		UpdateTimer		timer	= new UpdateTimer(duration,true,false);
		while(!timer.isTimed)
		{
			float rate		= 1f - timer.elapsedTime / timer.periodTime;
			pawnUI.SetColor( new Color(1f, 1f, 1f, rate) );
			yield return null;
			timer.Update();
		}
		
		TMnSingleton<SceneManager>.Instance.SetNextScene( typeof(SceneTutorial), (int)AssetIndex.ALL );
		
		TSingleton<UIManager>.Instance.station.Hide(null);
	}
}

//============================================================================	
public class UIStoreBtn
{
	public GameObject		goNormal;
	public GameObject		goBtnBuy;
	public UILabel			lblPrice;
	public UILabel			lblCountOrig;
	public UILabel			lblCountBonus;
	public UISprite			sprGold;
	public UIGrid			uiGrid;
	public UISprite			sprPlusEvent;
	public UISprite			sprOpenEvent;
	public UISprite			sprFirstEvent;
	public UISprite			sprStatPoint;
	public UILabel			lblStatPoint;

	public GameObject		goStarter;
	public UILabel			lblStarterCount;
	public GameObject		goStarterBtnBuy;
	public UILabel			lblStarterPrice;
	public UISprite			sprStarterGold;

	//============================================================================
	public void Set( Transform child )
	{
		// All lookups are relative to the given child; spr_normal holds the regular price, counts
		// and event badges, and spr_starter holds the starter-pack variant, so both must exist
		// under it.
		GameObject		go				= child.gameObject;
		goNormal		= Util.FindGameObject( go, "spr_normal" );
		goBtnBuy		= Util.FindGameObject( goNormal, "spr_buy" );
		lblPrice		= Util.GetComponent<UILabel>( goBtnBuy, "lbl_price" );
		lblCountOrig	= Util.GetComponent<UILabel>( goNormal, "lbl_count_orig" );
		lblCountBonus	= Util.GetComponent<UILabel>( goNormal, "lbl_count_bonus" );
		sprGold			= Util.GetComponent<UISprite>( goNormal, "spr_gold" );
		uiGrid			= Util.GetComponent<UIGrid>( goNormal, "grid_top" );
		sprPlusEvent	= Util.GetComponent<UISprite>( goNormal, "grid_top/spr_plus_event" );
		sprOpenEvent	= Util.GetComponent<UISprite>( goNormal, "grid_top/spr_open_event" );
		sprFirstEvent	= Util.GetComponent<UISprite>( goNormal, "grid_top/spr_first_event" );
		sprStatPoint	= Util.GetComponent<UISprite>( goNormal, "spr_stpoint" );
		lblStatPoint	= Util.GetComponent<UILabel>( goNormal, "spr_stpoint/lbl_count_stpoint" );

		goStarter		= Util.FindGameObject( go, "spr_starter" );
		lblStarterCount	= Util.GetComponent<UILabel>( goStarter, "lbl_count" );
		goStarterBtnBuy	= Util.FindGameObject( goStarter, "spr_starter_buy" );
		lblStarterPrice	= Util.GetComponent<UILabel>( goStarterBtnBuy, "lbl_price" );
		sprStarterGold	= Util.GetComponent<UISprite>( goStarter, "spr_gold" );
	}
}
