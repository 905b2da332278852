using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// 테이블 관리 매니저
/// </summary>
public class TableManager : TSingleton<TableManager>
{
	#region member variable

	/// <summary>
	/// 텍스트 테이블
	/// </summary>
	public static TableReaderText			tableReaderText		= null;

	// 금지어
	public static TableReaderProhibited		tableReaderProhibited;

	/// <summary>
	/// 맵 테이블
	/// </summary>
	public static TableReaderMap			tableReaderMap;

	/// <summary>
	/// 리그 테이블
	/// </summary>
	public static TableReaderLeague			tableReaderLeague;

	/// <summary>
	/// 캐릭터 테이블
	/// </summary>
	public static TableReaderChar			tableReaderChar;

	/// <summary>
	/// 발생 테이블
	/// </summary>
	public static TableReaderSpawn			tableReaderSpawn;

	/// <summary>
	/// 성장 테이블
	/// </summary>
	public static TableReaderGrowth			tableReaderGrowth;

	/// <summary>
	/// 킬메달 테이블
	/// </summary>
	public static TableReaderMedal			tableReaderMedal;

	/// <summary>
	/// 몸무게기준 보상금(Weigt based reward)
	/// </summary>
	public static TableReaderRewardByWeight	tableReaderRewardByWeight;	// GetTable(WeightType.xx, stat, 몸무게) -> TableRewardByWeight

	/// <summary>
	/// 주간보상 랭킹
	/// </summary>
	public static TableReaderWeekRanking 	tableReaderWeekRanking;		// GetTable(int rank) -> TableWeekRanking

	/// <summary>
	/// 우편
	/// </summary>
	public static TableReaderMail			tableReaderMail;

	/// <summary>
	/// 보물 상자 아이템
	/// </summary>
	public static TableReaderItem			tableReaderItem;

	/// <summary>
	/// 캐릭터 스킬
	/// </summary>
	public static TableReaderSkill			tableReaderSkill;

	/// <summary>
	/// 버프
	/// </summary>
	public static TableReaderBuff			tableReaderBuff;

	/// <summary>
	/// 패시브 스킬
	/// </summary>
	public static TableReaderPassive		tableReaderPassive;

	public static TableReaderTutorial		tableReaderTutorial;

	public static TableReaderBeginner		tableReaderBeginner;

	/// <summary>
	/// 업적
	/// </summary>
	public static TableReaderAchieve		tableReaderAchieve;

	/// <summary>
	/// 이벤트
	/// </summary>
	public static TableReaderSpecialEvent	tableReaderSpecialEvent;

	public static TableReaderStore			tableReaderStore;

	/// <summary>
	/// 글로벌 데이터
	/// </summary>
	public static TableReaderGlobal			tableReaderGlobal;

	/// <summary>
	/// 설정한 로드 큐 카운트
	/// </summary>
	static int		queueCount		= 0;

	/// <summary>
	/// 읽기가 완료된 테이블 카운트
	/// </summary>
	static int		completedCount	= 0;

	/// <summary>
	/// 로딩 완료 여부
	/// </summary>
	public static bool	completed
	{
		get
		{
			// The count only rises once a load finishes, so before any callback arrives this stays
			// false even though queueCount is zero.
			if (completedCount <= 0)
				return false;

			// queueCount covers both the text table and every LoadAll table, so a separate
			// LoadText call is counted the same way.
			return queueCount == completedCount;
		}
	}

	// 텍스트를 마지막 로드 조건이 있으므로 처리 방식에서 예외 
	public static bool	completedLoadText	= false;
	#endregion

	TableManager() {}

	#region overrides
	public override void Reset()
	{
		tableReaderText					= null;
		tableReaderProhibited			= null;
		tableReaderMap					= null;
		tableReaderLeague				= null;
		tableReaderChar					= null;
		tableReaderSpawn				= null;
		tableReaderGrowth				= null;
		tableReaderMedal				= null;
		tableReaderRewardByWeight		= null;
		tableReaderWeekRanking			= null;
		tableReaderMail					= null;
		tableReaderItem					= null;
		tableReaderSkill				= null;
		tableReaderBuff					= null;
		tableReaderPassive				= null;
		tableReaderTutorial				= null;
		tableReaderBeginner				= null;
		tableReaderAchieve				= null;
		tableReaderSpecialEvent			= null;
		tableReaderStore				= null;
		tableReaderGlobal				= null;

		queueCount				= 0;
		completedCount			= 0;

		completedLoadText		= false;
	}
	#endregion

