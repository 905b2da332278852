/*
 * League table row holding a league Index and two int map indices.
 */
using UnityEngine;

public class TableLeague
{
	public int		Index;
	public int		DefaultMapIndex;
	public int		DrainMapIndex;
}
