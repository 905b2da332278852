using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SpawnEntity
{
	public	TableSpawn				tblSpawn;
	public	Coroutine				coroutine;
}


/// <summary>
/// Runs spawn tables for the current growth stage and rebuilds them when the stage changes.
/// </summary>
public class SpawnManager : TMnSingleton<SpawnManager>
{
	private	int						curGrowthIndex = 0;
	private	int						totalMaxCount;
	public	int						totalCreatedCount;
	
	List<SpawnEntity>				spawnEntities = new List<SpawnEntity>();
	
	private	bool					ready = false;
	private	Coroutine				coroutine;
	
	public	bool					pause = false;

	private	List<Vector3>			regionPoints = new List<Vector3>();
	
	List<int> tmpList = new List<int>();

	
	public void Initialize()
	{
		ready = true;
		
		regionPoints.Clear();
		// Placeholder at index zero so regionPoints can be indexed by SpawnRegion, where None
		// comes first.
		regionPoints.Add(Vector3.one);
		
		// 맵 기준의 지역 만들어지는 위치 생성
		for(SpawnRegion i = SpawnRegion.RegionA; i < SpawnRegion.Max; ++i)
		{
			string objName = string.Format("Map/region_points/{0}", i.ToString());
			GameObject spawnPoint = GameObject.Find(objName);
			// Throws if a region marker object is missing from the scene.
			regionPoints.Add(spawnPoint.transform.position);
		}
		
		coroutine = StartCoroutine(UpdateProc());
	}
	