	#region method

	/// <summary>
	/// 텍스트를 먼저 읽는다.(게임 시작전)
	/// </summary>
	public static void LoadText()
	{
		// The text table is loaded in its own call before the game starts. This flag decides
		// whether LoadAll loads it again, but only the reset clears it.
		if (completedLoadText)
			return;

		tableReaderText			= new TableReaderText();
		// Load adds to queueCount here, so a second load would be counted a second time.
		Load("text", tableReaderText);
	}
	
	/// <summary>
	/// 모든 테이블 데이터를 읽는다.
	/// </summary>
	public static void LoadAll()
	{
		// LoadText is called first so the text table enters the same queue and is counted the same
		// way as the rest.
		LoadText();

		tableReaderProhibited		= new TableReaderProhibited();
		tableReaderMap				= new TableReaderMap();
		tableReaderLeague			= new TableReaderLeague();
		tableReaderChar				= new TableReaderChar();
		tableReaderSpawn			= new TableReaderSpawn();
		tableReaderGrowth			= new TableReaderGrowth();
		tableReaderMedal			= new TableReaderMedal();
		tableReaderRewardByWeight	= new TableReaderRewardByWeight();
		tableReaderWeekRanking		= new TableReaderWeekRanking();
		tableReaderMail				= new TableReaderMail();
		tableReaderItem				= new TableReaderItem();
		tableReaderSkill			= new TableReaderSkill();
		tableReaderBuff				= new TableReaderBuff();
		tableReaderPassive			= new TableReaderPassive();
		tableReaderTutorial			= new TableReaderTutorial();
		tableReaderBeginner			= new TableReaderBeginner();
		tableReaderAchieve			= new TableReaderAchieve();
		tableReaderSpecialEvent		= new TableReaderSpecialEvent();
		tableReaderStore			= new TableReaderStore();
		tableReaderGlobal			= new TableReaderGlobal();

		Load("prohibited",		tableReaderProhibited);
		Load("map",				tableReaderMap);
		Load("league",			tableReaderLeague);
		Load("character",		tableReaderChar);
		// The character and npc files feed one reader, so it receives two OnCompleted calls and
		// each one counts toward completedCount.
		Load("npc",				tableReaderChar);
		Load("spawn",			tableReaderSpawn);
		Load("growth",			tableReaderGrowth);
		Load("medal",			tableReaderMedal);
		Load("rewardbyweight",	tableReaderRewardByWeight);
		Load("weekranking",		tableReaderWeekRanking);
		Load("mail",			tableReaderMail);
		Load("item",			tableReaderItem);
		Load("skill",			tableReaderSkill);
		Load("buff",			tableReaderBuff);
		Load("passive",			tableReaderPassive);
		Load("tutorial",		tableReaderTutorial);
		Load("beginner",		tableReaderBeginner);
		Load("achieve",			tableReaderAchieve);
		Load("specialevent",	tableReaderSpecialEvent);
		Load("store",			tableReaderStore);
		Load("global",			tableReaderGlobal);
	}

	/// <summary>
	/// 테이블 데이터 파일을 읽는다.
	/// </summary>
	/// <param name="tableName">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="tableReader">
	/// A <see cref="TableReader"/>
	/// </param>
	static void Load(string tableName, TableReader tableReader)
	{
		// The count rises before the request starts, so completed is false until this table's
		// callback has run.
		queueCount++;
		Storage.Load(RscType.Table, RscPathType.Resources, tableName, OnCompleted, tableReader);
	}

	/// <summary>
	/// 읽기 완료 처리
	/// </summary>
	/// <param name="result">
	/// A <see cref="Storage.Result"/>
	/// </param>
	static void OnCompleted(Storage.Result result)
	{
		// customData carries the reader passed to Load. That is how one shared callback sends each
		// result to the reader that asked for it.
		TableReader tableReader = result.customData as TableReader;
		tableReader.OnCompleted(result);
		// The count rises after the reader has parsed its data, even when the parse failed. So
		// completed means every callback has run, not that every table is valid.
		completedCount++;
	}

	/// <summary>
	/// text 테이블의 내용을 얻어온다.(타입 맞지 않는건 방지하기 위해서 래핑)
	/// </summary>
	/// <param name="key">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.String"/>
	/// </returns>
	public static string GetText(string key)
	{
		// This throws if LoadText has not been called, because the reader is null until then.
		return tableReaderText.GetTable(key);
	}

