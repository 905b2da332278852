/*
 * Loads forbidden words for the current LocalInfo.language and checks or masks text against them.
 * Only non-empty cells in that language's column are kept. For any other language the list stays
 * empty, so nothing is flagged or changed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TableReaderProhibited : TableReader {

	private List<string> dataList = new List<string>();

	public override void LoadDatas(string jsonValue)
	{
		TableText[] tempArray = LoadDataListT<TableText>(jsonValue);

		if (LocalInfo.language == SystemLanguage.Korean) {
			for (int i = 0; i < tempArray.Length; i++) {
				// Only this branch catches exceptions, so a null Korean cell is skipped; a null
				// cell in the other columns throws from Length.
				try {
					if (tempArray[i].Korean.Length > 0) {
						dataList.Add(tempArray[i].Korean);
					}
				} catch (Exception) {
				}
			}
		} else if (LocalInfo.language == SystemLanguage.English) {
			for (int i = 0; i < tempArray.Length; i++) {
				if (tempArray[i].English.Length > 0) {
					dataList.Add(tempArray[i].English);
				}
			}
		} else if (LocalInfo.language == SystemLanguage.Chinese) {
			for (int i = 0; i < tempArray.Length; i++) {
				if (tempArray[i].Chinese.Length > 0) {
					dataList.Add(tempArray[i].Chinese);
				}
			}
		} else if (LocalInfo.language == SystemLanguage.Japanese) {
			for (int i = 0; i < tempArray.Length; i++) {
				if (tempArray[i].Japanese.Length > 0) {
					dataList.Add(tempArray[i].Japanese);
				}
			}
		}


	}

	/// <summary>
	/// Ordinal, case-sensitive substring match: returns true at the first word found anywhere in
	/// text, even inside a longer word.
	/// </summary>
	public bool HasProhibitedWord(string text) {
		for (int i = 0; i < dataList.Count; i++) {
			if (text.Contains(dataList[i])) {
				return true;
			}
		}
		return false;
	}

	public string ChangeProhibitedWord(string text) {
		for (int i = 0; i < dataList.Count; i++) {
			if (text.Contains(dataList[i])) {
				// Each match is replaced everywhere with three asterisks whatever its length, and
				// later words are checked against the already masked text.
				text = text.Replace (dataList[i], "***");
			}
		}
		return text;
	}
}
