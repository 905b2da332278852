/*
 * Plain data row with one string field per supported language.
 */
using UnityEngine;

public class ProhibitedText
{
	public string Korean;
	public string English;
	public string Chinese;
	public string Japanese;
}