	/// <summary>
	/// 텍스트에 금지어가 속에 있는 지 판단한다.
	/// </summary>
	/// <param name="text"></param>
	/// <returns></returns>
	public static bool HasProhibitedWord(string text)
	{
		return tableReaderProhibited.HasProhibitedWord(text);
	}

	public static string ChangeProhibitedWord(string text)
	{
		return tableReaderProhibited.ChangeProhibitedWord(text);
	}

	/// <summary>
	/// 맵 테이블을 가져옴
	/// </summary>
	/// <param name="id">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="TableMap"/>
	/// </returns>
	public static TableMap GetTableMap(int id)
	{
		return tableReaderMap.GetTable(id);
	}

	/// <summary>
	/// 리그 테이블을 가져옴
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public static TableLeague GetTableLeague(int id)
	{
		return tableReaderLeague.GetTable(id);
	}

	/// <summary>
	/// 캐릭터 테이블을 가져옴
	/// </summary>
	/// <param name="id">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="TableChar"/>
	/// </returns>
	public static TableChar GetTableChar(int id)
	{
		return tableReaderChar.GetTable(id);
	}

	/// <summary>
	/// 그룹 번호로 캐릭터 테이블 리스트를 가져옴
	/// </summary>
	/// <param name="group"></param>
	/// <returns></returns>
	public static List<TableChar> GetCharTableListByGroup(int group)
	{
		return tableReaderChar.GetListByGroup(group);
	}

	public static List<int> GetCharGroupList()
	{
		return tableReaderChar.GetGroupList();
	}

	/// <summary>
	/// 성장에 따른 발생 배열을 가져옴
	/// </summary>
	/// <param name="growthIndex">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="TableSpawn"/>
	/// </returns>
	public static List<TableSpawn> GetTableSpawn(int growthIndex)
	{
		return tableReaderSpawn.GetTable(growthIndex);
	}

	/// <summary>
	/// 무게에 따른 성장 패킷을 가져옴
	/// </summary>
	/// <param name="weight">
	/// A <see cref="System.Int64"/>
	/// </param>
	/// <returns>
	/// A <see cref="TableGrowth"/>
	/// </returns>
	public static TableGrowth GetTableGrowth(long weight)
	{
		return tableReaderGrowth.GetTable(weight);
	}

	/// <summary>
	/// 리그의 최고무게
	/// </summary>
	/// <param name="league"></param>
	/// <returns></returns>
	public static float GetLeagueMaxWeight(int league)
	{
 		return tableReaderGrowth.GetLeagueMaxWeight(league);
	}

	/// <summary>
	/// 최고 리그
	/// </summary>
	/// <returns></returns>
	public static int GetMaxLeague()
	{
		return tableReaderGrowth.maxLeague;
	}

	/// <summary>
	/// 킬메달 테이블을 가져온다.
	/// </summary>
	/// <param name="killCount">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="TableMedal"/>
	/// </returns>
	public static TableMedal GetTableMedal(int killCount)
	{
		return tableReaderMedal.GetTable(killCount);
	}

	/// <summary>
	/// 킬 메달 아이콘 이름을 가져온다.
	/// </summary>
	/// <param name="killCount">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.String"/>
	/// </returns>
	public static string GetMedalIconName(int killCount)
	{
		TableMedal tableMedal = GetTableMedal(killCount);
		if (tableMedal == null)
			return string.Empty;

		return tableMedal.Icon;
	}
	
	/// <summary>
	/// 보물 상자의 아이템 테이블을 가져온다.
	/// </summary>
	/// <param name="index">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="TableRewardByWeight"/>
	/// </returns>
	public static TableRewardByWeight GetTableRewardByWeight(int index)
	{
		return tableReaderRewardByWeight.GetTable(index);
	}
	
	/// <summary>
	/// 보상 테이블을 가져온다.
	/// </summary>
	/// <param name="weightType">
	/// A <see cref="WeightType"/>
	/// </param>
	/// <param name="stat"> -1 : all
	///						1 : total
	///						else : level</param>
	/// <param name="weight">
	/// A <see cref="System.Int64"/>
	/// </param>
	/// <returns>
	/// A <see cref="TableRewardByWeight"/>
	/// </returns>
	public static TableRewardByWeight GetTableRewardByWeight(WeightType weightType, int stat, float weight)
	{
		return tableReaderRewardByWeight.GetTable(weightType, stat, weight);
	}

