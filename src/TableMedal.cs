/*
 * Medal tier row; TableReaderMedal picks a tier by comparing kill counts with KillBound.
 */
using UnityEngine;

public class TableMedal
{
	public int Index;
	public int KillBound;
	public string Icon;
} 
