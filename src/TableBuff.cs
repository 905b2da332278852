/*
 * Holds buff rows parsed from JSON, looks them up by Index, and resolves the display name through
 * Tm.Text.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TableBuff
{
	public int		Index;
	public string	NameKey;
	public string	IconName;
	public string	Sound;
	public string	Slot1;
	public string    Effect1;
	public string    Slot2;
	public string    Effect2;
	public float     Duration;
	public int		affectType;
	public float     Param1;
	public float     Param2;
	
	public string GetBuffName()
	{
		return Tm.Text(NameKey);
	}
}


public class TableReaderBuff : TableReader
{
	Dictionary<int, TableBuff> hash = new Dictionary<int, TableBuff>();
	
	public override void LoadDatas(string jsonValue)
	{
		TableBuff[] temp = LoadDataListT<TableBuff>(jsonValue);
		
		for(int i = 0; i < temp.Length; ++i)
		{
			// Dictionary.Add throws on a repeated Index, so duplicate rows make the load fail.
			hash.Add(temp[i].Index, temp[i]);
		}
	}
	
	public TableBuff GetTable(int index)
	{
		// Unknown indices return null rather than throwing.
		if(!hash.ContainsKey(index))
		{
			return null;
		}
		
		return hash[index];
	}
}