	/// <summary>
	/// 주간 랭킹
	/// </summary>
	/// <param name="rank"></param>
	/// <returns></returns>
	public static TableWeekRanking GetTableWeekRanking(int rank)
	{
		return tableReaderWeekRanking.GetTable(rank);
	}

	/// <summary>
	/// 메일 제목
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public static string GetMailTitle(int index)
	{
		TableMail tableMail = tableReaderMail.GetTable(index);
		if (tableMail == null)
			return string.Empty;

		return GetText(tableMail.TitleTextKey);
	}

	/// <summary>
	/// 메일 내용
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public static string GetMailContent(int index)
	{
		TableMail tableMail = tableReaderMail.GetTable(index);
		if (tableMail == null)
			return string.Empty;

		return GetText(tableMail.ContentTextKey);
	}

	/// <summary>
	/// 보물 상자 아이템 테이블 가져오기
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public static TableItem GetTableItem(int index)
	{
		return tableReaderItem.GetTable(index);
	}

	/// <summary>
	/// 스킬 테이블 가져오기
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public static TableSkill GetTableSkill(int index)
	{
		return tableReaderSkill.GetTable(index);
	}

	/// <summary>
	/// 버프 테이블 가져오기
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public static TableBuff GetTableBuff(int index)
	{
		return tableReaderBuff.GetTable(index);
	}

	/// <summary>
	/// 패시비 테이블 가져오기
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public static TablePassive GetTablePassive(int index)
	{
		return tableReaderPassive.GetTable(index);
	}

	public static List<TableTutorial> GetTableTutorial(TutKind kind)
	{
		return tableReaderTutorial.GetTable(kind);
	}

	/// <summary>
	/// 조건에 맞는 튜토리얼 정보 가져오기
	/// </summary>
	/// <returns></returns>
	public static TableTutorial FindTableTutorial(TutKind kind, long param1 = 0, long param2 = 0, long param3 = 0)
	{
		List<TableTutorial> tblTutorials = GetTableTutorial(kind);
		if (tblTutorials == null || tblTutorials.Count <= 0)
			return null;

		TableTutorial tblTutorial = null;
		// GotWeight returns the first row whose Data is greater than param1 (the old weight) and
		// no greater than param2 (the new weight). That is the first threshold crossed by this
		// gain.
		if (kind == TutKind.GotWeight)
		{
			for (int i = 0; i < tblTutorials.Count; ++i)
			{
				if (param1 >= tblTutorials[i].Data)
					continue;

				if (param2 < tblTutorials[i].Data)
					continue;

				tblTutorial = tblTutorials[i];
				break;
			}
		}
		else if (kind == TutKind.WeightRecord)
		{
			// The weights are turned into percent of param3. For example, 30/200 gives 15 and
			// 50/200 gives 25, so a row with Data 20 matches. If param3 is 0 the result is
			// infinity or NaN, and no row matches.
			float prevWeight	= (float)param1 / (float)param3 * 100;
			float nowWeight		= (float)param2 / (float)param3 * 100;
			for (int i = 0; i < tblTutorials.Count; ++i)
			{
				if (!(prevWeight < tblTutorials[i].Data))
					continue;

				if (nowWeight < tblTutorials[i].Data)
					continue;

				tblTutorial = tblTutorials[i];
				break;
			}
		}
		else
		{
			// Every other kind uses only the first row of its list.
			tblTutorial = tblTutorials[0];
		}

		return tblTutorial;
	}

