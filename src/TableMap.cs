/*
 * Map table row; GetMapName looks up NameKey through Tm.Text, and GetMapType casts the raw int
 * Type to MapType.
 */
using UnityEngine;

public class TableMap
{
	public int	 Index;
	public string	NameKey;
	public string	Resource;
	public string	BGM;
	public float	HoleX;
	public float	HoleY;
	public float	HoleSize;
	public float	Size;
	public int	Type;
	public float	RewardStat;
	public float	Magnification;

	public string GetMapName()
	{
		return Tm.Text (NameKey);
	}

	public MapType GetMapType()
	{
		// The cast does no checking, so an int with no MapType member still converts without
		// error.
		return (MapType)Type;
	}
}
