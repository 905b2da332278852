using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;

/// <summary>
/// 테이블 리더 베이스 클래스
/// </summary>
public abstract class TableReader
{
	/// <summary>
	/// 읽기 완료 여부
	/// </summary>
	public bool		Loaded	= false;

	/// <summary>
	/// 테이블을 읽는다.
	/// </summary>
	/// <param name="jsonData">JSON 데이터</param>
	public abstract void	LoadDatas(string jsonData);

	protected TableReader() {}
	
	/// <summary>
	/// List 타입의 테이블 데이터를 읽는다.
	/// </summary>
	/// <typeparam name="Table">테이블 타입</typeparam>
	/// <param name="jsonValue">JSON 데이터</param>
	/// <returns></returns>
	protected Table[]	LoadDataListT<Table>(string jsonValue) where Table : class
	{
		if (string.IsNullOrEmpty(jsonValue))
			return null;

		Table[] tables = null;
		try
		{
			// Enums, ints and bools in the table JSON are parsed through JsonEnumConverter.
			tables = JsonConvert.DeserializeObject<Table[]>(jsonValue, new JsonEnumConverter() );
			
			// Loaded is set only when parsing succeeds. If parsing fails the exception goes on to
			// the reader's caller.
			Loaded = true;
		}
		catch (Exception)
		{
			throw;
		}
		

		return tables;
	}

	/// <summary>
	/// 테이블 리소스 읽기 완료
	/// </summary>
	/// <param name="result"></param>
	public virtual void	OnCompleted(Storage.Result result)
	{
		if (result.data.assetBundle != null)
		{
			TextAsset textAsset = result.data.assetBundle.mainAsset as TextAsset;
			if (textAsset != null)
				LoadDatas(Encoding.UTF8.GetString(textAsset.bytes));
		}
		else
		{
			TextAsset textAsset = result.data.rscObject as TextAsset;
			// Non-bundle results are expected to hold a TextAsset. Any other asset causes a null
			// dereference here.
			LoadDatas(Encoding.UTF8.GetString(textAsset.bytes));
		}
		
		// The resource is released after parsing, so the reader keeps only the data it parsed.
		Storage.Unload(result.data.pathFilename, true);
	}
} // class TableReader
