/*
 * Mail table row; TableReaderMail keys rows by the lowercase index field.
 */
using UnityEngine;

public class TableMail
{
	public int index;
	public string TitleTextKey;
	public string ContentTextKey;
}
