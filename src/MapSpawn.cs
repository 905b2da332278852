/*
 * Spawns one NPC type at this object's position. A coroutine started in Start creates
 * initialSpawnCount NPCs at once. After that it waits a random interval, drops dead entries from
 * npcList, and requests one more NPC unless SpawnManager is paused. Spawn refuses once npcList
 * reaches spawnMaxCount, and OnCompleted records each created pawn as a weak reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapSpawn : MonoBehaviour
{
	public	int						npcID;
	public	int						spawnMaxCount;			// 스폰 최대 마리수
	public	int						initialSpawnCount;		// 초기 스폰 마리수
	public	float					spawnIntervalMin;		// 스폰 최소 시간간격
	public	float					spawnIntervalMax;		// 스폰 최대 시간간격
	private	Transform				myTransform;
	
	/// <summary>
	/// Weak references let a pawn whose target reads as null drop out of the count, so the cap is
	/// measured against entries that UpdateProc has not pruned.
	/// </summary>
	public	List<System.WeakReference> npcList = new List<System.WeakReference>();
	
	//-------------------------------------------------------------------------------------------
	// Auto Spawn
	//-------------------------------------------------------------------------------------------
	private void Start()
	{
		myTransform = transform;
		StartCoroutine(UpdateProc());
	}
	
	System.Collections.IEnumerator UpdateProc()
	{
		for(int i = 0; i < initialSpawnCount; ++i)
		{
			Spawn();
		}
		
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(spawnIntervalMin, spawnIntervalMax));
			
			// Iterating backwards keeps the remaining indices valid while entries are removed.
			for(int i = npcList.Count - 1; i >= 0; --i)
			{
				Pawn pawn = npcList[i].Target as Pawn;
				if(pawn == null || pawn.IsDead())
				{
					npcList.Remove(npcList[i]);
				}
			}
			
			if(!SpawnManager.Instance.pause)
			{
				Spawn();
			}
		}
	}
	
	public void Spawn()
	{
		// With spawnMaxCount 3 and three entries still in npcList, the request is skipped until
		// one is pruned.
		if(npcList.Count >= spawnMaxCount)
		{
			return;
		}
		
		PawnManager.Instance.CreateNpc(myTransform.position, myTransform.rotation, 
		                               npcID, SpawnRegion.None, OnCompleted);
	}
	
	private void OnCompleted(Pawn pawn)
	{
		npcList.Add(new System.WeakReference(pawn));
	}
}
