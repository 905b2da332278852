/*
 * Reads special event rows as TableSpecialEventTmp, whose event type is a plain int. Each row is
 * converted into a TableSpecialEvent with that int cast to the SpecialEventType enum. The
 * converted rows are keyed by Index for lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TableReaderSpecialEvent : TableReader {

	private Dictionary<int, TableSpecialEvent> hash = new Dictionary<int, TableSpecialEvent>();

	public override void LoadDatas(string jsonValue)
	{
		TableSpecialEventTmp[] tempArray = LoadDataListT<TableSpecialEventTmp>(jsonValue);

		TableSpecialEventTmp tempData = null;
		TableSpecialEvent tempTableSpecialEvent = null;
		for (int i = 0; i < tempArray.Length; i++) {
			tempData = tempArray [i];

			// A new object per row, so each dictionary entry is separate from the parsed
			// temporary.
			tempTableSpecialEvent = new TableSpecialEvent();
			tempTableSpecialEvent.Index = tempData.Index;
			// The cast does no checking, so an int with no SpecialEventType member is stored as
			// is.
			tempTableSpecialEvent.SpecialEventType = (SpecialEventType)tempData.SpecialEventType;
			tempTableSpecialEvent.Image = tempData.Image;
			tempTableSpecialEvent.Url = tempData.Url;
			tempTableSpecialEvent.Value1 = tempData.Value1;


			// A repeated Index throws here and stops the load.
			hash.Add(tempTableSpecialEvent.Index, tempTableSpecialEvent);  	
		}
	}

	public TableSpecialEvent GetTable(int index)
	{
		TableSpecialEvent tempData = null;

		// A missing key returns null.
		if (hash.TryGetValue (index, out tempData)) {
			return tempData;
		}

		return null;
	}
}
