/*
 * Loads tutorial rows, keeps those whose Kind string names a TutKind member, and groups them by
 * the parsed kind. GetTable looks up one kind's group.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class TableReaderTutorial : TableReader
{
	private MultiSortedDictionary<TutKind, TableTutorial> multi = new MultiSortedDictionary<TutKind, TableTutorial> ();

	public override void LoadDatas(string jsonValue)
	{
		TableTutorial[] tempTutorialArray = LoadDataListT<TableTutorial>(jsonValue);

		TableTutorial _table = null;
		List<TableTutorial> _list = null;
		for (int i = 0; i < tempTutorialArray.Length; i++)
		{
			_table = tempTutorialArray[i];
			// Enum.IsDefined with a string is an exact, case-sensitive name match, so a row with a
			// misspelled Kind is dropped without error.
			if (Enum.IsDefined(typeof(TutKind), _table.Kind)) {
				_table.KindType = (TutKind)Enum.Parse(typeof(TutKind), _table.Kind);
				if (multi.ContainsKey(_table.KindType)) {
					_list = multi[_table.KindType];
				} else {
					_list = new List<TableTutorial>();
					multi.Add(_table.KindType, _table);
				}
				_list.Add(_table);
			}
		}
	}

	public List<TableTutorial> GetTable(TutKind kind)
	{
		// An unknown kind returns null.
		if (!multi.ContainsKey(kind)) {
			return null;
		}
		
		return multi[kind];
	}
}
