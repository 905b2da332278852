/*
 * Runs a pawn's behaviour as a state machine: handlers are grouped by state name prefix (Create,
 * Idle, Patrol, Alert, Skill, Die, AutoRevival, Disappear, LeagueUp, ResetRanking, Victory), and
 * transitions happen by assigning currentState or calling owner.SetCurrentState. Init must run
 * first, because nearly every handler dereferences owner and tblChar. Enter handlers start
 * coroutines kept in fields, and the matching exit handlers and Destroy stop them. In Idle,
 * polling coroutines push monsters into Patrol or Alert and drive the local pawn's automatic
 * hunting. Trigger events from Idle, Patrol and Alert all go to ProcessCollision, which turns body
 * contact by the player into damage on its target, limited by one shared bump timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PawnFsm : MnFsmBase
{
	/// <summary>
	/// Character table row copied from the pawn in Init; supplies the alert ranges, escape speed
	/// and angle, deceleration time and patrol distances used below.
	/// </summary>
	protected TableChar tblChar;
	public PawnFsmState pawnFsmState;
	/// <summary>
	/// Must be set before entering Skill; Skill_Enter falls back to Idle when it is null, and
	/// Skill_Update reads its ActionTime every frame.
	/// </summary>
	public TableSkill curTblSkill;

	Coroutine coroutineAlertUpdate;
	/// <summary>
	/// Cleared on each Alert entry, so the escape-angle offset in Invoke_RunAway applies only to
	/// the first flight of an alert and later refreshes flee straight away.
	/// </summary>
	bool alertAppliedAngle = false;

	public Pawn owner { get; protected set; }

	public System.Action<Pawn> fnCompletedSpawn;

	/// <summary>
	/// Holds the screenshot taken at the start of Die_Enter until it is handed to the reward panel
	/// two seconds later.
	/// </summary>
	UIScreenShotInfo info;
	GameObject goDieEffect;

	/// <summary>
	/// Seeding lastBumpTime with the server time means a bump within the first 100 ms (or 1000 ms
	/// for server objects) after Init is rejected.
	/// </summary>
	public void Init( Pawn pawn )
	{
		owner = pawn;
		tblChar = pawn.tblChar;
		lastBumpTime = AccountInfo.ServerNow;
	}

	/// <summary>
	/// Stops every coroutine that has a stored handle and nulls the handle, so a second call does
	/// nothing.
	/// </summary>
	public void Destroy()
	{
		if( null != coroutineAlertUpdate ) { base.StopCoroutine( coroutineAlertUpdate ); coroutineAlertUpdate = null; }
		if( null != coroutinePatrolUpdate ) { base.StopCoroutine( coroutinePatrolUpdate ); coroutinePatrolUpdate = null; }
		if( null != coroutineIdleAction ) { base.StopCoroutine( coroutineIdleAction ); coroutineIdleAction = null; }
		if( null != coroutinePatrol ) { base.StopCoroutine( coroutinePatrol ); coroutinePatrol = null; }
		if( null != coroutineAlert ) { base.StopCoroutine( coroutineAlert ); coroutineAlert = null; }
		if( null != coroutineAuto ) { base.StopCoroutine( coroutineAuto ); coroutineAuto = null; }
	}

	/// <summary>
	/// Turns the player's body contact into damage on its current target. The checks run cheapest
	/// first (layer and name), then the target's state, then the owner's. Puff-up is applied before
	/// the weight check and the bump throttle, so a target can puff up even when no damage follows.
	/// </summary>
	void ProcessCollision( Collider2D collider )
	{
		if( null == collider ) return;
		if( collider.gameObject.layer != Defines.layerBodyCollider ) return;

		// only player
		if( null == owner || false == owner.IsUser() ) return;
			
		PawnFsm targetFsm = null;
		Pawn targetPawn = null;

		// The FSM is looked up on the collider's parent, so the body collider has to be a direct
		// child of the pawn object.
		if( false == string.Equals( collider.name, "body_collider" ) ) return;

		if( null == collider.transform.parent ) return;
		targetFsm = collider.transform.parent.GetComponent<PawnFsm>();
		if( null == targetFsm ) return;
		targetPawn = targetFsm.owner;
		if( null == targetPawn ) return;

		if( targetPawn.IsDead() ) return;
		if( targetPawn.IsAutoRevival() ) return;
		if( targetPawn.hiding ) return;

		// Contact with any pawn other than the owner's current target is ignored.
		if( owner.GetTarget() != targetPawn ) return;

		if( owner.IsDead() ) return;
		if( owner.IsAutoRevival() ) return;
		if( owner.protection ) return;

		if( true == targetPawn.IsUnbeatable() ) return;

		if( targetPawn.CanPuffUp() )
			targetPawn.ApplyPuffUp();

		// 살찐 몬스터는 충돌처리 없이 플레이어에게 양보
		if( true == targetPawn.IsMonster() ) 
		{
			// Equal weights fall through, so only a strictly heavier monster avoids the bump.
			if( targetPawn.weight > owner.weight ) return;
		}

		// Both intervals share lastBumpTime, so an accepted bump on either kind of target restarts
		// the window for both.
		if( true == targetPawn.serverObject )
		{
			if( false == CheckBumpInterval( 1000f ) ) return;
		}
		else
		{
			if( false == CheckBumpInterval( 100f ) ) return;
		}
		targetPawn.OnDamage( owner );
	}

	System.DateTime lastBumpTime = new System.DateTime();
	/// <summary>
	/// Returns true and restarts the window only when at least limitIntervalMilli ms have passed
	/// since the last accepted bump. Example with limit 1000 and last bump at 0: a call at 600 ms
	/// returns false without moving the window, and a call at 1000 ms returns true and sets the
	/// window start to 1000.
	/// </summary>
	bool CheckBumpInterval( float limitIntervalMilli )
	{
		float intervalMilli = (float)( AccountInfo.ServerNow - lastBumpTime ).TotalMilliseconds;
		if( intervalMilli < limitIntervalMilli ) return false;
		lastBumpTime = AccountInfo.ServerNow;
		return true;
	}

	
	/// <summary>
	/// nearEnemy must already be set; Alert_Update stops the alert at once when it is null.
	/// </summary>
	IEnumerator Alert_Enter()
	{
		alertAppliedAngle = false;
		coroutineAlertUpdate = base.StartCoroutine( ProcAlertUpdate() );
		yield break;
	}

	/// <summary>
	/// Runs the same exit check as ProcAlertUpdate every frame, so a lost enemy ends the alert
	/// without waiting for the next 0.1 s poll.
	/// </summary>
	void Alert_Update()
	{
		// reaction이 없는 경우 예외 처리
		if( null == nearEnemy 
			|| nearEnemy.IsDead()
			|| nearEnemy.IsAutoRevival()
		)
		{
			StopAlert();
			return;
		}
	}

	IEnumerator Alert_Exit()
	{
		// Leaving Alert by any route (death, disappearing) ends the alert polling.
		if( null != coroutineAlertUpdate ) { base.StopCoroutine( coroutineAlertUpdate ); coroutineAlertUpdate = null; }
		yield break;
	}

	void Alert_OnTriggerEnter2D( Collider2D collider )
	{
		ProcessCollision( collider );
	}

	/// <summary>
	/// Every 0.1 s, ends the alert when the enemy is gone, dead, reviving or beyond AlertRangeOut;
	/// otherwise it re-runs the table's reaction, so movement targets are refreshed about ten times
	/// a second.
	/// </summary>
	IEnumerator ProcAlertUpdate()
	{
		while( null != owner )
		{
            // wait
			yield return new WaitForSeconds( 0.1f );

			// check
			if( null == nearEnemy 
				|| nearEnemy.IsDead()
				|| nearEnemy.IsAutoRevival()
				|| null == owner
			)
			{
				StopAlert();
				yield break;
			}

			// target is far
			if( ( nearEnemy.position - owner.position ).magnitude > tblChar.AlertRangeOut )
			{
				StopAlert();
				yield break;
			}

			// The table stores the reaction as a number; any value outside the four listed cases
			// does nothing, the same as Ignore.
			switch( (AlertReaction)tblChar.AlertReaction )
			{
				case AlertReaction.Ignore:
					break;

				case AlertReaction.RunAway:
					Invoke_RunAway();
					break;

				case AlertReaction.Hide:
					Invoke_Hide();
					break;

				case AlertReaction.Attach:
					Invoke_Attach();
					break;
			}
		}
	}

	/// <summary>
	/// Returns the pawn to Idle. Idle_Enter restarts alert polling there, so the pawn can re-alert
	/// after npcAlertInterval. When called from ProcAlertUpdate, the coroutine stops itself here
	/// and the caller then leaves with yield break.
	/// </summary>
	void StopAlert()
	{
		if( null == owner ) return;
		nearEnemy = null;
		owner.ResetPuffUp();
		if( null != coroutineAlertUpdate ) { base.StopCoroutine( coroutineAlertUpdate ); coroutineAlertUpdate = null; }
		currentState = PawnFsmState.Idle;
	}

	/// <summary>
	/// Dereferences owner, so it needs Init to have run.
	/// </summary>
	public bool IsPossibleAlertNpc()
	{
		// no action
		if( owner.pawnType != PawnType.Monster ) return false;
		return true;
	}

	/// <summary>
	/// Picks a point AlertRangeOut away from the owner, moving directly away from the enemy.
	/// Example: enemy at the origin, owner at (3,0), range 10 gives dir (1,0) and dest (13,0). On
	/// the first call of an alert, dir is turned by plus or minus EscapeAngle about the z axis, and
	/// the side is chosen by comparing Util.GetAngleFromCross of the owner's facing with each
	/// candidate.
	/// </summary>
	void Invoke_RunAway()
	{
		Vector3 dir = ( owner.position - nearEnemy.position ).normalized;
		Vector3 dest = dir * tblChar.AlertRangeOut;

		// apply angle
		if( false == alertAppliedAngle )
		{
			float escapeAngle = tblChar.EscapeAngle;
			// Facing is local +Y rotated by the pawn, the same convention the dash in Skill_Enter
			// uses.
			Vector3 ownerDir = owner.rotation * Vector3.up;
			Vector3 rightDir = Quaternion.AngleAxis( escapeAngle, Vector3.forward ) * dir;
			Vector3 leftDir = Quaternion.AngleAxis( -escapeAngle, Vector3.forward ) * dir;			

			float angleRight = Util.GetAngleFromCross( ownerDir, rightDir );
			float angleLeft = Util.GetAngleFromCross( ownerDir, leftDir );
			
			if( angleRight > angleLeft ) 
				dest = rightDir * tblChar.AlertRangeOut;
			else 
				dest = leftDir * tblChar.AlertRangeOut;

			alertAppliedAngle = true;
		}

		// apply position
		dest += owner.position;

		owner.PlayAnimation( "alert", true, true );
		owner.MoveToTarget( dest, tblChar.EscapeSpeed, GlobalData.END_REACHED_DISTANCE );
	}

	/// <summary>
	/// Already hiding does nothing. A hiding spot within AlertRange is used unless the pawn is
	/// already within 1 unit of it; with no spot found, it runs away instead.
	/// </summary>
	void Invoke_Hide()
	{
		if( owner.hiding ) return;

		GameObject hide = TMnSingleton<BattleManager>.Instance.FindNearHiding( owner.position, tblChar.AlertRange );
		if( null != hide )
		{
			if( Vector3.Magnitude( owner.position - hide.transform.position ) < 1.0f )
				return;

			owner.PlayAnimation( "alert", true, true );
			owner.MoveToTarget( hide.transform.position, tblChar.EscapeSpeed, GlobalData.END_REACHED_DISTANCE );
		}
		else
		{
			Invoke_RunAway();
		}
	}

	/// <summary>
	/// Closes in on the enemy, stopping at DecelerationTime * EscapeSpeed. Example: 0.5 s at speed
	/// 4 gives 2 units, so at distance 1.5 it does nothing and at distance 5 it moves toward the
	/// enemy and stops 2 units short.
	/// </summary>
	void Invoke_Attach()
	{
		float totalDistance = tblChar.DecelerationTime * tblChar.EscapeSpeed;
		float curDistance = ( owner.position - nearEnemy.position ).magnitude;

		// enough near
		if( totalDistance > curDistance ) return;
		
		owner.PlayAnimation( "alert", true, true );
		owner.MoveToTarget( nearEnemy, tblChar.EscapeSpeed, totalDistance );
	}

	public bool autoRevivalMoveReady { get; protected set; }
	/// <summary>
	/// Plays the hit animation three times, waiting for each to finish, before the pawn may move.
	/// For the local pawn it then sends ReadyMove. The second ClearBuff drops anything applied
	/// during the animations. The flicker coroutine then sets Idle when the protection time ends.
	/// </summary>
	IEnumerator AutoRevival_Enter()
	{
		owner.ClearBuff();
		owner.ResetTarget();
		owner.StopMoving( false, true );
		EffectManager.Play( "fx_auto_revival", owner.position, owner.scale, ( GameObject go ) => { } );

		owner.PlayAnimation( "hit", false, true );
		while( true == owner.IsPlayingAnim( "hit" ) ) yield return null;
		owner.PlayAnimation( "idle", true, true );

		owner.PlayAnimation( "hit", false, true );
		while( true == owner.IsPlayingAnim( "hit" ) ) yield return null;
		owner.PlayAnimation( "idle", true, true );

		owner.PlayAnimation( "hit", false, true );
		while( true == owner.IsPlayingAnim( "hit" ) ) yield return null;
		owner.PlayAnimation( "idle", true, true );

		if( owner.mine )
		{
			TMnSingleton<NetworkManager>.Instance.Send_AutoRevival( AutoRevivalState.ReadyMove );
		}
		autoRevivalMoveReady = true;

		owner.PlayAnimation( "idle", true, true );
		owner.ClearBuff();

		base.StartCoroutine( ProcFlickerAutoRevivalDone( GlobalData.CREATE_PROTECTION_TIME, GlobalData.CREATE_PROTECTION_FLICKER_TIME ) );
	}

	/// <summary>
	/// Restores full opacity, which the flicker may have left partial, and for the local pawn
	/// reports Done.
	/// </summary>
	IEnumerator AutoRevival_Exit()
	{
		owner.SetColor( new Color( 1, 1, 1, 1 ) );
		if( owner.mine )
		{
			TMnSingleton<NetworkManager>.Instance.Send_AutoRevival( AutoRevivalState.Done );
		}
		autoRevivalMoveReady = false;
		yield break;
	}
		
	/// <summary>
	/// Alpha follows a triangle wave: within each cycle it is the fraction of the cycle elapsed,
	/// inverted on even cycles, so it falls from 1 to 0 and then rises back. Example with cycleTime
	/// 0.2: at 0.05 s count is 0 and alpha is 1-0.25=0.75; at 0.25 s count is 1 and alpha stays
	/// 0.25. The cycleTime guard avoids dividing by zero.
	/// </summary>
	IEnumerator ProcFlickerAutoRevivalDone( float period, float cycleTime )
	{
		if( cycleTime <= 0f ) yield break;
		if( null == owner ) yield break;

		float elapsedTime = 0f;
		float alpha = 0f;
		int count = 0;

		while( elapsedTime < period && null != owner )
		{
			count = Mathf.FloorToInt( elapsedTime / cycleTime );
			alpha = elapsedTime - count * cycleTime;
			alpha /= cycleTime;
			if( 0 == count % 2 ) alpha = 1f - alpha;

			owner.SetColor( new Color( 1, 1, 1, alpha ) );

			elapsedTime += Time.deltaTime;
			yield return null;
		}
		if( null != owner )
			owner.SetCurrentState( PawnFsmState.Idle );
	}

	/// <summary>
	/// The local pawn's spawn runs through this call; Create_Enter leaves the mine branch empty.
	/// </summary>
	public void PlayCreateMine()
	{
		base.StartCoroutine( ProcCreateMine() );
	}

	/// <summary>
	/// Other players flicker under protection, and monsters fade and grow in. Both coroutines pick
	/// the next state themselves, so Create_Update has nothing to do.
	/// </summary>
	IEnumerator Create_Enter()
	{
		owner.PlayAnimation( "idle", true, true );
		if( owner.mine )
		{
		}
		else if( owner.pawnType != PawnType.Monster )
		{
			base.StartCoroutine( ProcFlicker( GlobalData.CREATE_PROTECTION_TIME, GlobalData.CREATE_PROTECTION_FLICKER_TIME ) );
		}
		else
		{
			base.StartCoroutine( ProcFadeIn() );
		}

		yield break;
	}

	void Create_Update()
	{

	}

	/// <summary>
	/// Resets opacity in case a fade or flicker was cut short by stealth or a state change.
	/// </summary>
	IEnumerator Create_Exit()
	{
		owner.SetColor( new Color( 1, 1, 1, 1 ) );
		yield break;
	}

	/// <summary>
	/// Uses the same triangle wave as ProcFlickerAutoRevivalDone but keeps owner.protection set,
	/// which ProcessCollision checks. Stealth ends the flicker early and leaves the colour alone.
	/// It is started only for non-monsters, and IsPossiblePatrolNpc is false for them, so from
	/// Create_Enter it always ends in Idle.
	/// </summary>
	IEnumerator ProcFlicker( float period, float cycleTime )
	{
		if( cycleTime <= 0f ) yield break;
		if( null == owner ) yield break;

		owner.protection = true;

		float elapsedTime = 0f;
		float alpha = 0f;
		int count = 0;

		while( elapsedTime < period && null != owner )
		{
			if( owner.IsStealth() ) break;

			count = Mathf.FloorToInt( elapsedTime / cycleTime );
			alpha = elapsedTime - count * cycleTime;
			alpha /= cycleTime;
			if( 0 == count % 2 ) alpha = 1f - alpha;

			owner.SetColor( new Color( 1, 1, 1, alpha ) );

			elapsedTime += Time.deltaTime;
			yield return null;
		}
		if( false == owner.IsStealth() )
			owner.SetColor( new Color( 1, 1, 1, 1 ) );

		if( null != owner )
			owner.protection = false;

		if( IsPossiblePatrolNpc() && false == TSingleton<PawnManager>.Instance.pausePatrol )
			currentState = PawnFsmState.Patrol;
		else
			currentState = PawnFsmState.Idle;
	}

	/// <summary>
	/// Over npcSpawnFadeTime, alpha rises from 0 to 1 and applyScale from half of owner.scale.x to
	/// all of it. Example: scale 2, period 1 s, at 0.5 s gives alpha 0.5 and applyScale 1 + 0.5 * 1
	/// = 1.5. Afterwards the scale is set to owner.scale.x on every axis.
	/// </summary>
	IEnumerator ProcFadeIn()
	{
		if( null == owner ) yield break;

		float period = Defines.npcSpawnFadeTime;
		float elapsedTime = 0f;
		float alpha = 0f;
		float origScale = owner.scale.x;
		float startScale = origScale * 0.5f;
		float leftScale = origScale - startScale;
		float applyScale = startScale;

		while( elapsedTime < period && null != owner )
		{
			if( owner.IsStealth() ) break;

			alpha = elapsedTime / period;
			applyScale = startScale + alpha * leftScale;
			owner.SetColor( new Color( 1, 1, 1, alpha ) );
			owner.transform.localScale = owner.origScale * applyScale;

			elapsedTime += Time.deltaTime;
			yield return null;
		}
		if( false == owner.IsStealth() )
		{
			owner.SetColor( new Color( 1, 1, 1, 1 ) );
			owner.transform.localScale = Vector3.one * origScale;
		}

		if( IsPossiblePatrolNpc() && false == TSingleton<PawnManager>.Instance.pausePatrol )
			currentState = PawnFsmState.Patrol;
		else
			currentState = PawnFsmState.Idle;
	}

	/// <summary>
	/// The pawn stays on layerMonopoly for the whole fade-in and screen fade, and only
	/// OnFinishedFadeIn puts it back on layerPawn. The timer is updated after the yield, so the
	/// first frame draws with alpha 0.
	/// </summary>
	IEnumerator ProcCreateMine()
	{
		if( null == owner ) yield break;

		owner.gameObject.layer = Defines.layerMonopoly;

		UpdateTimer timer = new UpdateTimer( Defines.mineSpawnFadeTime, true, false );
		float alpha = 0f;
		float origScale = owner.scale.x;
		float startScale = origScale / 2f;
		float leftScale = origScale - startScale;
		float applyScale = startScale;

		while( false == timer.isTimed )
		{
			if( owner.IsStealth() ) break;

			alpha = timer.elapsedTime / timer.periodTime;
			applyScale = startScale + alpha * leftScale;
			owner.SetColor( new Color( 1, 1, 1, alpha ) );
			owner.transform.localScale = owner.origScale * applyScale;

			yield return null;
			timer.Update();
		}
		if( false == owner.IsStealth() )
		{
			owner.SetColor( new Color( 1, 1, 1, 1 ) );
			owner.transform.localScale = Vector3.one * origScale;
		}

		UIManager.Fade( FadeType.In, 0.8f, OnFinishedFadeIn );
	}

	/// <summary>
	/// Finishes the local spawn: it restores the layer, enters Idle, ends the overlay camera, hides
	/// the screen fade and records the time, and only then notifies fnCompletedSpawn.
	/// </summary>
	void OnFinishedFadeIn()
	{
		// owner destroyed or not yet instance is set ( wait )
		if( null == owner ) return;
		if( null == owner.gameObject ) return;

		owner.gameObject.layer = Defines.layerPawn;
		currentState = PawnFsmState.Idle;

		TMnSingleton<SceneManager>.Instance.current.EndOverlayCamera();
		TSingleton<UIManager>.Instance.screenFade.Hide( null );
		owner.SetLastAutoClearTime( Time.time );

		if( null != fnCompletedSpawn ) fnCompletedSpawn( owner );
	}

	/// <summary>
	/// For the local pawn the screenshot is taken before fx_die is started. A user pawn waits for
	/// its hit animation, then every pawn is hidden for 2 s. After that, the local pawn shows the
	/// reward panel with the screenshot and the others are removed from PawnManager.
	/// </summary>
	IEnumerator Die_Enter()
	{	
		owner.ClearBuff();
		owner.StopMoving( false );

		if( owner.mine )
		{
			Texture2D texture = null;
			string filename = string.Empty;
			Util.TakeScreenshot( Screen.width, Screen.height, ref texture, ref filename );
			info = new UIScreenShotInfo( false, texture, filename );

			EffectManager.Play( "fx_die", owner.position, owner.scale, OnDieEffect );
		}

		if( owner.IsUser() )
		{
			while( true == owner.IsPlayingAnim( "hit" ) ) yield return null;
		}

		owner.SetColor( new Color( 1f, 1f, 1f, 0 ) );
		yield return new WaitForSeconds( 2f );

		if( owner.mine )
		{
			TSingleton<UIManager>.Instance.rewardDead.Show( info );
			info = null;
			if( null != goDieEffect ) GameObject.Destroy( goDieEffect );
		}
		else
		{
			TSingleton<PawnManager>.Instance.Remove( owner );
		}
	}

	void Die_Update()
	{

	}

	IEnumerator Die_Exit()
	{
		yield break;
	}

	void OnDieEffect( GameObject go ) 
	{
		goDieEffect = go;
	}

	/// <summary>
	/// Reverse of ProcFadeIn: alpha goes from 1 to 0 and scale from full to half, then the pawn is
	/// removed. The alpha-0 colour set first is overwritten on the first loop pass, where elapsed 0
	/// gives alpha 1. Example at 0.25 of a 1 s period: alpha 0.75.
	/// </summary>
	IEnumerator Disappear_Enter()
	{
		owner.StopMoving( false );
		owner.SetColor( new Color( 1, 1, 1, 0 ) );

		float period = Defines.npcSpawnFadeTime;
		float elapsedTime = 0f;
		float alpha = 0f;
		float startScale = owner.scale.x * 0.5f;
		float leftScale = owner.scale.x - startScale;
		float applyScale = startScale;

		while( elapsedTime < period && null != owner )
		{
			alpha = 1f - elapsedTime / period;
			applyScale = startScale + alpha * leftScale;
			owner.SetColor( new Color( 1, 1, 1, alpha ) );
			owner.transform.localScale = owner.origScale * applyScale;

			elapsedTime += Time.deltaTime;
			yield return null;
		}
		TSingleton<PawnManager>.Instance.Remove( owner );
	}


	/// <summary>
	/// Time.time of the last ProcAuto tick that got past the interval check.
	/// </summary>
	public float lastAutoClearTime { get; set; }
	/// <summary>
	/// Chooses AUTO_INTERVAL_LOOP over AUTO_INTERVAL_START in ProcAuto; cleared whenever network,
	/// map, battle or portal state blocks auto play.
	/// </summary>
	public bool isNowAuto { get; set; }
			
	Coroutine coroutineIdleAction;
	Coroutine coroutinePatrol;
	Coroutine coroutineAlert;
	Coroutine coroutineAuto;
	/// <summary>
	/// Set by ProcInvokeAlert, read by the alert reactions, and cleared by StopAlert and Idle_Exit.
	/// </summary>
	Pawn nearEnemy = null;
	/// <summary>
	/// Up to four coroutines start here: emotes always, patrol and alert polling for monsters
	/// (patrol also needs a positive run speed), and auto hunting for the local pawn. Their handles
	/// are kept so Idle_Exit can stop them.
	/// </summary>
	IEnumerator Idle_Enter()
	{
		// if monster is idle cause of knockback
		if( owner.IsRunning() )
		{
			owner.PlayAnimation( "run", true, true );
		}
		else
		{
			owner.PlayAnimation( "idle", true, true );
		}

		// 움직이는 동안은 idle 액션 일시 정지
		coroutineIdleAction = base.StartCoroutine( ProcIdleAction() );
		
		// patrol check
		if( IsPossiblePatrolNpc() )
		{
			coroutinePatrol = base.StartCoroutine( ProcInvokePatrol() );
		}

		// alert check
		if( IsPossibleAlertNpc() )
		{
			coroutineAlert = base.StartCoroutine( ProcInvokeAlert() );
		}

		// auto search
		if( true == owner.mine )
		{
			coroutineAuto = base.StartCoroutine( ProcAuto() );
		}

		yield break;
	}

	void Idle_Update()
	{
		
	}

	IEnumerator Idle_Exit()
	{
		nearEnemy = null;
		if( null != coroutineIdleAction ) base.StopCoroutine( coroutineIdleAction );
		if( null != coroutinePatrol ) base.StopCoroutine( coroutinePatrol );
		if( null != coroutineAlert ) base.StopCoroutine( coroutineAlert );
		if( null != coroutineAuto ) base.StopCoroutine( coroutineAuto );
		yield break;
	}

	/// <summary>
	/// Waits 5 s, then a further random 3 to 15 s, and plays one random emote only if the pawn is
	/// still idle and targetless at both checks. A failed check starts over from the 5 s wait.
	/// Emotes this pawn has no animation for are skipped.
	/// </summary>
	IEnumerator ProcIdleAction()
	{
		while( true )
		{
			// wait
			yield return new WaitForSeconds( 5f );

			// moving
			if( owner.IsRunning() ) continue;

			// target exists
			if( null != owner.GetTarget() ) continue;

			// wait & chance emo
			yield return new WaitForSeconds( Random.Range( 3f, 15f ) );

			// moving
			if( owner.IsRunning() ) continue;

			// target exists
			if( null != owner.GetTarget() ) continue;

			string emoName = Defines.aniName_Emos [Random.Range( 0, Defines.aniName_Emos.Count ) ];

			if( false == owner.HasAnimation( emoName ) ) continue;

			owner.PlayAnimation( emoName, false, true );
		}
	}

	/// <summary>
	/// While patrol is paused, it keeps waiting without changing state. Patrol_Enter may bounce
	/// straight back to Idle, which restarts this loop.
	/// </summary>
	IEnumerator ProcInvokePatrol()
	{
		while( true )
		{
			yield return new WaitForSeconds( Defines.npcPatrolInterval );
			if( !TSingleton<PawnManager>.Instance.pausePatrol )
				currentState = PawnFsmState.Patrol;
		}
	}

	/// <summary>
	/// Runs in both Idle and Patrol, searching within the table's AlertRange and AlertSight every
	/// npcAlertInterval.
	/// </summary>
	IEnumerator ProcInvokeAlert()
	{
		while( true )
		{
			yield return new WaitForSeconds( Defines.npcAlertInterval );

			// enemy
			Pawn enemy = TSingleton<PawnManager>.Instance.FindEnemy( owner, 
				tblChar.AlertRange, tblChar.AlertSight, false,
				4, -1 );

			// null
			if( null == enemy ) continue;
			// dead
			if( true == enemy.IsDead() ) continue;
			// autoRevival
			if( true == enemy.IsAutoRevival() ) continue;


			// alert!!
			currentState = PawnFsmState.Alert;
			// Idle_Exit clears nearEnemy, so the enemy is stored after the state change. With the
			// order swapped, an exit run during the assignment would leave Alert without an enemy,
			// and Alert_Update would end it at once.
			nearEnemy = enemy;
		}
	}

	/// <summary>
	/// Ticks every 0.25 s. The map-edge pull-back runs even when auto move is paused. Lerp's factor
	/// works out to 0.9, so dest is 90% of the current position vector: with map size 50 at (60,0),
	/// dest is (54,0), and later ticks pull it in again.
	/// </summary>
	IEnumerator ProcAuto()
	{
		while( true )
		{
			yield return new WaitForSeconds( 0.25f );

			float currentTime = Time.time;
			float delta = currentTime - lastAutoClearTime; 
			{
				float range = TMnSingleton<SceneManager>.Instance.GetMapSize();

				float distance = owner.position.magnitude;
				if( distance >= range )
				{
					Vector3 dest = Vector3.Lerp( Vector3.zero, owner.position, range * 0.9f / range );

					owner.ResetTarget();
					owner.MoveToTarget( dest, owner.runSpeed );
				}
			}

			if( AccountInfo.pauseAutoMove ) continue;

			// delta counts from lastAutoClearTime, so the first auto action waits
			// AUTO_INTERVAL_START and later ones AUTO_INTERVAL_LOOP.
			if( true == isNowAuto )
			{
				if( delta < GlobalData.AUTO_INTERVAL_LOOP ) continue;
			}
			else
			{
				if( delta < GlobalData.AUTO_INTERVAL_START ) continue;
			}
			

			// Set before the blocking checks, so a blocked tick still restarts the interval.
			lastAutoClearTime = Time.time;
			// 네트웍 연결 상태
			if( false == TMnSingleton<NetworkManager>.Instance.IsConnected( 1 ) ) 
			{
				isNowAuto = false;
				continue;
			}
			// 맵 입장된 상태
			if( false == AccountInfo.mapEntered ) 
			{
				isNowAuto = false;
				continue;
			}
			if( AccountInfo.battleType != BattleType.Peace )
			{
				isNowAuto = false;
				continue;
			}
			// 포탈 이동 대기 중이 아니어야 한다.
			if( true == AccountInfo.isMovingToPortal )
			{
				isNowAuto = false;
				continue;
			}
				
			// An open panel only skips the tick; unlike the checks above, it keeps isNowAuto.
			if( TSingleton<UIManager>.Instance.pickFish.IsVisible() ) continue;
			if( TSingleton<UIManager>.Instance.notice.IsVisible() ) continue;
			if( TSingleton<UIManager>.Instance.attendance.IsVisible() ) continue;
			if( TSingleton<UIManager>.Instance.friendInvite.IsVisible() ) continue;
			if( TSingleton<UIManager>.Instance.store.IsVisible() ) continue;
			if( TSingleton<UIManager>.Instance.stat.IsVisible() ) continue;
			if( TSingleton<UIManager>.Instance.settings.IsVisible() ) continue;
			if( TSingleton<UIManager>.Instance.book.IsVisible() ) continue;
			if( TSingleton<UIManager>.Instance.help.IsVisible() ) continue;
			if( TSingleton<UIManager>.Instance.review.IsVisible() ) continue;

			if( true == AccountInfo.dead ) continue;
			// An existing target is kept unless it is outside the map (squared distances
			// compared), dead, reviving, hiding or inside an escape-portal area. While the owner
			// still has a target, no new search runs.
			if( null != owner.targetPawn && null != owner.targetPawn.target )
			{
				Pawn target = owner.targetPawn.target;
				if( target.position.sqrMagnitude > TMnSingleton<SceneManager>.Instance.GetMapSizeSqr()
					|| target.IsDead()
					|| target.IsAutoRevival()
					|| target.hiding )
				{
					owner.ResetTarget();
				}

				List<Vector3> escapePosList = TSingleton<PawnManager>.Instance.GetEscapePortalPos();
				if( true == TSingleton<PawnManager>.Instance.IsInEscapePortalArea( escapePosList, target.position, GlobalData.AUTO_FIND_ENEMY_RANGE ) )
				{
					owner.ResetTarget();
				}

				if( null != owner.targetPawn ) 
				{
					continue;
				}
			}

			// Searches all round (360) within AUTO_FIND_ENEMY_RANGE and attacks the first enemy
			// found. With none found, a pawn outside the map radius heads to a random point inside
			// it.
			Pawn enemy = TSingleton<PawnManager>.Instance.FindEnemy( owner, 
				GlobalData.AUTO_FIND_ENEMY_RANGE, 360f, true, 
				4, 1 );
			if( null != enemy )
			{
				owner.ProcessAttack( enemy.gameObject );
			}
			else
			{
				if( Vector3.Distance( owner.position, Vector3.zero ) > TMnSingleton<SceneManager>.Instance.GetMapSize() )
				{
					Vector3 dest = Util.GetRandomPoint2D( 0f, TMnSingleton<SceneManager>.Instance.GetMapSize() );
					owner.MoveToTarget( dest, owner.runSpeed );
				}
			}

			// Reached only by a tick that passed every check, which switches the waiting to the
			// loop interval.
			isNowAuto = true;
		}
	}
		
	void Idle_OnTriggerEnter2D( Collider2D collider )
	{
		ProcessCollision( collider );
	}
		
	GameObject goLeagueUpEffect;
	/// <summary>
	/// Sets both league flags and blocks the screen. It plays the effect, sound and animation for 4
	/// s, then starts growth and a 1 s fade-out, and finally clears the direction flag and asks the
	/// network manager for the alone map.
	/// </summary>
	IEnumerator LeagueUp_Enter()
	{
		AccountInfo.hasLeagueUpDirection = true;
		AccountInfo.hasLeagueUp = true;

		UIManager.BlockScreen( true );

		owner.StopMoving( false );

		EffectManager.Play( "fx_leagueup", owner.gameObject, OnEffectLeagueUp );
		SoundManager.PlaySound( "theme_nextleague", null );

		owner.PlayAnimation( "leagueup", true, true );

		yield return new WaitForSeconds( 4f );

		// upscale
		owner.BeginGrowthScale();
		// upbody
		owner.BeginGrowthMapScale();
		// fade
		UIManager.Fade( FadeType.Out, 1f );

		yield return new WaitForSeconds( 1f );

		AccountInfo.hasLeagueUpDirection = false;
		TMnSingleton<NetworkManager>.Instance.GoToAloneMap( AccountInfo.mapIndex );

		yield break;
	}

	/// <summary>
	/// Clears the direction flag again in case the state is left before the coroutine reaches that
	/// step, and destroys the effect.
	/// </summary>
	IEnumerator LeagueUp_Exit()
	{
		AccountInfo.hasLeagueUpDirection = false;

		if( null != goLeagueUpEffect ) GameObject.Destroy( goLeagueUpEffect );
		yield break;		
	}

	void OnEffectLeagueUp( GameObject go ) { goLeagueUpEffect = go; }


	Coroutine coroutinePatrolUpdate;
	/// <summary>
	/// Returns to Idle at once when MainFrame.stopPatrol is set. Otherwise it starts the patrol
	/// loop and, for monsters, alert polling, so an enemy can interrupt a patrol.
	/// </summary>
	IEnumerator Patrol_Enter()
	{
		// 스테이션으로 돌아가기 중이거나 끝난 경우
		if( TMnSingleton<MainFrame>.Instance.stopPatrol )
		{
			currentState = PawnFsmState.Idle;
			yield break;
		}

		coroutinePatrolUpdate = base.StartCoroutine( ProcPatrolUpdate() );

		if( IsPossibleAlertNpc() )
		{
			coroutineAlert = base.StartCoroutine( ProcInvokeAlert() );
		}

		yield break;
	}

	IEnumerator Patrol_Exit()
	{
		if( null != coroutineAlert ) base.StopCoroutine( coroutineAlert );
		if( null != coroutinePatrolUpdate ) base.StopCoroutine( coroutinePatrolUpdate );

		yield break;
	}

	void Patrol_OnTriggerEnter2D( Collider2D collider )
	{
		ProcessCollision( collider );
	}
		
	/// <summary>
	/// Picks a fresh destination, then waits PatrolInterval. If the destination was reached it
	/// returns to Idle, where ProcInvokePatrol re-enters Patrol later; otherwise a new destination
	/// replaces the old one.
	/// </summary>
	IEnumerator ProcPatrolUpdate()
	{
		while( null != owner )
		{
			RefreshPatrolTarget();
			yield return new WaitForSeconds( tblChar.PatrolInterval );

			if( owner.targetReached )
			{
				currentState = PawnFsmState.Idle;
				yield break;
			}
		}
	}

	public bool IsPossiblePatrolNpc()
	{
		// no action
		if( owner.pawnType != PawnType.Monster ) return false;
		// no speed
		if( owner.parameterBox.runSpeed <= 0 ) return false;

		return true;
	}

	/// <summary>
	/// Distance is drawn between the table's minimum and maximum. Outside the map radius the random
	/// point is taken around the origin, pulling the monster back; inside, it is taken around the
	/// monster itself.
	/// </summary>
	void RefreshPatrolTarget()
	{
		float distance = Random.Range( tblChar.PatrolDistanceMin, tblChar.PatrolDistanceMax );
		float patrolSpeed = owner.parameterBox.runSpeed;

		Vector3 dest = Util.GetRandomPoint2D( 0f, distance) + owner.position;

		if( Vector3.Distance( owner.position, Vector3.zero ) > TMnSingleton<SceneManager>.Instance.GetMapSize() )
			dest = Util.GetRandomPoint2D( 0f, distance );
		else
			dest = Util.GetRandomPoint2D( 0f, distance) + owner.position;

		owner.MoveToTarget( dest, patrolSpeed, GlobalData.END_REACHED_DISTANCE );
	}

	GameObject goResetRanking;
	/// <summary>
	/// Same staging as LeagueUp_Enter, but it leaves the league flags untouched, releases the
	/// screen block itself and asks the server to go to the station.
	/// </summary>
	IEnumerator ResetRanking_Enter()
	{
		UIManager.BlockScreen( true );

		owner.StopMoving( false );

		EffectManager.Play( "fx_leagueup", owner.gameObject, OnEffectResetRanking );
		SoundManager.PlaySound( "theme_nextleague", null );

		owner.PlayAnimation( "leagueup", true, true );

		yield return new WaitForSeconds( 4f );

		// upscale
		owner.BeginGrowthScale();
		// upbody
		owner.BeginGrowthMapScale();
		// fade
		UIManager.Fade( FadeType.Out, 1f );

		yield return new WaitForSeconds( 1f );

		AccountInfo.hasLeagueUpDirection = false;
		UIManager.BlockScreen( false );
		TMnSingleton<NetworkManager>.Instance.Send_GotoStation();
		yield break;
	}

	IEnumerator ResetRanking_Exit()
	{
		AccountInfo.hasLeagueUpDirection = false;

		if( null != goResetRanking ) GameObject.Destroy( goResetRanking );
		yield break;		
	}

	void OnEffectResetRanking( GameObject go ) { goResetRanking = go; }

	float skillElapsedTime = 0f;
	/// <summary>
	/// Plays both effects on the pawn's slots, at unit scale when the skill ignores scale. A skill
	/// with ActionTime of 0 or less ends at once. A dash covers Param1 in ActionTime: Param1 6 over
	/// 0.3 s gives speed 20. A target past the map radius is replaced by the point at map-size
	/// distance from the origin along the facing. Example: map 50, pawn at (0,48) facing up gives
	/// (0,54), which is clamped to (0,50).
	/// </summary>
	IEnumerator Skill_Enter()
	{
		// no skill info
		if( null == curTblSkill )
		{
			owner.SetCurrentState( PawnFsmState.Idle );
			yield break;
		}

		// skill effect1
		TableSkill tblSkill = curTblSkill;
		{
			Vector3 scale = tblSkill.IgnoreScale1 ? Vector3.one : owner.transform.localScale;
			GameObject parentSlot = owner.FindSlot( tblSkill.Slot1 );
			EffectManager.Play( tblSkill.Effect1, Vector3.zero, scale, parentSlot, OnEffect1 );
		}

		{
			Vector3 scale = tblSkill.IgnoreScale2 ? Vector3.one : owner.transform.localScale;
			GameObject parentSlot = owner.FindSlot( tblSkill.Slot2 );
			EffectManager.Play( tblSkill.Effect2, Vector3.zero, scale, parentSlot, OnEffect2 );
		}

		// no action time check
		if( curTblSkill.ActionTime <= 0f )
		{
			owner.SetCurrentState( PawnFsmState.Idle );
			yield break;
		}

		skillElapsedTime = 0f;

		// dash check
		ParameterBox parameterBox = owner.parameterBox;
		parameterBox.dash = ( tblSkill.AffectType == (int)AffectType.Dash );
		if( true == parameterBox.dash )
		{
			owner.aiMove.ClearMoveInfo();

			parameterBox.dashSpeed = tblSkill.Param1 / tblSkill.ActionTime;
			Vector3 skillTargetPos = owner.position + owner.rotation * Vector3.up * tblSkill.Param1;

			float distance = Vector3.Distance( Vector3.zero, skillTargetPos );
			float maxDistance = TMnSingleton<SceneManager>.Instance.GetMapSize();
			if( distance > maxDistance ) skillTargetPos = owner.rotation * Vector3.up * maxDistance;

			parameterBox.Refresh();
			owner.aiMove.curSpeed = parameterBox.dashSpeed;

			owner.MoveToTarget( skillTargetPos, parameterBox.dashSpeed, GlobalData.END_REACHED_DISTANCE, false );
		}
	}

	/// <summary>
	/// The check runs before the increment, so the state lasts the first frame on which elapsed
	/// time reaches ActionTime.
	/// </summary>
	void Skill_Update()
	{
		if( skillElapsedTime >= curTblSkill.ActionTime )
		{
			owner.SetCurrentState( PawnFsmState.Idle );
			return;
		}
		skillElapsedTime += Time.deltaTime;
	}

	/// <summary>
	/// Dash flags are cleared before RefreshStat, so stats are recomputed without the dash speed.
	/// </summary>
	IEnumerator Skill_Exit()
	{
		if( owner.parameterBox.dash )
		{
			owner.parameterBox.dash = false;
			owner.parameterBox.dashSpeed = 0;
			owner.StopMoving( true, false );
		}

		owner.RefreshStat();
		yield break;
	}

	void OnEffect1( GameObject go )
	{
		
	}

	void OnEffect2( GameObject go )
	{
		
	}

	/// <summary>
	/// Blocks input for the 2 s victory animation and returns to Idle before releasing the block.
	/// </summary>
	IEnumerator Victory_Enter()
	{
		UIManager.BlockScreen( true );

		owner.StopMoving( false );

		SoundManager.PlaySound( "theme_battle_end", null );

		owner.PlayAnimation( "victory", true, true );

		yield return new WaitForSeconds( 2f );

		owner.SetCurrentState( PawnFsmState.Idle );
		UIManager.BlockScreen( false );

		yield break;
	}

	void Victory_Update()
	{

	}

	IEnumerator Victory_Exit()
	{
		yield break;
	}

}
