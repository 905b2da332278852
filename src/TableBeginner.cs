/*
 * Holds tutorial step rows parsed from JSON and keyed by Index. Helpers turn the message key into
 * text and the two condition parameters into integers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TableBeginner
{
	public int Index;
	public string MsgTextKey;
	public TutorialMsgPos MsgPos;
	public string FocusObj;
	public bool ShowClickEffect;
	public float Delay;
	
	public QuestActionType ActionType;
	
	public QuestCompleteCond Cond1Complete;
	public string Cond1Param;
	public OperatorType Operator;
	public QuestCompleteCond Cond2Complete;
	public string Cond2Param;
	
	public RewardType RewardType;
	public int RewardValue;

	public int BotIndex;
	public string BotPosObj;
	
	public int Next;

	public string GetMsg()
	{
		// An empty key yields an empty string without calling Tm.Text.
		if (string.IsNullOrEmpty (MsgTextKey)) 
		{
			return string.Empty;
		}
		
		return Tm.Text (MsgTextKey);
	}
	
	public int GetCond1Value()
	{
		// A null or empty parameter gives 0. Otherwise Convert.ToInt32 parses it with the current
		// culture, so "15" gives 15 and non-numeric text throws FormatException.
		if (string.IsNullOrEmpty (Cond1Param))
		{
			return 0;
		}

		return Convert.ToInt32(Cond1Param);
	}
	
	public int GetCond2Value()
	{
		// Same rule as GetCond1Value, applied to the second condition.
		if (string.IsNullOrEmpty (Cond2Param)) 
		{
			return 0;
		}

		return Convert.ToInt32(Cond2Param);
	}
}


public class TableReaderBeginner : TableReader
{
	Dictionary<int, TableBeginner> hash = new Dictionary<int, TableBeginner>();

	public override void LoadDatas(string jsonValue)
	{
		TableBeginner[] temp = LoadDataListT<TableBeginner>(jsonValue);
		
		for(int i = 0; i < temp.Length; ++i)
		{
			// A repeated Index makes Dictionary.Add throw.
			hash.Add(temp[i].Index, temp[i]);
		}
	}
	
	public TableBeginner GetTable(int index)
	{
		// Unknown indices return null.
		if(!hash.ContainsKey(index))
		{
			return null;
		}
		
		return hash[index];
	}
}
