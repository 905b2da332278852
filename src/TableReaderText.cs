/*
 * Builds the text dictionary for the current LocalInfo.language, mapping each row's string Index
 * to that language's column. It then sets TableManager.completedLoadText. For a language outside
 * the four handled, the dictionary stays empty but the flag is still set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TableReaderText : TableReader {

	private Dictionary<string, string> hash = new Dictionary<string, string>();

	public override void LoadDatas(string jsonValue)
	{
		TableText[] tempArray = LoadDataListT<TableText>(jsonValue);

		if (LocalInfo.language == SystemLanguage.Korean) {
			for (int i = 0; i < tempArray.Length; i++) {
				// Only this branch swallows Add failures, so a duplicate or null Index is skipped.
				// In the other branches it throws, and the flag is then never set.
				try {
					hash.Add (tempArray[i].Index, tempArray[i].Korean);
				} catch (Exception) {
					
				}
			}
		} else if (LocalInfo.language == SystemLanguage.English) {
			for (int i = 0; i < tempArray.Length; i++) {
				hash.Add (tempArray[i].Index, tempArray[i].English);
			}
		} else if (LocalInfo.language == SystemLanguage.Chinese) {
			for (int i = 0; i < tempArray.Length; i++) {
				hash.Add (tempArray[i].Index, tempArray[i].Chinese);
			}
		} else if (LocalInfo.language == SystemLanguage.Japanese) {
			for (int i = 0; i < tempArray.Length; i++) {
				hash.Add (tempArray[i].Index, tempArray[i].Japanese);
			}
		} 

		// 국가별 로컬라이징 테이블 읽기가 완료되었음을 알림.
		TableManager.completedLoadText = true;
	}

	public string GetTable(string key)
	{
		// A missing key gives string.Empty instead of throwing.
		if (hash.ContainsKey(key) == false) {
			return string.Empty;
		}
			
		return hash [key];
	}
}