	public void Reset()
	{
		for(int i = 0; i < spawnEntities.Count; ++i)
		{
			if(spawnEntities[i].coroutine != null)
			{
				StopCoroutine(spawnEntities[i].coroutine);
				spawnEntities[i].coroutine = null;
			}
		}
		
		spawnEntities.Clear();
		
		if(coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
		
		curGrowthIndex = 0;
		ready = false;
	}
	
	private IEnumerator UpdateProc()
	{
		while(true)
		{
			// 게임이 플레이 중인 경우에만 스폰
			if(ready && !pause)
			{
				if(AccountInfo.battleType == BattleType.Peace && 
				   SceneManager.Instance.GetMapType() == MapType.Normal)
				{
					int growthIndex = PawnManager.Instance.GetCurrentGrowthIndex();
					RefreshList(growthIndex);
				}
			}
			
			// 0.2초마다 체크
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	//-------------------------------------------------------------------------------------------
	// 게임의 진행 단계가 변할때 (시간이 흐르거나 몬스터가 진화해서 등급이 바뀌면) 스폰 목록을 
	// 갱신해준다. 기본 몹 리스트를 돌면서 스폰 코루틴을 돌리고 마릿수 제한이 필요한 경우에는 
	// 체크 루틴을 추가해준다.
	//-------------------------------------------------------------------------------------------
	public void RefreshList(int growthIndex)
	{
		// curGrowthIndex starts at zero, so a growth index of zero never builds a list.
		if(curGrowthIndex == growthIndex)
		{
			return;
		}
		
		// 진화라던가 현 상태가 바뀐 경우 기존 인원은 정리한다.
		PawnManager.Instance.DisappearNpc();
		
		// NPCs are cleared before the table lookup, so a missing table still empties the map.
		List<TableSpawn> tbls = TableManager.GetTableSpawn(growthIndex);
		
		if(tbls == null)
		{
			return;
		}
		
		curGrowthIndex = growthIndex;
		
		// 최대 마리 수의 합계
		totalMaxCount = 0;
		totalCreatedCount = 0;
		
		
		for(int i = 0; i < tbls.Count; ++i)
		{
			SpawnEntity entity = new SpawnEntity();
			entity.tblSpawn = tbls[i];
			// Old entities are not stopped here; each one removes itself on its next Spawn once
			// its table Index no longer matches.
			entity.coroutine = StartCoroutine(SpawnProc(entity));
			totalMaxCount += entity.tblSpawn.MaxCount;
			spawnEntities.Add(entity);
			
			// 시작 곳의 중심에 들어오기 전에 지역 A B C D로 일정 개체의 NPC를 스폰
			if(entity.tblSpawn.InitialNearCount > 0)
			{
				SpawnRegion spawnRegion = SpawnRegion.RegionA;
				// At least one spawn runs even with MaxCount zero; the first InitialNearCount go
				// near the player, the rest cycle through the regions A, B, C and D.
				int loopCount = Mathf.Max (entity.tblSpawn.MaxCount, 1);
				int spawnCount = 0;
				bool nearPlayer = false;
				for(int j = 0; j < loopCount; ++j)
				{
					nearPlayer = spawnCount < entity.tblSpawn.InitialNearCount;
					
					Spawn(entity, spawnRegion++, nearPlayer);
					spawnCount++;
					
					if(spawnRegion >= SpawnRegion.Max)
					{
						spawnRegion = SpawnRegion.RegionA;
					}
				}
			}
		}
	}
	
	private IEnumerator SpawnProc(SpawnEntity entity)
	{
		while(true)
		{
			// Waits first, so timed spawns begin SpawnTime seconds after the list is built.
			yield return new WaitForSeconds(entity.tblSpawn.SpawnTime);
			
			if(pause)
			{
				continue;
			}
			
			Spawn(entity, SpawnRegion.None, false);
		}
	}
	
	//-------------------------------------------------------------------------------------------
	// 새로운 NPC 키우기 몹 생성
	// spawnRegion : 다른 몬스터와 겹치지 않도록 일정 지역마다 스폰 시킬때 사용한다.
	// nearPlayer : 일정량의 몬스터를 유저 근처에도 스폰 시킨다.
	//-------------------------------------------------------------------------------------------
	public void Spawn(SpawnEntity entity, SpawnRegion spawnRegion, bool nearPlayer)
	{
		if(AccountInfo.battleType != BattleType.Peace)
		{
			return;
		}
		
		if(!AccountInfo.mapEntered)
		{
			return;
		}
		
		if(AccountInfo.hasLeagueUpDirection)
		{
			return;
		}
		
		if(AccountInfo.hasReward)
		{
			return;
		}
		
		TableSpawn table = entity.tblSpawn;
		
		int totalMax = totalMaxCount;
		// 포식 능력이 있으면,
		Pawn pawn = PawnManager.Instance.player;
		if(pawn != null && pawn.ready)
		{
			// A prey passive raises the total cap; for example 20 from the tables plus 5 gives 25.
			totalMax += (int)pawn.GetPassiveValue(Defines.passivePreyInc);
		}
		
		/* 진화로 인해서 배치 상태가 변경된 경우 */
		if( curGrowthIndex != table.Index )
		{
			Remove(entity);
			return;
		}
		
		int count = 0;
		tmpList.Clear();
		SpawnRegion resultRegion = SpawnRegion.RegionA;
		PawnManager.Instance.GetCurrentCount(table.NpcID, ref count, ref resultRegion, tmpList);
		
		
		if(spawnRegion == SpawnRegion.None)
		{
			spawnRegion = resultRegion;
		}
		
		// Skips only when both the per-type count and the total cap are reached; either limit
		// alone does not stop spawning.
		if((count >= table.MaxCount) && (totalCreatedCount >= totalMax) )
		{
			return;
		}
				
		// 맵 전체에 골고루 생성된다면 지역 경계선에 몬스터가 몰리게 된다.
		// 지역을 만들어 주고 그 안에 골고루 뿌려지게 한다.
		float mapSizeHalf = SceneManager.Instance.GetMapSize();
		// This point is always replaced below, in both branches.
		Vector3 point = Util.GetRandomPoint2D(0.0f, mapSizeHalf) + regionPoints[(int)spawnRegion];

		
		// 유저 캐릭터에 일정량은 근처에 스폰시킨다.
		if(nearPlayer)
		{
			Vector3 charPoint = pawn != null ? pawn.position : Vector3.one;
			// Halving the radius keeps near-player spawns within a quarter of the map size.
			mapSizeHalf = mapSizeHalf / 2.0f;
			point = Util.GetRandomPoint2D(0.0f, mapSizeHalf) + charPoint;
		}
		// 지역을 ABCD로 만들어서 그 안으로 스폰시킨다.
		// 지역을 정해 줘서 지역이 영역을 벗어날 수 없도록 만든다.
		else
		{
			mapSizeHalf = mapSizeHalf / 2.0f;
			point = Util.GetRandomPoint2D(0.0f, mapSizeHalf) + regionPoints[(int)spawnRegion];
			
		}
		// Random Z rotation over the full circle, from -180 to 180 degrees.
		Quaternion rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range( -Mathf.PI, Mathf.PI ) * Mathf.Rad2Deg);
		
		// NPC 생성
		PawnManager.Instance.CreateNpc(point, rotation, table.NpcID, spawnRegion, null);
	}
	
	//-------------------------------------------------------------------------------------------
	// 삭제
	//-------------------------------------------------------------------------------------------
	private void Remove(SpawnEntity entity)
	{
		if(entity.coroutine != null)
		{
			StopCoroutine(entity.coroutine);
			entity.coroutine = null;
		}
		
		// May be called from within the entity's own coroutine; stopping it ends that coroutine
		// after this call.
		spawnEntities.Remove(entity);
	}
	
	//-------------------------------------------------------------------------------------------
	// 몹 정보 체크
	//-------------------------------------------------------------------------------------------
	public bool IsPossibleNpc(int npcTableIndex)
	{
		// True if any active spawn table spawns this NPC index.
		for(int i = 0; i < spawnEntities.Count; ++i)
		{
			if(spawnEntities[i].tblSpawn.NpcID == npcTableIndex)
			{
				return true;
			}
		}
		return false;
	}
}
