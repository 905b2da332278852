/*
 * Holds global settings as string key/value pairs read from JSON and converts them on request to
 * string, float or int. Once the loaded result has been handled, GlobalData.Refresh runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TableGlobal
{
	public string Index;
	public string Value;
}


public class TableReaderGlobal : TableReader
{
	Dictionary<string, string> hash = new Dictionary<string, string>();

	public override void LoadDatas(string jsonValue)
	{
		TableGlobal[] temp = LoadDataListT<TableGlobal>(jsonValue);
		
		for(int i = 0; i < temp.Length; ++i)
		{
			hash.Add(temp[i].Index, temp[i].Value);
		}
	}
	
	public override void OnCompleted (Storage.Result result)
	{
		base.OnCompleted (result);

		// Runs after the base handling of the loaded result.
		GlobalData.Refresh();
	}

	/// <summary>
	/// Each getter returns false for a missing key and leaves value untouched, so a caller can
	/// preset a default.
	/// </summary>
	public bool GetData(string key, ref string value)
	{
		if(!hash.ContainsKey(key))
		{
			return false;
		}

		value = hash[key];
		return true;
	}
	
	public bool GetData(string key, ref float value)
	{
		if(!hash.ContainsKey(key))
		{
			return false;
		}
		
		// The table writes a decimal point, so it is read in the invariant culture; non-numbers throw.
		value = Convert.ToSingle(hash[key], System.Globalization.CultureInfo.InvariantCulture);
		return true;
	}
	
	public bool GetData(string key, ref int value)
	{
		if(!hash.ContainsKey(key))
		{
			return false;
		}
		
		// Uses the current culture, unlike the float getter; "12" gives 12, and text that is not
		// an integer throws FormatException.
		value = Convert.ToInt32(hash[key]);
		return true;
	}
}
