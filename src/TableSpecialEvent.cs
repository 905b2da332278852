/*
 * Raw event row with an int type, then the enum-typed row built from it.
 */
using UnityEngine;

public class TableSpecialEventTmp
{
	public int Index;
	public int SpecialEventType;
	public string Image;
	public string Url;
	public float Value1;
}

public class TableSpecialEvent
{
	public int Index;
	public SpecialEventType SpecialEventType;
	public string Image;
	public string Url;
	public float Value1;
}
