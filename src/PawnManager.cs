/*
 * Owns every live Pawn, holding it both in an ordered list and in a dictionary keyed by serverID,
 * and tracks which one is the local player. The Make and Create methods build pawns and register
 * them. Remove only queues a pawn; ClearRemovedPawn, run at the end of Update, destroys queued
 * pawns once they report ready. Queries scan the list to pick enemies, skill targets and
 * per-region spawn counts. Local NPCs raise SpawnManager.totalCreatedCount when made and lower it
 * when removed, so both paths must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;

public class PawnManager : TSingleton<PawnManager>
{
	/// <summary>
	/// Source of serverIDs for local NPCs; it only grows, and Reset leaves it unchanged.
	/// </summary>
	private int npcIDIndex = 0;
	
	private List<Pawn> pawns = new List<Pawn>(32);
	/// <summary>
	/// Pawns waiting for ClearRemovedPawn; they stay in pawns and pawnHash until then, so lookups
	/// and scans still see them.
	/// </summary>
	private List<Pawn> pawnsForRemove = new List<Pawn>(32);
	/// <summary>
	/// Maps serverID to the newest pawn made with it; MakePawn overwrites an older entry, so the
	/// list can briefly hold two pawns with one serverID.
	/// </summary>
	private Dictionary<string, Pawn> pawnHash = new Dictionary<string, Pawn>(32);
	
	public Pawn player
	{
		get;
		set;	
	}	

	public bool pausePatrol
	{
		get;
		set;
	}

	public bool showBounds
	{
		get;
		set;
	}
	
    public bool showHud
    {
        get;
        set;
    }

	private PawnManager()
	{

	}
	
	public override void Reset()
	{
		this.player = null;
		// Destroys every pawn at once, bypassing the removal queue, and zeroes the spawn count
		// since no local NPC is left.
		for (int i = this.pawns.Count - 1; i >= 0; --i)
		{
			this.pawns[i].Destroy();
			this.pawns[i] = null;
		}
		this.pawns.Clear();
		this.pawnsForRemove.Clear();
		this.pawnHash.Clear();
		SpawnManager.Instance.totalCreatedCount = 0;
	}
    public void ResetExceptPlayer()
    {
        // Walks backwards so removing the current item does not shift pawns not yet visited; pawns
        // here are destroyed at once rather than queued.
        for (int i = this.pawns.Count - 1; i >= 0; --i)
        {
            if (this.pawns[i] == this.player)
                continue;
            if (this.pawns[i].localNpc == true)
                SpawnManager.Instance.totalCreatedCount--;
            this.pawnHash.Remove(this.pawns[i].serverID);
            this.pawns[i].Destroy();
            this.pawns.Remove(this.pawns[i]);
        }
    }

	public override void Destory()
	{
		this.Reset();
		base.Destory();
	}
	
	public override void Update()
	{
		// Pawns update first, so any Remove they trigger this frame is applied by ClearRemovedPawn
		// right after.
		for (int i = this.pawns.Count - 1; i >= 0; --i)
			this.pawns[i].Update();
		this.ClearRemovedPawn();
	}
	
	public void LateUpdate()
	{
		for (int i = this.pawns.Count - 1; i >= 0; --i)
			this.pawns[i].LateUpdate();
	}
	
	public Pawn FindByServerID(string serverID)
	{
		Pawn pawn = null;
		if (this.pawnHash.TryGetValue(serverID, out pawn) == false)
			return null;
		return pawn;
	}
	
	public Pawn FindByUniqueID(string uniqueID)
	{
		for (int i = 0; i < this.pawns.Count; ++i)
		{
			if (this.pawns[i].uniqueID == uniqueID)
				return this.pawns[i];
		}
		return null;
	}
	
	public void Remove(string serverID)
	{
		Pawn pawn = this.FindByServerID(serverID);
		if (pawn != null)
			this.Remove(pawn);
	}
	
	public void Remove(Pawn pawn)
	{
		// Queuing twice is ignored, so a pawn is destroyed and counted down only once.
		if (this.pawnsForRemove.Contains(pawn))
			return;
		this.pawnsForRemove.Add(pawn);
		
		// The player reference is cleared at once even though the pawn stays in the list until it
		// is ready.
		if (this.player == pawn)
			this.player = null;
	}
	
	public void ClearRemovedPawn()
	{
		for (int i = this.pawnsForRemove.Count - 1; i >= 0; --i)
		{
			Pawn pawn = this.pawnsForRemove[i];
			// A pawn not yet ready stays queued and is tried again on the next ClearRemovedPawn.
			if (pawn.ready == false)
				continue;
			
			// Pairs with the increment in CreateNpc.
			if (pawn.localNpc == true)
				SpawnManager.Instance.totalCreatedCount--;
			
			// A pawn replaced under its serverID leaves the new one's entry in the hash.
			if (this.FindByServerID(pawn.serverID) == pawn)
				this.pawnHash.Remove(pawn.serverID);
			this.pawns.Remove(pawn);
			pawn.Destroy();
			this.pawnsForRemove.Remove(pawn);
		}
	}

	public int GetCurrentGrowthIndex()
	{
		// Returns 0 when no growth row matches the account weight.
		TableGrowth growth = TableManager.GetTableGrowth(AccountInfo.pawnInfo.weight);
		if( growth == null ) {
			return 0;
		}
		return growth.Index;
	}
	
	/// <summary>
	/// Counts every pawn with this table index, including ones queued for removal.
	/// </summary>
	public int GetCurrentCount(int tableIndex)
	{
		int currentCount = 0;
		for (int i = 0; i < this.pawns.Count; ++i)
		{
			if (this.pawns[i].tableIndex != tableIndex)
				continue;
			currentCount++;
		}
		return currentCount;
	}
	
	public void GetCurrentCount(int tableIndex, ref int currentCount, ref SpawnRegion leastRegion, List<int> areaCounts)
	{
		// Counts only local, visible pawns placed in a region; areaCounts is indexed directly by
		// (int)spawnRegion, and its five slots fit values 0 to 4.
		currentCount = 0;
		leastRegion = SpawnRegion.RegionA;
		areaCounts.Clear();
		areaCounts.Add(0);	// dummy
        areaCounts.Add(0);
        areaCounts.Add(0);
        areaCounts.Add(0);
        areaCounts.Add(0);
 
		Pawn pawn = null;
		for (int i = 0; i < this.pawns.Count; ++i)
		{
			pawn = this.pawns[i];
            if (pawn.tableIndex != tableIndex)
                continue;
			if (pawn.spawnRegion == SpawnRegion.None)
				continue;
			if( pawn.serverObject == true ) {
				continue;
			}
			if( pawn.IsDisappear() == true ) {
				continue;
			}

			areaCounts[ (int)pawn.spawnRegion ] += 1;
			currentCount++;
		}
		
		// Picks the first region with the lowest count, since an equal count does not replace it:
		// counts 0,2,1,1,3 at slots 0 to 4 give (SpawnRegion)2. Slot 0 is never considered.
		int minCount = 10000000;
		for ( int i = 1; i < areaCounts.Count; ++i)
		{
			if( minCount <= areaCounts[i] )
				continue;
			minCount = areaCounts[i];
			leastRegion = (SpawnRegion)i;
		}
	}
	
	public bool HasOther()
	{
		// True when any user pawn other than the local one is present, whether ready or not.
		for (int i = 0; i < this.pawns.Count; ++i)
		{
			if( this.pawns[i].IsUser() == false )
				continue;
			if (this.pawns[i].mine == true)
				continue;
			return true;
		}
		return false;
	}
	
	public bool IsInEscapePortalArea(List<Vector3> escapePosList, Vector3 pos, float portalInBound)
	{
		bool ret = true;
		
		for ( int i = 0; i < escapePosList.Count; ++i )
		{
			// portalInBound is compared with a squared distance, so a bound of 4 means 2 units.
			// Returns false as soon as pos is that close to any listed position, and true when it
			// is near none or the list is empty.
			float sqr = (escapePosList[i] - pos).sqrMagnitude;
			if ( sqr > portalInBound )
				continue;
			
			ret = false;
			break;
		}
		return ret;
	}
	public List<Vector3> GetEscapePortalPos()
	{
		// Collects the positions of all objects tagged Nest, then those tagged Portal, into a new
		// list on each call.
		List<Vector3> ret = new List<Vector3>();
		
		GameObject[] nestObj = GameObject.FindGameObjectsWithTag("Nest");
		if (nestObj != null)
		{
			for (int i = 0; i < nestObj.Length; ++i)
			{
				ret.Add(nestObj[i].transform.position);
			}
		}
		
		GameObject[] PortalObj = GameObject.FindGameObjectsWithTag("Portal");
		if( nestObj != null )
		{
			for ( int i = 0; i < PortalObj.Length; ++i )
			{
				ret.Add(PortalObj[i].transform.position);
			}
		}
		
		return ret;
	}
	
	public Pawn FindEnemy(Pawn source, float range, float sight, bool escapePortal = false, float portalInBound = 4.0f, float escapeInnerRange = -1.0f)
	{
		// Returns the nearest ready, visible, living enemy of source inside range and the sight
		// cone, or null; a range below 0.01 returns null at once.
		if( range < 0.01f )
			return null;
		
		Pawn find = null;
		Pawn other = null;
		float sqr = 0.0f;
		// Starts as the squared range and shrinks to each accepted pawn's squared distance, so
		// later pawns must be at least as close: with range 5 the bound is 25, a pawn at 16 wins,
		// and one at 20 after it is skipped. On an equal distance the later pawn wins.
		float sqrRange = range * range;
		float angle = 0.0f;

		float mapSize = SceneManager.Instance.GetMapSizeSqr();
		
		List<Vector3> escapePosList = null;
		if (escapePortal)
			escapePosList = GetEscapePortalPos();

		for (int i = 0; i < this.pawns.Count; ++i)
		{
			other = pawns[i];
			if (other.ready == false)
				continue;
			if (other.IsEnemy(source.team) == false)
				continue;
			if (other.hiding == true)
				continue;
            if (other.IsDead())
                continue;
			if( other.IsAutoRevival() == true )
				continue;
			if( other.IsDisappear() == true )
				continue;
			
			sqr = (source.position - other.position).sqrMagnitude;
			
			if (sqr > sqrRange)
				continue;
			// escapeInnerRange is also compared with the squared distance; the default of -1 lets
			// every pawn through.
			if (sqr < escapeInnerRange)
				continue;
			
			angle = Util.GetAngle(source.transform.up, other.position - source.position);
			// An angle from source's up vector above half of sight is rejected, so sight is the
			// full cone width: sight 90 accepts up to 45.
			if (angle > sight * 0.5f)
				continue;
			
			// Drops targets farther from the world origin than the map bound, with both values
			// squared.
			if( other.position.sqrMagnitude > mapSize )
				continue;
			
            // With escapePortal set, targets within portalInBound of any nest or portal are
            // skipped.
            if (escapePosList != null && IsInEscapePortalArea(escapePosList, other.position, portalInBound) == false)
                continue;
		
            find = other;
			sqrRange = sqr;
		}

		return find;
	}

	public Pawn FindUserEnemy(Pawn source)
	{
		// Picks the nearest ready enemy user pawn by plain distance; pawns 10,000,000 units or
		// farther are never picked.
		float longest = 10000000.0f;
		Pawn select = null;
        Pawn pawn = null;
		for (int i = 0; i < this.pawns.Count; ++i)
		{
			pawn = this.pawns[i];
			if (pawn.ready == false)
				continue;
			
			if (pawn.IsUser() == false)
				continue;
			if (pawn.IsEnemy(source.team) == false)
				continue;
			
			float dis = Vector3.Distance(source.transform.position, pawn.transform.position);
			if( dis < longest)
			{
				longest = dis;
				select = pawn;
			}
		}
		return select;
	}
	
	/// <summary>
	/// Area skills target server pawns that are not the player's, lack a shield and are within the
	/// skill range of the player; None and Self target only the player.
	/// </summary>
	public List<string> FindSkillTarget(int skillIndex)
	{
		TableSkill table = TableManager.GetTableSkill(skillIndex);
		
		List<string> list = new List<string>();
		
		// Every handled target type reads this.player, so the player must exist; any other target
		// type returns an empty list.
		TargetType tt = (TargetType)table.Target;
		if (tt == TargetType.None || tt == TargetType.Self)
		{
			list.Add(this.player.serverID);
		}
		else if (tt == TargetType.Area)
		{
			Pawn pawn = null;
			float sqr = 0.0f;
			// Range is squared to match sqrMagnitude: Range 3 accepts pawns up to 9 squared units,
			// that is 3 units, away.
			float sqrRange = table.Range * table.Range;
			for (int i = 0; i < this.pawns.Count; ++i)
			{
				pawn = this.pawns[i];
				if (pawn.ready == false)
					continue;
				if (pawn.serverObject == false)
					continue;
				if (pawn.mine == true)
					continue;
				if (pawn.HasBuff(AffectType.Shield) == true)
					continue;
				
				sqr = (this.player.position - pawn.position).sqrMagnitude;
				if (sqr > sqrRange)
					continue;
				list.Add(pawn.serverID);
			}
		}
		return list;
	}
	
	public List<Pawn> FindSkillTargetForTutorial(int skillIndex)
	{
		// Applies the same rules as FindSkillTarget but returns the pawns themselves instead of
		// their serverIDs.
		TableSkill table = TableManager.GetTableSkill(skillIndex);

		List<Pawn> list = new List<Pawn>();

		TargetType tt = (TargetType)table.Target;
		if (tt == TargetType.None || tt == TargetType.Self)
		{
			list.Add(this.player);
		}
		else if (tt == TargetType.Area)
		{
			Pawn pawn = null;
			float sqr = 0.0f;
			float sqrRange = table.Range * table.Range;
			for (int i = 0; i < this.pawns.Count; ++i)
			{
				pawn = this.pawns[i];
				if (pawn.ready == false)
					continue;
				if (pawn.serverObject == false)
					continue;
				if (pawn.mine == true)
					continue;
				if (pawn.HasBuff(AffectType.Shield) == true)
					continue;

				sqr = (this.player.position - pawn.position).sqrMagnitude;
				if (sqr > sqrRange)
					continue;
				list.Add(pawn);
			}
		}
		return list;
	}
	
	public void FindEnemiesByDistance(List<Pawn> results)
	{
		// Fills results with every ready pawn not owned locally, of any team, nearest first; with
		// no player it stays empty.
		results.Clear();
		if (this.player == null)
			return;
		
		Pawn pawn = null;
		for (int i = 0; i < this.pawns.Count; ++i)
		{
			pawn = this.pawns[i];
			if (pawn.ready == false)
				continue;
			if (pawn.mine == true)
				continue;
			
			// Stored as a squared distance, which sorts the same way as the real distance.
			pawn.distanceFromPlayer = (this.player.position - pawn.position).sqrMagnitude;
			results.Add(pawn);
		}
		
		results.Sort((Pawn a, Pawn b)=>{ return a.distanceFromPlayer.CompareTo(b.distanceFromPlayer); });
	}
	
	public void RemoveAllServerObjectExceptPlayer()
	{
		Pawn pawn = null;
		for (int i = this.pawns.Count - 1; i >= 0; --i)
		{
			pawn = this.pawns[i];
			if (pawn == this.player)
				continue;
			if( pawn.serverObject == true ||
			   pawn.IsUser() == true ) {
				// Only queues the pawn, which leaves the list when ClearRemovedPawn runs; local
				// NPCs that are neither server objects nor users stay.
				this.Remove(this.pawns[i]);
			}
		}
	}
	
	public void ResetTarget(Pawn targetPawn)
	{
		if( targetPawn == null ) {
			return;
		}
		Pawn pawn = null;
		for (int i = 0; i < this.pawns.Count; ++i)
		{
			pawn = this.pawns[i];
			if (pawn.targetPawn == null)
				continue;
			// Clears the target of every pawn currently aimed at targetPawn; a null argument does
			// nothing.
			if (pawn.targetPawn.target != targetPawn )
				continue;
			pawn.ResetTarget();
		}
	}

	public void DisappearNpc()
	{
		Pawn pawn = null;
		for (int i = 0; i < this.pawns.Count; ++i)
		{
			pawn = this.pawns[ i ];
			// Sends every local non-user pawn into the Disappear state, leaving server objects and
			// users as they are.
			if( pawn.serverObject == true ) {
				continue;
			}
			if( pawn.IsUser() == true ) {
				continue;
			}
			pawn.SetCurrentState( PawnFsmState.Disappear );
		}
	}

	/// <summary>
	/// A new pawn with a serverID already in the hash replaces the old one, which is queued for
	/// removal and replaced in the hash now.
	/// </summary>
	public Pawn MakePawn(MakePawnInfo info)
	{
		Pawn pawn = new Pawn();
		// A pawn whose Create fails is dropped and never registered.
		if (pawn.Create(info) == false)
			return null;
		
		this.pawns.Add(pawn);
		if (this.pawnHash.ContainsKey(pawn.serverID) == true)
			this.Remove(this.pawnHash[pawn.serverID]);
		this.pawnHash[pawn.serverID] = pawn;
		
		return pawn;
	}
	
	public bool CreatePlayer(string serverID, string nickname, Vector3 pos, Quaternion rot, PawnInfo pawnInfo, System.Action<Pawn> fnCompleted)
	{
		MakePawnInfo info = new MakePawnInfo();
		info.Set(RscType.Pawn, AccountInfo.uniqueID, serverID, nickname, pos, rot, pawnInfo, true, 1.0f, fnCompleted);
		
		// Assigning player after MakePawn matters: if the old player had this serverID, Remove
		// cleared player while queuing it.
		this.player = this.MakePawn(info);
		if (this.player != null)
		{
			this.player.mine = true;
			this.player.ReserveMoveInfo(null);
		}
		// Returns true even when MakePawn failed, so callers can learn of failure only through
		// player being null.
		return true;
	}
	
	public Pawn CreateOther(string uniqueID, string serverID, string nickname, MoveInfo moveInfo, PawnInfo pawnInfo, 
		List<BuffInfo> buffInfoList, System.Action<Pawn> fnCompleted = null)
	{
		MakePawnInfo info = new MakePawnInfo();
		info.Set(RscType.Pawn, uniqueID, serverID, nickname, moveInfo.pos, moveInfo.rot, pawnInfo, true, 1.0f, fnCompleted);
		info.buffInfoList = buffInfoList;
		
		Pawn pawn = this.MakePawn(info);
		if (pawn != null)
			pawn.ReserveMoveInfo(moveInfo);
		return pawn;
	}
	
	public bool CreateNpc(Vector3 pos, Quaternion rot, int tableIndex, SpawnRegion spawnRegion = SpawnRegion.None, System.Action<Pawn> fnCompleted = null)
	{
		MakePawnInfo info = new MakePawnInfo();
		
		TableChar charTable = TableManager.GetTableChar(tableIndex);

		PawnInfo pawnInfo = new PawnInfo();
		// The serverID comes from the local counter, skipping any id already in the hash: with the
		// counter at 4 and "5" taken, the result is "6".
		string serverID = this.MakeEmptyServerID();
		// A local monster takes its level and weight from its table row; weight doubles as
		// weightMax, and stats start at zero.
		pawnInfo.Set(PawnType.Monster, tableIndex, charTable.Level, 0, 0, 0, 0, 0, charTable.Weight,
		             charTable.Weight, new Dictionary<int, int>(), Team.Enemy);
		// Local NPCs have an empty uniqueID and pass false where server-made pawns pass true.
		info.Set(RscType.Pawn, string.Empty, serverID, charTable.GetCharName(), pos, rot, pawnInfo, false, 1.0f, fnCompleted);
		info.spawnRegion = spawnRegion;

		Pawn pawn = this.MakePawn(info);
		if (pawn != null)
		{
			pawn.localNpc = true;
			// Counted only when the pawn was made, paired with the decrement when a localNpc pawn
			// is removed.
			SpawnManager.Instance.totalCreatedCount++;
		}
		
		return true;
	}

	public bool CreateServerNpc(string serverID, Vector3 pos, Quaternion rot, int tableIndex, float scale, System.Action<Pawn> fnCompleted = null)
	{
		MakePawnInfo info = new MakePawnInfo();

		TableChar charTable = TableManager.GetTableChar(tableIndex);
		
		PawnInfo pawnInfo = new PawnInfo();
		pawnInfo.Set(PawnType.Monster, tableIndex, charTable.Level, 0, 0, 0, 0, 0, charTable.Weight,
		             charTable.Weight, new Dictionary<int, int>(), Team.Enemy);
		// Server NPCs use the given serverID and scale and are not marked local, so the spawn
		// count is untouched; true is returned whether or not MakePawn succeeds.
		info.Set(RscType.Pawn, string.Empty, serverID, charTable.GetCharName(), pos, rot, pawnInfo, true, scale, fnCompleted);
		
		this.MakePawn(info);
		
		return true;
	}
	
	private string MakeEmptyServerID()
	{
		string serverID = (++this.npcIDIndex).ToString();
		while( this.pawnHash.ContainsKey(serverID) == true)
			serverID = (++this.npcIDIndex).ToString();
		return serverID;
	}
}
