/*
 * Keeps game-wide tuning values in public static fields that Refresh copies out of
 * TableManager.tableReaderGlobal. Each value is looked up by a string key spelled like the field
 * it fills. Scalar fields take one GetData call each, while the two lists are rebuilt from a count
 * key followed by numbered keys. Nothing here loads the table itself. Until Refresh has run, every
 * field keeps its C# default of zero, or an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalData
{
	
	/// <summary>
	/// Refresh reads this from the key "CREATE_PROTECTION_TIME", and its neighbours the same way.
	/// The keys are string literals in Refresh, so renaming a field here does not change which
	/// table entry feeds it.
	/// </summary>
	public static float CREATE_PROTECTION_TIME;
	public static float CREATE_PROTECTION_FLICKER_TIME;
	public static float END_REACHED_DISTANCE;
	public static int PVP_ROUND_TIME;
	public static float COOLTIME_SONAR;
	public static float COOLTIME_NEST;
	public static float COOLTIME_SHIELD;
	
	/// <summary>
	/// The CONSTANT_* group is all float, and Refresh reads it in the same order it is declared.
	/// </summary>
	public static float CONSTANT_SPEED1;
	public static float CONSTANT_SPEED2;
	public static float CONSTANT_TURNING1;
	public static float CONSTANT_TURNING2;
	public static float CONSTANT_TURNING3;
	public static float CONSTANT_TURNING4;
	public static float CONSTANT_RUSH1;
	public static float CONSTANT_RUSH2;
	public static float CONSTANT_GROWTH1;
	public static float CONSTANT_GROWTH2;
	
	/// <summary>
	/// This list is created once and is only cleared and refilled by Refresh. A caller holding this
	/// list object therefore sees the new contents after each Refresh rather than a stale copy.
	/// </summary>
	public static List<int> INIT_USER_FISHES = new List<int>();
	/// <summary>
	/// Filled the same way from SKILL_DEFAULT_COUNT and the keys SKILL_DEFAULT_1 onward.
	/// </summary>
	public static List<int> SKILL_DEFAULT_LIST = new List<int>();
	
	public static int RESET_STAT_PRICE;
	
	public static int MAX_POINT_PER_STAT;
	
	public static int RANK_WEIGHT_USE_GOLD;
	public static int REVENGE_USE_GOLD;
	public static int FRIEND_RANKING_USE_GOLD;
	
	public static int LEAGUE_LAST_GROWTH_INDEX;
	
	public static float TUTORIAL_MSG_DURATION;
	public static float GM_MSG_DURATION;
	
	public static int INC_INITIAL_WEIGHT_GOLD;
	public static int INC_INITIAL_WEIGHT_PERCENT;
	public static int INC_LINEAR_WEIGHT_GOLD;
	public static int INC_LINEAR_WEIGHT_PERCENT;
	
	public static int KAKAO_FRIEND_INVITE_REWARD_PER_PERSON;
	public static int KAKAO_FRIEND_INVITE_MAX;
	public static int KAKAO_FRIEND_INVITE_LIMIT_DAY;
	public static float KAKAO_FRIEND_RANKING_UP_DELAY;
	public static int KAKAO_FRIEND_INVITE_TOTAL_LIMIT;
	
	public static int BUY_FISH_GOLD;
    public static float AUTO_INTERVAL_START;
    public static float AUTO_INTERVAL_LOOP;
    public static float AUTO_FIND_ENEMY_RANGE;
	
	public static int ITEM_MAX_COUNT;
	
	public static int TUTORIAL_MODE_MAX_STAT;
	public static int TUTORIAL_MODE_CLEAR_REWARD_STAT;
	
	// 길드
	public static int GUILD_CREATE_PRICE;
	public static int GUILD_ADVERTISE_PRICE;
	public static int GUILD_CHANGENAME_PRICE;
	public static int GUILD_NAME_MIN;
	public static int GUILD_NAME_MAX;
	public static int GUILD_NOTICE_MAX;
	public static int GUILD_MAX_MEMBERS;
	public static int GUILD_MAX_RESERVED_MEMBERS;
	public static int GUILD_CHAT_MAX_COUNT;
	public static int GUILD_CHAT_MAX_LENGTH;
	
	
	/// <summary>
	/// Copies every value from the global table into the statics above. Calling it again overwrites
	/// the scalars and rebuilds both lists instead of appending to them.
	/// </summary>
	public static void Refresh() {
		
		TableManager.tableReaderGlobal.GetData("CREATE_PROTECTION_TIME", ref CREATE_PROTECTION_TIME);
		TableManager.tableReaderGlobal.GetData("CREATE_PROTECTION_FLICKER_TIME", ref CREATE_PROTECTION_FLICKER_TIME);
		TableManager.tableReaderGlobal.GetData("END_REACHED_DISTANCE", ref END_REACHED_DISTANCE);
		TableManager.tableReaderGlobal.GetData("PVP_ROUND_TIME", ref PVP_ROUND_TIME);
		TableManager.tableReaderGlobal.GetData("COOLTIME_SONAR", ref COOLTIME_SONAR);
		TableManager.tableReaderGlobal.GetData("COOLTIME_NEST", ref COOLTIME_NEST);
		TableManager.tableReaderGlobal.GetData("COOLTIME_SHIELD", ref COOLTIME_SHIELD);
		
		TableManager.tableReaderGlobal.GetData("CONSTANT_SPEED1", ref CONSTANT_SPEED1);
		TableManager.tableReaderGlobal.GetData("CONSTANT_SPEED2", ref CONSTANT_SPEED2);
		TableManager.tableReaderGlobal.GetData("CONSTANT_TURNING1", ref CONSTANT_TURNING1);
		TableManager.tableReaderGlobal.GetData("CONSTANT_TURNING2", ref CONSTANT_TURNING2);
		TableManager.tableReaderGlobal.GetData("CONSTANT_TURNING3", ref CONSTANT_TURNING3);
		TableManager.tableReaderGlobal.GetData("CONSTANT_TURNING4", ref CONSTANT_TURNING4);
		TableManager.tableReaderGlobal.GetData("CONSTANT_RUSH1", ref CONSTANT_RUSH1);
		TableManager.tableReaderGlobal.GetData("CONSTANT_RUSH2", ref CONSTANT_RUSH2);
		TableManager.tableReaderGlobal.GetData("CONSTANT_GROWTH1", ref CONSTANT_GROWTH1);
		TableManager.tableReaderGlobal.GetData("CONSTANT_GROWTH2", ref CONSTANT_GROWTH2);
		
		// Scratch targets for the ref reads below; the same local is reused for every numbered key
		// in the loop.
		int initialTotalCount = 0;
		int initialFishIndex = 0;
		
		// The count key decides how many numbered keys follow. With a count of 0 or less the loop
		// below runs no times and the list stays empty.
		TableManager.tableReaderGlobal.GetData("INIT_USER_FISH_COUNT", ref initialTotalCount);
		// Clearing first keeps repeated Refresh calls from stacking duplicate fish indexes.
		INIT_USER_FISHES.Clear();
		// Runs n from 1 to the count inclusive, matching the 1-based key names. A count of 3 reads
		// INIT_USER_FISH_1, INIT_USER_FISH_2 and INIT_USER_FISH_3 in that order, so list position
		// 0 holds the value of key 1.
		for (int n = 1; n < (initialTotalCount + 1); ++n)
		{
			TableManager.tableReaderGlobal.GetData(string.Format("INIT_USER_FISH_{0}", n), ref initialFishIndex);
			INIT_USER_FISHES.Add(initialFishIndex);
		}
		
		int skillTotalCount = 0;
		int skillIndex = 0;
		
		// Same count-then-numbered-keys pattern as the fish list: a SKILL_DEFAULT_COUNT of 2 reads
		// SKILL_DEFAULT_1 and then SKILL_DEFAULT_2.
		TableManager.tableReaderGlobal.GetData("SKILL_DEFAULT_COUNT", ref skillTotalCount);
		// Cleared for the same reason as INIT_USER_FISHES.
		SKILL_DEFAULT_LIST.Clear();
		for (int n = 1; n < (skillTotalCount + 1); ++n)
		{
			TableManager.tableReaderGlobal.GetData(string.Format("SKILL_DEFAULT_{0}", n), ref skillIndex);
			SKILL_DEFAULT_LIST.Add(skillIndex);
		}
		
		// The remaining reads use one key per field, spelled like the field. The ref argument is
		// int or float to match the field's declaration.
		TableManager.tableReaderGlobal.GetData("RESET_STAT_PRICE", ref RESET_STAT_PRICE);
		TableManager.tableReaderGlobal.GetData("MAX_POINT_PER_STAT", ref MAX_POINT_PER_STAT);
		TableManager.tableReaderGlobal.GetData("RANK_WEIGHT_USE_GOLD", ref RANK_WEIGHT_USE_GOLD);
		TableManager.tableReaderGlobal.GetData("REVENGE_USE_GOLD", ref REVENGE_USE_GOLD);
		TableManager.tableReaderGlobal.GetData("FRIEND_RANKING_USE_GOLD", ref FRIEND_RANKING_USE_GOLD);
		TableManager.tableReaderGlobal.GetData("LEAGUE_LAST_GROWTH_INDEX", ref LEAGUE_LAST_GROWTH_INDEX);
		
		TableManager.tableReaderGlobal.GetData("TUTORIAL_MSG_DURATION", ref TUTORIAL_MSG_DURATION);
		TableManager.tableReaderGlobal.GetData("GM_MSG_DURATION", ref GM_MSG_DURATION);
		
		TableManager.tableReaderGlobal.GetData("INC_INITIAL_WEIGHT_GOLD", ref INC_INITIAL_WEIGHT_GOLD);
		TableManager.tableReaderGlobal.GetData("INC_INITIAL_WEIGHT_PERCENT", ref INC_INITIAL_WEIGHT_PERCENT);
		TableManager.tableReaderGlobal.GetData("INC_LINEAR_WEIGHT_GOLD", ref INC_LINEAR_WEIGHT_GOLD);
		TableManager.tableReaderGlobal.GetData("INC_LINEAR_WEIGHT_PERCENT", ref INC_LINEAR_WEIGHT_PERCENT);
		
		TableManager.tableReaderGlobal.GetData("KAKAO_FRIEND_INVITE_REWARD_PER_PERSON", ref KAKAO_FRIEND_INVITE_REWARD_PER_PERSON);
		TableManager.tableReaderGlobal.GetData("KAKAO_FRIEND_INVITE_MAX", ref KAKAO_FRIEND_INVITE_MAX);
		TableManager.tableReaderGlobal.GetData("KAKAO_FRIEND_INVITE_LIMIT_DAY", ref KAKAO_FRIEND_INVITE_LIMIT_DAY);
		TableManager.tableReaderGlobal.GetData("KAKAO_FRIEND_RANKING_UP_DELAY", ref KAKAO_FRIEND_RANKING_UP_DELAY);
		TableManager.tableReaderGlobal.GetData("KAKAO_FRIEND_INVITE_TOTAL_LIMIT", ref KAKAO_FRIEND_INVITE_TOTAL_LIMIT);
		
		TableManager.tableReaderGlobal.GetData("BUY_FISH_GOLD", ref BUY_FISH_GOLD);
		TableManager.tableReaderGlobal.GetData("AUTO_INTERVAL_START", ref AUTO_INTERVAL_START);
		TableManager.tableReaderGlobal.GetData("AUTO_INTERVAL_LOOP", ref AUTO_INTERVAL_LOOP);
		TableManager.tableReaderGlobal.GetData("AUTO_FIND_ENEMY_RANGE", ref AUTO_FIND_ENEMY_RANGE);
		
		TableManager.tableReaderGlobal.GetData("ITEM_MAX_COUNT", ref ITEM_MAX_COUNT);
		
		TableManager.tableReaderGlobal.GetData("TUTORIAL_MODE_MAX_STAT", ref TUTORIAL_MODE_MAX_STAT);
		TableManager.tableReaderGlobal.GetData("TUTORIAL_MODE_CLEAR_REWARD_STAT", ref TUTORIAL_MODE_CLEAR_REWARD_STAT);
		
		// 길드
		TableManager.tableReaderGlobal.GetData("GUILD_CREATE_PRICE", ref GUILD_CREATE_PRICE);
		// The guild block ends the method. A new global needs both a static field and a matching
		// GetData line here, or it stays zero.
		TableManager.tableReaderGlobal.GetData("GUILD_ADVERTISE_PRICE", ref GUILD_ADVERTISE_PRICE);
		TableManager.tableReaderGlobal.GetData("GUILD_CHANGENAME_PRICE", ref GUILD_CHANGENAME_PRICE);
		TableManager.tableReaderGlobal.GetData("GUILD_NAME_MIN", ref GUILD_NAME_MIN);
		TableManager.tableReaderGlobal.GetData("GUILD_NAME_MAX", ref GUILD_NAME_MAX);
		TableManager.tableReaderGlobal.GetData("GUILD_NOTICE_MAX", ref GUILD_NOTICE_MAX);
		TableManager.tableReaderGlobal.GetData("GUILD_MAX_MEMBERS", ref GUILD_MAX_MEMBERS);
		TableManager.tableReaderGlobal.GetData("GUILD_MAX_RESERVED_MEMBERS", ref GUILD_MAX_RESERVED_MEMBERS);
		TableManager.tableReaderGlobal.GetData("GUILD_CHAT_MAX_COUNT", ref GUILD_CHAT_MAX_COUNT);
		TableManager.tableReaderGlobal.GetData("GUILD_CHAT_MAX_LENGTH", ref GUILD_CHAT_MAX_LENGTH);
		
	}
}