	/// <summary>
	/// 튜토리얼 사용 여부
	/// </summary>
	/// <param name="kind"></param>
	/// <param name="param1"></param>
	/// <param name="param2"></param>
	/// <param name="param3"></param>
	/// <returns></returns>
	public static bool CanUseTutorial(TutKind kind, long param1 = 0, long param2 = 0, long param3 = 0)
	{
		TableTutorial tblTutorial = FindTableTutorial(kind, param1, param2, param3);
		if (tblTutorial == null)
			return false;

		// 레벨 체크
		if (tblTutorial.LevelMin > AccountInfo.pawnInfo.level)
			return false;
		if (tblTutorial.LevelMax < AccountInfo.pawnInfo.level)
			return false;

		// 조건 체크
		switch (kind)
		{
		// 둥지 내 복귀 사용
		case TutKind.UseNest:
			if (AccountInfo.battleType == BattleType.Peace)
				return false;

			if (AccountInfo.battleType == BattleType.Drain)
				return false;
			break;

		// 리벤지 제안
		case TutKind.Revenge:
			if (!AccountInfo.hasDead)
				return false;
			break;

		// 행동력 게이지
		case TutKind.GaugeStat:
			if (param1 < tblTutorial.Data)
				return false;

			// The gauge values are percentages, so any value above 100 is rejected.
			if (param1 > 100)
				return false;
			break;

		// 황금 게이지
		case TutKind.GaugeGold:
			if (param1 < tblTutorial.Data)
				return false;

			if (param1 > 100)
				return false;
			break;

		case TutKind.GotStatTooltip:
			if (!AccountInfo.hasStatReward)
				return false;
			break;

		// 입장 제한 맵 진입 시
		case TutKind.EnteredDrain:
			TableMap tblMap = TableManager.GetTableMap((int)param1);
			if (tblMap == null)
				return false;

			if (tblMap.Type != (int)MapType.Free)
				return false;
			break;

		// 주간 랭킹
		case TutKind.WeightRanking:
			if (param1 < tblTutorial.Data)	// 보상등급 실패
				return false;
			// This returns directly, so the WeightRanking tooltip is skipped once the local flag
			// marks it as done.
			return !LocalInfo.doneTooltipWeightRanking;

		// 리그 게이지
		case TutKind.GauageLeagueUp:
			if (param1 < tblTutorial.Data)	// 진행률 실패
				return false;

			// At the top league there is no next league, so the league-up gauge hint is not
			// offered.
			if (AccountInfo.pawnInfo.league == TableManager.GetMaxLeague())	// 최고리그
				return false;
			break;

		// 리그 승급
		case TutKind.LeagueUp:
			if (!AccountInfo.hasLeagueUp)
				return false;

			// Data holds the league the player was in before the promotion, so each row only fires
			// for its own step.
			if (AccountInfo.pawnInfo.league != tblTutorial.Data)	// 승급전 리그가 다르다.
				return false;
			break;

		// 게임 최초 시작
		case TutKind.GameStart:
			if (!LocalInfo.gameFirstStart)
				return false;
			break;
		}
		return true;
	}

	/// <summary>
	/// 비기너 퀘스트 테이블 가져오기
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public static TableBeginner GetTableBeginner(int index)
	{
		return tableReaderBeginner.GetTable(index);
	}

	public static TableAchieve GetTableAchieve(int index)
	{
		return tableReaderAchieve.GetTable(index);
	}


	public static TableSpecialEvent GetTableSpecialEvent(int index)
	{
		return tableReaderSpecialEvent.GetTable(index);
	}

	/// <summary>
	/// 몸무게에 해당하는 리그를 구한다.
	/// </summary>
	/// <param name="weight"></param>
	/// <returns></returns>
	public static int GetLeague(long weight)
	{
		TableGrowth tableGrowth = GetTableGrowth(weight);
		if (tableGrowth == null)
			return 1;

		return tableGrowth.League;
	}

	public static TableStore GetTableStore(string itemID)
	{
		return tableReaderStore.GetTable(itemID);
	}

	public static TableStore GetTableStoreByProduct(string productID)
	{
		return tableReaderStore.GetTableByProduct(productID);
	}

	#endregion

	#region language
	public static string	MakeFilenameByLanguage(string filename, SystemLanguage language)
	{
		//디폴트는 en이 들어가지 않는다.
		switch (language)
		{
		case SystemLanguage.Korean:		filename += "-ko";	break;
		case SystemLanguage.Chinese:	filename += "-ch";	break;
		case SystemLanguage.Japanese:	filename += "-jp";	break;
		}

		return filename;
	}

	/// <summary>
	/// 언어에 따른 리소스 파일을 내용을 가져온다.
	/// </summary>
	/// <param name="pathFilename"></param>
	/// <returns></returns>
	public static string	GetTextFull(string pathFilename)
	{
		string filename = MakeFilenameByLanguage(pathFilename, LocalInfo.language);
		// Try the localized file first, then fall back to the English file.
		UnityEngine.Object rsc = Resources.Load(filename);
		if (rsc == null)
		{
			//리소스가 없다면 디폴트(en)값으로 시도한다.
			filename	= MakeFilenameByLanguage(pathFilename, SystemLanguage.English);
			rsc = Resources.Load(filename);
			if (rsc == null)
				return string.Empty;
		}
		
		TextAsset textAsset = rsc as TextAsset;
		if (textAsset == null)
			return string.Empty;

		// The bytes are decoded as UTF-8.
		return Encoding.UTF8.GetString(textAsset.bytes);
	}
	#endregion

} // class TableManager
