/*
 * Persists per-device settings and small client records through EncryptPlayerPrefs. Most are
 * exposed as static properties whose getters read with a fallback default and whose setters write
 * straight back. Property keys pass through MakeKey, which prefixes them with the current gameMode
 * name outside Release, so each mode keeps its own copy. gameMode itself and the notice, new-fish,
 * purchase and reserved-item entries use fixed keys that every mode shares. List-valued entries
 * are stored as one delimited string, so each push or pop reads the whole list, changes it and
 * writes it all back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class LocalInfo
{
	
	//===================================================//
	// ※ 주의 사항. pragma 가 추가될수 있다는 것을 명심  //
	// 로컬 정보라고 해서 좀 남용해서 아무데나 쓰지 말자  //
	//===================================================//
	
	public static void Reset()
	{
		// Deletes every stored entry, including gameMode and the unprefixed keys, so all
		// properties fall back to their getter defaults afterwards.
		EncryptPlayerPrefs.DeleteAll();
	}
	
	/// <summary>
	/// With gameMode Release, "nickname" is used as is; with gameMode Local it becomes
	/// "Local_nickname", so each mode reads and writes its own copy.
	/// </summary>
	static public string MakeKey(string name)
	{
		if( gameMode == GameMode.Release )
		{
			return name;
		}
		
		return string.Format( "{0}_{1}", Enum.GetName(typeof(GameMode), gameMode), name );
	}
	
	static public GameMode gameMode
	{
		get
		{
			// Going through MakeKey here would call back into this getter, so the key is fixed.
			// Release is returned when nothing is stored.
			return EncryptPlayerPrefs.GetData<GameMode>( "gameMode", GameMode.Release );
		}
		
		set
		{
			// Changing this points every MakeKey-based property at a different key set at once,
			// and the value persists across launches.
			EncryptPlayerPrefs.SetData<GameMode>( "gameMode", value );
		}
	}
	
	static public bool agreement
	{
		get
		{
			return EncryptPlayerPrefs.GetBool( MakeKey("agreement"), false );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("agreement"), value );
		}
	}
	
	static public string uniqueID
	{
		get
		{
			return EncryptPlayerPrefs.GetString( MakeKey("uniqueID"), string.Empty );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("uniqueID"), value );
		}
	}
	
	static public string nickname
	{
		get
		{
			return EncryptPlayerPrefs.GetString( MakeKey("nickname"), string.Empty );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("nickname"), value );
		}
	}
	
	static public string deviceID
	{
		get
		{
			return EncryptPlayerPrefs.GetString( MakeKey("deviceID"), string.Empty );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("deviceID"), value );
		}
	}
	
	static public bool soundOn
	{
		get
		{
			return EncryptPlayerPrefs.GetBool( MakeKey("soundOn"), true );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("soundOn"), value );
		}
	}
	
	static public bool musicOn
	{
		get
		{
			return EncryptPlayerPrefs.GetBool( MakeKey("musicOn"), true );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("musicOn"), value );
		}
	}
	
	//===================================================//
	//                                                   //
	//                  언어 세이브                       //
	//                                                   //
	//===================================================//
	
	static public bool didSaveLanguage
	{
		get
		{
			return EncryptPlayerPrefs.GetBool( MakeKey("didSaveLanguage"), false );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("didSaveLanguage"), value );
		}
	}
	
	static public SystemLanguage language
	{
		get
		{
			return ( SystemLanguage )EncryptPlayerPrefs.GetInt( MakeKey("language"), ( int )SystemLanguage.English );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("language"), ( int )value );
		}
	}
	
	//===================================================//
	//                                                   //
	//              최초 실행 여부                        //
	//                                                   //
	//===================================================//
	static public bool gameFirstStart
	{
		get
		{
			return EncryptPlayerPrefs.GetBool( MakeKey("gameFirstStart"), true );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("gameFirstStart"), value );
		}
	}
	
	static public bool doneTooltipWeightRanking
	{
		get
		{
			// Reads true when the key is missing, as on a fresh install or after Reset.
			return EncryptPlayerPrefs.GetBool( MakeKey("doneTooltipWeightRanking"), true );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("doneTooltipWeightRanking"), value );
		}
	}
	
	
	static public string gcmToken 
	{
		get
		{
			return EncryptPlayerPrefs.GetString( MakeKey("gcmToken"), string.Empty );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("gcmToken"), value );
		}
	}
	
	static public bool gcmTokenChanged
	{
		get
		{
			return EncryptPlayerPrefs.GetBool( MakeKey("gcmTokenChanged"), false );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("gcmTokenChanged"), value );
		}
	}
	
	
	static public bool turnOnVibration
	{
		get
		{
			return EncryptPlayerPrefs.GetBool( MakeKey("turnOnVibration"), true );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("turnOnVibration"), value );
		}
	}
	
	
	static public void PushHideNotice(int index, long time)
	{
		// Overwrites any earlier value for the same index; ShouldHideNotice reads the value back
		// as DateTime ticks.
		EncryptPlayerPrefs.SetData(string.Format("HideNotice{0}", index), time);
	}
	
	static public void PopHideNotice(int index)
	{
		EncryptPlayerPrefs.DeleteKey(string.Format("HideNotice{0}", index));
	}
	
	static public bool ShouldHideNotice(int index)
	{
		long time = EncryptPlayerPrefs.GetInt64(string.Format("HideNotice{0}", index), -1);
		if (time < 0)
			return false;
		
		DateTime timeStamp = new DateTime(time);
		// Only the calendar dates are compared, in local time. A stamp from today at 09:00 hides
		// the notice until midnight, and from the next day on the notice shows again without the
		// key being removed.
		return timeStamp.Date == DateTime.Now.Date;
	}
	
	static public void PushNewFish(int index)
	{
		// The index itself is the stored value, so IsNewFish sees it as present only when the
		// index is 0 or more.
		EncryptPlayerPrefs.SetData(string.Format("NewFish_{0}", index), index);
	}
	
	static public void PopNewFish(int index)
	{
		EncryptPlayerPrefs.DeleteKey(string.Format("NewFish_{0}", index));
	}
	
	static public bool IsNewFish(int index)
	{
		int value = EncryptPlayerPrefs.GetInt(string.Format("NewFish_{0}", index), -1);
		return value >= 0;
	}
	
	static public bool HasWatchedTutorial
	{
		get
		{
			return EncryptPlayerPrefs.GetBool( MakeKey("HasWatchedTutorial"), false );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("HasWatchedTutorial"), value );
		}
	}
	
	static public int maxPassedTutorialIndex
	{
		get
		{
			return EncryptPlayerPrefs.GetInt( MakeKey("maxPassedTutorialIndex"), -1 );
		}
		
		set
		{
			EncryptPlayerPrefs.SetData( MakeKey("maxPassedTutorialIndex"), value );
		}
	}
	
	
	//구매 내역
	static public List<string> marketBuyList
	{
		get
		{
			// Each entry is one JSON string, and entries are separated by tabs. A null array from
			// a missing key becomes an empty list, so this getter never returns null.
			string[] orderIDs = EncryptPlayerPrefs.GetStringArray("marketBuyList", '\t');
			if (orderIDs == null) 
				return new List<string>();
			return new List<string>(orderIDs);
		}
		
		set
		{
			string orderInfos = Util.FromArrayToString(value.ToArray(), "\t");
			EncryptPlayerPrefs.SetData("marketBuyList", orderInfos);
		}
	}
	
	static public List<Dictionary<string, string>> GetBuyInfos()
	{
		List<string> orderIDs = marketBuyList;
		// An empty history returns null rather than an empty list, so callers must check for null.
		if (orderIDs.Count <= 0)
			return null;
		
		List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
		for (int index = 0; index < orderIDs.Count; index++) {
			Dictionary<string, object> payload = MiniJSON.Json.Deserialize(orderIDs[index]) as Dictionary<string, object>;
			// Entries that do not parse to a non-empty JSON object are skipped, so the result can
			// be shorter than the stored list.
			if (payload == null || payload.Count <= 0)
				continue;
			
			Dictionary<string, string> pairs = new Dictionary<string, string>();
			foreach (var pair in payload) {
				// Non-string JSON values such as numbers or nested objects become null through the
				// as-cast.
				pairs.Add(pair.Key, pair.Value as string);
			}
			result.Add(pairs);
		}
		return result;
	}
	
	static public void PushBuyInfo(Dictionary<string, string> payload)
	{
		List<string> buyList = marketBuyList;
		// Appends without checking for an existing entry, so pushing the same payload twice stores
		// it twice.
		string payloadStr = MiniJSON.Json.Serialize(payload);
		buyList.Add(payloadStr);
		
		marketBuyList = buyList;
	}
	
	static public void RemoveBuyInfo(string orderId)
	{
		List<string> buyList = marketBuyList;
		for (int index = 0; index < buyList.Count; index++) {
			Dictionary<string, object> payload = MiniJSON.Json.Deserialize(buyList[index]) as Dictionary<string, object>;
			if (payload == null) continue;
			if (!payload.ContainsKey("originalJson")) continue;
			
			// The stored payload carries a second JSON string under originalJson, which is parsed
			// again to reach orderId.
			Dictionary<string, object> originalPayload = MiniJSON.Json.Deserialize(payload["originalJson"] as string) as Dictionary<string, object>;
			if (originalPayload == null) continue;
			
			Dictionary<string, string> pairs = new Dictionary<string, string>();
			foreach (var pair in originalPayload) {
				pairs.Add(pair.Key, pair.Value as string);
			}
			if (!pairs.ContainsKey("orderId"))
				continue;
			
			// Only the first entry whose orderId compares equal is removed and saved. When nothing
			// matches, storage is left untouched.
			if (pairs["orderId"].CompareTo(orderId) != 0)
				continue;
			
			buyList.RemoveAt(index);
			marketBuyList = buyList;
			return ;
		}
	}
	
	//마을 진입시 보유한 아이템 목록. PVE |PVP의 적용은 마을에서 진입시에만 적용된다.
	static public List<int> reservedItems
	{
		get
		{
			//reservedItems 는 장착된 아이템이 실시간으로 반영되는 구조에서 제외된다.
			//사용할 아이템 목록은 따로 관리하여 마을에서 진입시 클라에서 받은 패킷을 기반으로 업데이트 한다.
			//게임이 실행되었을 때 항상 reservedItems은 비어있고 마을에 입장 시 목록이 채워진다.
			int[] values = EncryptPlayerPrefs.GetIntArray("useItems");
				
			// A missing key gives an empty list; the setter writes the ints as one comma-joined
			// string.
			if ( values == null ) 
				return new List<int>();
			return new List<int>(values);
		}
		
		set
		{
			string itemValues = Util.FromArrayToString(value.ToArray(), ",");
			EncryptPlayerPrefs.SetData("useItems", itemValues);
		}
	}
	
	static public bool IsReservedItem(int itemIndex)
	{
		List<int> items = reservedItems;
		return items.Contains(itemIndex);
	}
	
	static public void PushReservedItem(int itemIndex)
	{
		List<int> items = reservedItems;
	
		// Skipping indexes already present keeps Push from adding duplicates.
		if (items.Contains(itemIndex))
			return ;
		
		items.Add(itemIndex);
		reservedItems = items;
	}
	
	static public void PopReservedItem(int itemIndex)
	{
		List<int> items = reservedItems;
		
		if (!items.Contains(itemIndex))
			return ;
		
		items.Remove(itemIndex);
		reservedItems = items;
	}
}
