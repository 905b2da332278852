/*
 * Text row keyed by a string Index with one column per language.
 */
using System;
using UnityEngine;

public class TableText
{
	public string Index;
	public string Korean;
	public string English;
	public string Chinese;
	public string Japanese;	
}
