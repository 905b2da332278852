/*
 * Loads skill rows keyed by Index and looks them up by that key.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableReaderSkill : TableReader
{
	private Dictionary<int, TableSkill> hash = new Dictionary<int, TableSkill> ();

	public override void LoadDatas(string jsonValue)
	{
		TableSkill[] tempArray = LoadDataListT<TableSkill>(jsonValue);

		for (int i = 0; i < tempArray.Length; i++) {

			// A repeated Index throws from Dictionary.Add.
			hash.Add (tempArray [i].Index, tempArray [i]);
		}
	}

	public TableSkill GetTable(int index)
	{
		// An unknown index returns null instead of throwing.
		if (hash.ContainsKey (index) == false) {
			return null;
		}

		return hash [index];
	}
}
