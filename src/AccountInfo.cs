/*
 * Holds the signed-in player's account, social, guild, mail, item and timing state in one static
 * class, so every scene reads and writes the same values without passing objects around. Server
 * replies fill the fields, and helpers derive answers from them: server-clock time, passive
 * upgrade costs, friend-ranking order, notice rotation, mail and item checks. InitAccountInfo
 * clears login data, InitInstanceData clears per-session social and map data, and InitInvadeInfo
 * clears invasion data, so each can be reset on its own. The plain data classes below carry server
 * records, and SetFishInfo groups owned TableChar rows by Group to pick each group's best one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 유저가 계속 유지해야할 데이터를 관리한다.
// ServerInfo와는 다르게 static으로 구성하자.
public static class AccountInfo
{
	public static PawnInfo pawnInfo = new PawnInfo();
	public static List<WeightRankInfo> realtimeRankInfos = new List<WeightRankInfo>();
	public static List<WeightRankInfo> weekRankInfos = new List<WeightRankInfo>();
	public static List<RevengeInfo> revengeInfos = new List<RevengeInfo>();
	public static int weekRank = 0;
	
	public static List<MailInfo> mailInfos = new List<MailInfo>();
	
	public static List<FriendInfo> invitableFriends = new List<FriendInfo>();
	/// <summary>
	/// invitableFriends_LastIndex, _TotalCount, _Reading and isDoneInvitableFriendsGetting track
	/// paged loading of invitableFriends, and InitInstanceData resets all of them together with the
	/// list.
	/// </summary>
	public static int invitableFriends_LastIndex = 0;
	
	public static int invitableFriends_TotalCount = 0;
	public static bool invitableFriends_Reading = false;
	public static bool isDoneInvitableFriendsGetting = false;
	
	public static string requestInviteUUID = string.Empty;
	
	public static List<FriendRankingInfo> friendRankings = new List<FriendRankingInfo>();
	public static Dictionary<string, FriendInfo> friendRankingsTmp = new Dictionary<string, FriendInfo>();
	public static int playerFriendRanking = 0;
	public static bool showFriendRankingUI = false;
	public static float lastReqFriendRanking = -120f;
	public static bool isLoadingFriendRanking = false;
	
	public static string requestBoastUniqueID = string.Empty;
	public static bool updateMeForFriendRanking = false;
	
	public static GuildInfo guildInfo = new GuildInfo();
	public static GuildChat guildChat = new GuildChat();
	public static List<GuildListInfo> guildLists = new List<GuildListInfo>();
	
	public static List<ItemEntity> useItems = new List<ItemEntity>();
	public static bool useItemPaid = false;
	public static bool gotoStation = false;
	public static bool rankWeekReset = false;
	
	public static bool createdNewChar { get; set; }
	
	/// <summary>
	/// These three forward to LocalInfo and have no storage here, so assigning them, including the
	/// clears in InitAccountInfo, changes LocalInfo's values.
	/// </summary>
	public static string uniqueID { get{return LocalInfo.uniqueID;} set{LocalInfo.uniqueID=value;} }
	public static string nickname { get{return LocalInfo.nickname;} set{LocalInfo.nickname=value;} }
	public static string deviceID { get{return LocalInfo.deviceID;} set{LocalInfo.deviceID=value;} }
	
	public static string channelId { get; set; }
	public static string uid { get; set; }
	public static EmaLoginInfo emaLoginInfo { get; set; } = new EmaLoginInfo();
	
	public static bool tmpKakaoTryingLogin { get; set; }
	public static string tmpKakaoNickname { get; set; }
	public static string tmpKakaoThumbnailImage { get; set; }
	public static bool tmpKakaoMsgBlocked { get; set; }
	public static string tmpKakaoServiceUserId { get; set; }
	
	public static string serverID { get; set; }
	
	public static bool mapEntered { get; set; } // 맵에 들어가면 true, 상점, 업적 보러 들어가도 true, 중착륙으로 다시 입장하면 false
	public static BattleType battleType { get; set; } // 이전 침공 정보. 어느맵으로 가는지는 surfing 쪽에서 이미 정한다. 여기선 gotoMapScene만.
	public static DateTime battleEndTime { get; set; } // 침공 끝나는 시간.
	
	public static DateTime serverTime { get; set; } // announce state에서 갱신한다. 현재 서버 시간
	public static TimeSpan serverTimeGap { get; set; } // 클라 시간과 서버 시간의 차이
	
	public static Vector3 initialPos { get; set; } // announce state에서 받아온 initialpos
	public static Quaternion initialRot { get; set; } // announce state에서 받아온 initialrot
	
	public static int mapIndex { get; set; } // state announce에서 받아온 위치
	
	// 이미 select나 login에서 전달 받은 물리량
	public static int gold { get; set; }
	public static int myRank { get; set; } // 골드 일일 랭킹
	
	public static List<int> playerFishes { get; set; }
	public static Dictionary<int, AchieveInfo> achieves { get; set; }
	public static int rewardEarnWeightIndex { get; set; } // 일일 골드 몸무게 달성 보상 인덱스.
	
	public static int kakaoFriendInviteCount { get; set; } // 카카오 친구 초대  횟수
	public static Dictionary<string, DateTime> kakaoFriendInvites { get; set; } // 서버 키 => 선물 보낸 시간
	
	public static ReviewState reviewState { get; set; } // 리뷰를 했는지 기록
	public static Dictionary<int, int> items { get; set; } // 아이템 = 개수
	
	public static bool hasReward { get; set; }
	public static int rewardLevel	{ get; set; }
	public static long rewardCurWeight { get; set; }
	public static int rewardStat { get; set; }
	public static int accumulateGold { get; set; }
	public static int accumulateStat { get; set; }
	
	public static int beforeFriendRank { get; set; }
	public static int beginFriendRank { get; set; }
	public static int rewardFriendGold { get; set; }
	
	public static long beforeWeightMax { get; set; }
	public static long beginWeightMax { get; set; }
	public static int rewardWeightMaxGold { get; set; }
	
	public static bool hasDead { get; set; }
	public static bool hasStatReward { get; set; }
	
	public static bool createdUser { get; set; } // 아래 접속시 처음 만든 사용자
	public static bool dead { get; set; } // 사망하면 true임. 보상을 받지 않았어도 사망하면 true임.
	
	public static bool hasLeagueUpDirection { get; set; } // 리그 업 연출
	
	public static bool hasLeagueUp { get; set; } // 리그 업 여부 서버에서 이동 전송.
	public static bool hasInvadeInfo { get; set; } // 침공 정보 여부. 침공 종료되어도 유지.
	public static BattleType invadeType { get; set; }
	public static string targetUniqueID { get; set; }
	
	public static bool hasAchieveProgress { get; set; } // 업적 하나라도 진행중인거 있는지 여부
	public static bool hasAchieveCanReward { get; set; } // 업적 하나라도 보상 가능한거 있는지 여부
	
	public static int setFishIndexByAchieve { get; set; }
	
	public static int attendanceCount { get; set; }
	public static int attendanceReward { get; set; }
	public static DateTime attendanceBegin { get; set; }
	public static DateTime attendanceEnd { get; set; }
	public static List<int> attendanceRewards { get; set; }
	public static bool hasAttendanceReward { get; set; }
	
	public static List<SpecialEventInfo> specialEvents { get; set; }
	
	public static bool hasBump { get; set; }
	public static bool gotEventReward { get; set; }
	
	public static bool isNotFirstLogin { get; set; }
	
	public static GameNoticeInfo gameNoticeInfo { get; set; }
	public static bool gameNotifyOff { get; set; }
	public static bool hasFirstBuy { get; set; }
	
	/// <summary>
	/// Clears only login-related values. Gold, items, rankings and other account data stay as they
	/// are. Because nickname and deviceID forward to LocalInfo, LocalInfo is cleared too.
	/// </summary>
	public static void InitAccountInfo()
	{
		// 서버에서 받는 데이터는 접속 정보에 남겨 놓지 않는다.
		uid = string.Empty;
		emaLoginInfo = new EmaLoginInfo();
		tmpKakaoNickname = string.Empty;
		tmpKakaoThumbnailImage = string.Empty;
		tmpKakaoServiceUserId = string.Empty;
		serverID = string.Empty;
		deviceID = string.Empty;
		nickname = string.Empty;
		isNotFirstLogin = false;
		hasAttendanceReward = false;
	}
	
	/// <summary>
	/// Resets per-session lists and flags so a new connection starts with no stale friend, invite
	/// or map state. battleType returns to Peace and mapIndex to 0.
	/// </summary>
	public static void InitInstanceData()
	{
		friendRankings.Clear();
		friendRankingsTmp.Clear();
		invitableFriends.Clear();
		invitableFriends_LastIndex = 0;
		invitableFriends_Reading = false;
		invitableFriends_TotalCount = 0;
		isDoneInvitableFriendsGetting = false;
		requestInviteUUID = string.Empty;
		requestBoastUniqueID = string.Empty;
		
		serverID = string.Empty;
		
		mapEntered = false;
		battleType = BattleType.Peace;
		
		mapIndex = 0;
	}
	
	/// <summary>
	/// Invasion data is kept across battle ends (see hasInvadeInfo) and is cleared only when this
	/// is called.
	/// </summary>
	public static void InitInvadeInfo()
	{
		hasInvadeInfo = false;
		invadeType = BattleType.Peace;
		targetUniqueID = string.Empty;
	}
	
	/// <summary>
	/// Stores the offset between server and local clocks so ServerNow can be computed later without
	/// a new server reply. Example: server 12:00:10 and local 12:00:00 give a gap of +10 s; at
	/// local 12:00:05, ServerNow returns 12:00:15.
	/// </summary>
	public static void SetServerTime(DateTime serverTime)
	{
		AccountInfo.serverTime = serverTime;
		serverTimeGap = serverTime - DateTime.Now;
	}
	
	/// <summary>
	/// Local clock shifted by the gap from the last SetServerTime. Before any call the gap is zero,
	/// so it equals DateTime.Now.
	/// </summary>
	public static DateTime ServerNow
	{
	    get { return DateTime.Now.Add(AccountInfo.serverTimeGap); }
	}
	/// <summary>
	/// Milliseconds from the Unix epoch to ServerNow, measured on the server clock. The epoch is
	/// built with unspecified kind, and ToLocalTime treats that as UTC, so it lines up with the
	/// local-time ServerNow.
	/// </summary>
	public static double ServerNowMilli
	{
	    get 
        {
            DateTime Jan1970 = new DateTime(1970, 1, 1).ToLocalTime();
            TimeSpan javaSpan = ServerNow.Subtract(Jan1970); // 1/1/1970
            return javaSpan.TotalMilliseconds; 
	    }
	}
	
	/// <summary>
	/// Seconds left until a server-time instant, as a float. The result is negative once the
	/// instant has passed. Example: an end 90 s after ServerNow gives 90f.
	/// </summary>
	public static float CalcPeriod(DateTime endServerTime)
	{
		return (float)(endServerTime - ServerNow).TotalMilliseconds * 0.001f;
	}
	
	/// <summary>
	/// Subtracts the age of a server timestamp from Defines.interpolationDelay. Example: a packet
	/// stamped 0.05 s before ServerNow yields interpolationDelay − 0.05. Old packets can give a
	/// negative result.
	/// </summary>
	public static float CalcInterpolateDuration(DateTime time)
	{
		var gap = ServerNow - time;
		return Defines.interpolationDelay - (float)gap.TotalMilliseconds * 0.001f;
	}

	/// <summary>
	/// IncStatPoint raises statTotal and statLeftPoint together, so they differ only after points
	/// have been spent.
	/// </summary>
	public static bool HasPointUsed()
	{
		return pawnInfo.statLeftPoint != pawnInfo.statTotal;
	}
	
	/// <summary>
	/// The Kakao and Ema login types need only a uid. Any other type needs nickname, deviceID and
	/// uniqueID, all held in LocalInfo.
	/// </summary>
	public static bool HasLoginInfo()
	{
		if(Defines.loginType == LoginType.Kakao)
		{
			if(string.IsNullOrEmpty(uid))
				return false;
		}
		else if(Defines.loginType == LoginType.Ema)
		{
			if(string.IsNullOrEmpty(uid))
				return false;
		}
		else
		{
			if(string.IsNullOrEmpty(nickname))
				return false;
			
			if(string.IsNullOrEmpty(deviceID))
				return false;
			
			if(string.IsNullOrEmpty(uniqueID))
				return false;
		}
		
		return true;
	}
	
	public static bool HasFish(int charTableIndex)
	{
		return playerFishes.Contains(charTableIndex);
	}
	
	/// <summary>
	/// A passive not yet in pawnInfo.passives can always be raised, and no cost is checked.
	/// Otherwise the cost for the next level is UseCounts[level + 1], in stat points or gold
	/// depending on ConsumeType. Example: level 2, MaxLevel 5, Point type needs statLeftPoint ≥
	/// UseCounts[3]. Other consume types pass after the max-level check alone.
	/// </summary>
	public static bool CanPassiveUp(int passiveIndex)
	{
		TablePassive tablePassive = TableManager.GetTablePassive(passiveIndex);
		if(tablePassive == null)
			return false;
		
		if(!pawnInfo.passives.ContainsKey(passiveIndex))
			return true;
		
		int passiveLevel = pawnInfo.passives[passiveIndex];
		if(passiveLevel >= tablePassive.MaxLevel)
			return false;
		
		if(tablePassive.ConsumeType == (int)ConsumeType.Point)
		{
			if(pawnInfo.statLeftPoint < tablePassive.UseCounts[passiveLevel + 1])
				return false;
		}
		else if(tablePassive.ConsumeType == (int)ConsumeType.Gold)
		{
			if(gold < tablePassive.UseCounts[passiveLevel + 1])
				return false;
		}
		
		return true;
	}
	
	public static int GetPassiveLevel(int passiveIndex)
	{
		if(!pawnInfo.passives.ContainsKey(passiveIndex))
			return 0;
		
		return pawnInfo.passives[passiveIndex];
	}
	
	/// <summary>
	/// Linear scaling: Increase × level. An unlearned passive or a missing table row gives 0.
	/// </summary>
	public static float GetPassiveValue(int passiveIndex)
	{
		int passiveLevel = GetPassiveLevel(passiveIndex);
		if(passiveLevel == 0)
			return 0f;

		TablePassive tablePassive = TableManager.GetTablePassive(passiveIndex);
		if(tablePassive == null)
			return 0f;
		
		return tablePassive.Increase * passiveLevel;
	}
	
	/// <summary>
	/// Base weight of the current character plus the default-weight passive bonus. Convert.ToInt64
	/// rounds the float to the nearest integer, with halves going to the even value.
	/// </summary>
	public static long GetDefaultWeight()
	{
		long weight = pawnInfo.tblChar.Weight;
		weight += Convert.ToInt64(AccountInfo.GetPassiveValue(Defines.passiveDefaultWeightInc));
		return weight;
	}
	
	/// <summary>
	/// Recomputes both flags from achieves. Completed entries, entries without a table row and
	/// League-type achievements are ignored. Any remaining entry sets hasAchieveProgress. The loop
	/// stops at the first canReward entry, because both flags are settled by then.
	/// </summary>
	public static void RefreshAchieveState()
	{
		hasAchieveProgress = false;
		hasAchieveCanReward = false;
		
		foreach(AchieveInfo achieveInfo in achieves.Values)
		{
			if(achieveInfo.state == AchieveState.completed)
				continue;
			
			if(achieveInfo.tblAchieve == null)
				continue;
			
			if(achieveInfo.tblAchieve.AchieveType == (int)AchieveType.League)
				continue;
			
			hasAchieveProgress = true;
			
			if(achieveInfo.state == AchieveState.canReward)
			{
				hasAchieveCanReward = true;
				break;
			}
		}
	}
	
	/// <summary>
	/// A negative count subtracts gold. Only gains can trigger the GotGold tutorial notice, and the
	/// amount is passed along.
	/// </summary>
	public static void IncGold(int count)
	{
		gold += count;
		
		if(count > 0)
		{
			if(TableManager.CanUseTutorial(TutKind.GotGold, 0, 0, 0))
			{
				UIManager.ShowTutorialNotice(TutKind.GotGold, count);
			}
		}
	}
	
	/// <summary>
	/// Raises the total and the unspent points by the same amount, so the spent amount (total −
	/// left) is unchanged.
	/// </summary>
	public static void IncStatPoint(int count)
	{
		pawnInfo.statTotal += count;
		pawnInfo.statLeftPoint += count;
		
		if(count > 0)
		{
			if(TableManager.CanUseTutorial(TutKind.GotStatPoint, 0, 0, 0))
			{
				UIManager.ShowTutorialNotice(TutKind.GotStatPoint);
			}
		}
	}
	
	/// <summary>
	/// Writes the current session's uid and tmpKakao fields into the player's own friend-ranking
	/// row, found by uniqueID. Nothing happens when the player has no row.
	/// </summary>
	public static void RefreshFriendRankingMe()
	{
		for(int i = 0; i < AccountInfo.friendRankings.Count; i++)
		{
			if(AccountInfo.uniqueID != AccountInfo.friendRankings[i].uniqueID)
				continue;

			AccountInfo.friendRankings[i].friendInfo.id = AccountInfo.uid;
			AccountInfo.friendRankings[i].friendInfo.nickname = AccountInfo.tmpKakaoNickname;
			AccountInfo.friendRankings[i].friendInfo.thumbnailImage = AccountInfo.tmpKakaoThumbnailImage;
			AccountInfo.friendRankings[i].friendInfo.isAllowedMsg = AccountInfo.tmpKakaoMsgBlocked;
			break;
		}
	}
	
	/// <summary>
	/// Updates only the player's own weightStack, then re-sorts so GetCurrentFriendRanking reflects
	/// the new value.
	/// </summary>
	public static void RefreshFriendRanking(long weightStack)
	{
		for(int i = 0; i < AccountInfo.friendRankings.Count; i++)
		{
			if(AccountInfo.uniqueID != AccountInfo.friendRankings[i].uniqueID)
				continue;
			
			AccountInfo.friendRankings[i].weightStack = weightStack;
			break;
		}
		
		SortFriendRanking();
	}
	
	/// <summary>
	/// Sorts in descending weightStack order. Example: stacks 5, 20, 12 become 20, 12, 5. List.Sort
	/// is unstable, so ties may swap.
	/// </summary>
	public static void SortFriendRanking()
	{
		AccountInfo.friendRankings.Sort((x, y) => x.weightStack == y.weightStack ? 0 : (x.weightStack > y.weightStack ? -1 : 1) );
	}
	
	/// <summary>
	/// 1-based position of the player's row. When the player has no row the result is Count + 1;
	/// with 3 rows that is 4. Call SortFriendRanking first so the position is meaningful.
	/// </summary>
	public static int GetCurrentFriendRanking()
	{
		int ret = friendRankings.Count + 1;
		for(int i = 0; i < friendRankings.Count; i++)
		{
			if(AccountInfo.uniqueID != friendRankings[i].uniqueID)
				continue;

			ret = i + 1;
			break;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Matches on any friendRankings row, so the player's own uniqueID also counts when the player
	/// has a row.
	/// </summary>
	public static bool IsFriend(string uniqueID)
	{
		if(friendRankings.Find(item => item.uniqueID == uniqueID) != null)
			return true;
		
		return false;
	}
	
	public static bool CanInputEventCode()
	{
		if(gotEventReward == true)
			return false;	// 이벤트 보상을 받았으면 코드 입력 불가
		
		return true;
	}
	
	public static SpecialEventInfo GetSpecialEvent(SpecialEventType eventType)
	{
		for(int i = 0; i < specialEvents.Count; i++)
		{
			if(specialEvents[i].tblSpecialEvent.SpecialEventType == eventType)
				return specialEvents[i];
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the next notice after current, or the first one when current is null. Only entries
	/// with a non-empty Image that LocalInfo does not hide are eligible. current itself is never
	/// returned. There is no wrap-around: past the last entry, or when current is not in the list,
	/// the result is null.
	/// </summary>
	public static SpecialEventInfo GetNextNotice(SpecialEventInfo current)
	{
		if(specialEvents == null || specialEvents.Count <= 0)
			return null;
		
		bool returnNext = (current == null) ? true : false;
		for(int i = 0; i < specialEvents.Count; i++)
		{
			if(returnNext == false)
			{
				if(specialEvents[i] != current)
					continue;
				
				returnNext = true;
			}
			else
			{
				if(string.IsNullOrEmpty(specialEvents[i].tblSpecialEvent.Image) == true)
					continue;
				
				if(LocalInfo.ShouldHideNotice(specialEvents[i].index) == true)
					continue;
				
				return specialEvents[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Mail counts as new while it is unread or its reward is not yet taken.
	/// </summary>
	public static bool hasNewMail()
	{
		for(int i = 0; i < mailInfos.Count; ++i)
		{
			if(mailInfos[i].read == false)
				return true;
			
			if(mailInfos[i].got == false)
				return true;
		}
		
		return false;
	}
	
	public static MailInfo FindMail(string key)
	{
		return mailInfos.Find(delegate(MailInfo value) { return value.key == key; });
	}
	
	/// <summary>
	/// Removes the first mail with the key. An unknown key does nothing.
	/// </summary>
	public static void DeleteMail(string key)
	{
		MailInfo mail = FindMail(key);
		if(mail == null)
			return;
		
		mailInfos.Remove(mail);
	}
	
	public static List<string> lifeTimeItems { get; set; }

	/// <summary>
	/// Null entries are skipped. The match uses string.CompareTo equality, which compares with the
	/// current culture.
	/// </summary>
	public static bool hasLifeTimeItem(string productID)
	{
		for(int i = 0; i < lifeTimeItems.Count; i++)
		{
			if(lifeTimeItems[i] == null)
				continue;
			
			if(lifeTimeItems[i].CompareTo(productID)==0)
			
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Indices ≤ 0 and indices missing from the item table are ignored. A new index starts at
	/// count.
	/// </summary>
	public static void IncItemCount(int itemIndex, int count)
	{
		if(itemIndex <= 0)
			return;
		
		if(TableManager.GetTableItem(itemIndex) == null)
			return;
		
		if(items.ContainsKey(itemIndex) == true)
			items[itemIndex] += count;
		else
			items[itemIndex] = count;
	}

	/// <summary>
	/// Mirrors IncItemCount. An index not yet held is stored as -count, so stored counts can drop
	/// below zero. HasItem treats zero or less as not owned.
	/// </summary>
	public static void DecItemCount(int itemIndex, int count)
	{
		if(itemIndex <= 0)
			return;

		if(TableManager.GetTableItem(itemIndex) == null)
			return;
		
		if(items.ContainsKey(itemIndex) == true)
			items[itemIndex] -= count;
		else
			items[itemIndex] = -count;
	}
	
	/// <summary>
	/// Owned only when a stored count is above zero.
	/// </summary>
	public static bool HasItem(int itemIndex)
	{
		if(items.ContainsKey(itemIndex) == false)
			return false;
		
		return items[itemIndex] > 0;
	}
	
	public static bool isMovingToPortal { get; set; }
	public static bool pauseAutoMove { get; set; }
	
	public static RankingState rankingState { get; set; }
	public static int gm { get; set; }
	public static int killCount { get; set; }
}

/// <summary>
/// Role fields are all strings, including roleLevel.
/// </summary>
public class EmaGameRole
{
	public string roleId;
	public string roleName;
	public string roleLevel;
	public string zoneId;
	public string zoneName;
	public string dataType;
	public string ext;
}

public class EmaLoginInfo
{
	public bool islogin = false;
	public string session;
	public string sign;
	public string uid;
	public string account;
	public string name;
	public string avatar;
}

public class WeightRankInfo
{
	public string uniqueID; // 서버에서 부여.
	public string nickname;
	public long weight; // 몸무게
	public int charTableIndex; // 낚시
	public int killCount;
}

/// <summary>
/// A player record with a date, league and logout flag.
/// </summary>
public class RevengeInfo
{
	public string uniqueID;
	public string nickname;
	public DateTime date;
	public int league;
	public bool logout;
}

public class MailReward
{
	public RewardType type;
	public int value;
	public int count;
}

/// <summary>
/// gold, fish and rank sit beside the rewards list. GetFishReward searches only the list.
/// </summary>
public class MailInfo
{
	public string key;
	public MailType mailType;
	public string title;
	public string content;
	public DateTime date;
	public int gold;
	public int fish;
	public int rank;
	public List<MailReward> rewards = new List<MailReward>();
	public bool read;
	public bool got;
	
	/// <summary>
	/// First reward of type Fish in the list, or null if there is none.
	/// </summary>
	public MailReward GetFishReward()
	{
		for(int i = 0; i < rewards.Count; ++i)
		{
			if(rewards[i].type == RewardType.Fish)
				return rewards[i];
		}
		
		return null;
	}
}

public class FriendInfo
{
	public string id;
	public string uuid;
	public string nickname;
	public string thumbnailImage;
	public string talkOs;
	public bool isAllowedMsg;
}

/// <summary>
/// friendInfo holds profile data. RefreshFriendRankingMe fills it for the player's own row.
/// weightStack is the sort key used by SortFriendRanking.
/// </summary>
public class FriendRankingInfo
{
	public FriendInfo friendInfo;
	public string uniqueID;
	public string nickname;
	public long weight;
	public long weightStack;
	public int charTableIndex;
	public bool login;
	public bool boast;
}

/// <summary>
/// The setters are protected, so Set is the only public way to change an entry. tblAchieve becomes
/// null when TableManager has no row for the index, and RefreshAchieveState skips such entries.
/// </summary>
public class AchieveInfo
{
	public int index { get; protected set; }
	public AchieveState state { get; protected set; }
	public TableAchieve tblAchieve { get; protected set; }
	
	public void Set(int index, AchieveState state)
	{
		this.index = index;
		this.state = state;
		this.tblAchieve = TableManager.GetTableAchieve(index);
	}
}

/// <summary>
/// Collects owned TableChar rows keyed by Group, so several rows can share one group.
/// </summary>
public class SetFishInfo
{
	MultiSortedDictionary<int, TableChar> multiGroup = new MultiSortedDictionary<int, TableChar>();
	
	public void Add(TableChar tblChar)
	{
		multiGroup.Add(tblChar.Group, tblChar);
	}
	
	// 각 종류별로 가장 높은 등급의 낚시템 목록을 돌려준다.
	// 핸드폰에 보여줄때만 사용한다.
	public List<TableChar> GetTopFishes()
	{
		List<TableChar> ret = new List<TableChar>();
		foreach(int group in multiGroup.keys)
		{
			List<TableChar> list = multiGroup[group];
			TableChar top = FindTop(list);
			if(top == null)
				continue;
			
			if(IsCompletedSet(group, list))
				top = FindMaxGradeCharFromTable(group);
			
			ret.Add(top);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Looks up the character's group and scans for the highest Grade without sorting. On equal
	/// grades the earlier row is kept. The null and empty checks cover a group with nothing stored.
	/// </summary>
	public TableChar GetTopFish(int charIndex)
	{
		TableChar tblChar = TableManager.GetTableChar(charIndex);
		if(tblChar == null)
			return null;
		
		List<TableChar> list = multiGroup[tblChar.Group];
		if(list == null)
			return null;
		
		if(list.Count <= 0)
			return null;
		
		TableChar ret = list[0];
		for(int i = 1; i < list.Count; ++i)
		{
			if(ret.Grade < list[i].Grade)
				ret = list[i];
		}
		
		return ret;
	}
	
	public bool IsCompletedSet(int group)
	{
		List<TableChar> list = multiGroup[group];
		if(list == null)
			return false;
		
		return IsCompletedSet(group, list);
	}
	
	/// <summary>
	/// Sorts the given list ascending by Grade, reordering the caller's list, and returns the last,
	/// highest-grade row.
	/// </summary>
	public TableChar FindTop(List<TableChar> list)
	{
		if(list == null || list.Count <= 0)
			return null;

		list.Sort((a, b) => a.Grade<b.Grade ? -1 : 1);
		return list[list.Count - 1];
	}
	
	/// <summary>
	/// A set is complete when every table row in the group below Defines.charMaxGrade appears in
	/// target, matched by Index. The max-grade row itself is not required.
	/// </summary>
	public bool IsCompletedSet(int group, List<TableChar> target)
	{
		List<TableChar> fromTable = TableManager.GetCharTableListByGroup(group);
		TableChar tblChar = null;
		for(int i = 0; i < fromTable.Count; ++i)
		{
			tblChar = fromTable[i];
			if(tblChar.Grade == Defines.charMaxGrade)
				continue;
			
			if(target.Find( x => x.Index == tblChar.Index) == null)
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// First row in the group's table list whose Grade equals Defines.charMaxGrade, or null.
	/// </summary>
	public TableChar FindMaxGradeCharFromTable(int group)
	{
		List<TableChar> fromTable = TableManager.GetCharTableListByGroup(group);
		if(fromTable == null)
			return null;
		
		TableChar tblChar = null;
		for(int i = 0; i < fromTable.Count; ++i)
		{
			tblChar = fromTable[i];
			if(tblChar.Grade == Defines.charMaxGrade)
				return tblChar;
		}
		
		return null;
	}
}

public class SpecialEventInfo
{
	public int index;
	public TableSpecialEvent tblSpecialEvent;
}

public class GuildListInfo
{
	public string id;
	public string name;
	public GuildAccessType access;
	public int count;
	public DateTime rd;
}

public class GuildInfo
{
	public string gid;
	public string rgid;
	public string name;
	public string notice;
	public GuildAccessType access;
	public DateTime rd;
	
	public List<GuildMember> members = new List<GuildMember>();
	public List<GuildReserved> reserved = new List<GuildReserved>();

	/// <summary>
	/// The player's role in this guild, found by matching uid against AccountInfo.uniqueID. A
	/// non-member gets the enum value 0.
	/// </summary>
	public GuildAuthType auth
	{
		get
		{
			GuildMember member = members.Find(obj => obj.uid == AccountInfo.uniqueID);
			return (member == null) ? 0 : member.auth;
		}
	}
	
	/// <summary>
	/// rd is not cleared here.
	/// </summary>
	public void Reset()
	{
		gid = string.Empty;
		rgid = string.Empty;
		name = string.Empty;
		notice = string.Empty;
		access = GuildAccessType.Public;
		members.Clear();
		reserved.Clear();
	}
	
	/// <summary>
	/// Calls Equals on each member's uid, so the first match by exact string wins.
	/// </summary>
	public GuildMember GetMemeber(string uid)
	{
		return members.Find(delegate(GuildMember member) { return member.uid.Equals(uid); });
	}
	
	public void RemoveMember(string uid)
	{
		GuildMember member = GetMemeber(uid);
		if(member == null)
			return;
		
		members.Remove(member);
	}
}

public class GuildChat
{
	public List<ChatInfo> chatInfos { get; protected set; }
	
	public GuildChat()
	{
		chatInfos = new List<ChatInfo>();
	}
	
	public void Reset()
	{
		chatInfos.Clear();
	}
	
	/// <summary>
	/// Appends the message, then drops the oldest entries so at most GUILD_CHAT_MAX_COUNT remain.
	/// Example: with a max of 50 and 51 stored, index 0 is removed.
	/// </summary>
	public void Push(ChatInfo chatInfo)
	{
		chatInfos.Add(chatInfo);

		if(chatInfos.Count > GlobalData.GUILD_CHAT_MAX_COUNT)
			chatInfos.RemoveRange(0, chatInfos.Count - GlobalData.GUILD_CHAT_MAX_COUNT);
	}
}

public class GuildMember
{
	public string uid;
	public string nickname;
	public GuildAuthType auth;
	public int login;
	
	/// <summary>
	/// Returns the localized label for the three known roles and an empty string for any other
	/// value.
	/// </summary>
	public string GetAuthName()
	{
		if(auth == GuildAuthType.Normal)
			return Tm.Text("T_UI_GUILD_AUTH_NORMAL");
		else if(auth == GuildAuthType.Manager)
			return Tm.Text("T_UI_GUILD_AUTH_MANAGER");
		else if(auth == GuildAuthType.Master)
			return Tm.Text("T_UI_GUILD_AUTH_MASTER");
		
		return string.Empty;
	}
}

public class GuildReserved
{
	public string uid;
	public string nickname;
	public int login;
}

public class ChatInfo
{
	public ChatType chatType;	// ChatType.Channel
	public string senderID;		// 귓속말일때
	public string n1;			// 보낸사람
	public string n2;			// 던전일때 적은사람	
	public DateTime date;		// 보낸시간
	public string text;			// 채팅 메시지
}
