/*
 * Loads store rows, indexes each by ItemID and by ProductID, and keeps them in load order in the
 * public list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableReaderStore : TableReader {

	private Dictionary<string, TableStore> hash = new Dictionary<string, TableStore>();
	private Dictionary<string, TableStore> hashProduct = new Dictionary<string, TableStore>();

	public List<TableStore> list = new List<TableStore> ();

	public override void LoadDatas(string jsonValue)
	{
		TableStore[] tempArray = LoadDataListT<TableStore>(jsonValue);

		for (int i = 0; i < tempArray.Length; i++) {
			// ItemID and ProductID must each be unique and non-null. Otherwise Add throws, and a
			// throw on ProductID leaves that row in hash but not in list.
			hash.Add (tempArray[i].ItemID, tempArray[i]);
			hashProduct.Add (tempArray[i].ProductID, tempArray[i]);
			list.Add (tempArray [i]);
		}
	}

	public TableStore GetTable(string itemID)
	{
		// An unknown item ID returns null; a null itemID makes ContainsKey throw.
		if (hash.ContainsKey (itemID) == false) {
			return null;
		}

		return hash [itemID];
	}

	public TableStore GetTableByProduct(string productID)
	{
		// An unknown product ID returns null.
		if (hashProduct.ContainsKey (productID) == false) {
			return null;
		}

		return hashProduct [productID];
	}
}
