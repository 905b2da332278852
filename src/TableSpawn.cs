/*
 * Spawn row; TableReaderSpawn groups rows sharing the same Index.
 */
using UnityEngine;

public class TableSpawn
{
	public int Index;
	public int	NpcID;
	public int MaxCount;
	public int SpawnTime;
	public int InitialNearCount;
}
