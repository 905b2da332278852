/*
 * Drives a pawn's movement each frame through a state machine of Stop, SpeedUp, Uniform, Rush and
 * SlowDown. MakePawnInfo carries spawn parameters, and MoveInfo is one queued move snapshot. For
 * remote pawns, MoveInfo entries pushed through PushMove are held back by an interpolation delay.
 * The pawn is then eased to the snapshot's position, and BeginMove applies the snapshot's speed,
 * state and target. For the local pawn, MoveToTarget and StopMoving set the destination and state.
 * Each Update then runs CalcVelocity to advance speed along the facing direction, turns toward the
 * destination, and sends move packets on a 0.33 second timer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using SCPacket;

#region - class MakePawnInfo -

public class MakePawnInfo {
	public RscType rscType;
	public string uniqueID;
	public string serverID;
	public string nickname;
	public Vector3 pos;
	public Quaternion rot;
	public PawnInfo pawnInfo;
	public bool serverObject;
	public float serverNpcScale;
	public Action<Pawn> fnCompleted;
	// -------- extend
	public List<BuffInfo> buffInfoList;
	public SpawnRegion spawnRegion;

	/// <summary>
	/// Copies every field except buffInfoList and spawnRegion, which callers fill separately.
	/// </summary>
	public void Set(RscType rscType, string uniqueID, string serverID, string nickname, Vector3 pos, Quaternion rot, PawnInfo pawnInfo, bool serverObject, float serverNpcScale, Action<Pawn> fnCompleted) {
		this.rscType = rscType;
		this.uniqueID = uniqueID;
		this.serverID = serverID;
		this.nickname = nickname;
		this.pos = pos;
		this.rot = rot;
		this.pawnInfo = pawnInfo;
		this.serverObject = serverObject;
		this.serverNpcScale = serverNpcScale;
		this.fnCompleted = fnCompleted;
	}
}

#endregion

/// <summary>
/// Snapshot of one move; startTime sets how long ProcessInterpolate waits before the snapshot is
/// applied.
/// </summary>
public class MoveInfo {
	public Vector3 pos;
	public float curSpeed;
	public float runSpeed;
	public Quaternion rot;
	public float turningSpeed;
	public Vector3 targetPos;
	public string targetID;
	public MoveState moveState;
	public DateTime startTime;
}

public class AIMove : MonoBehaviour {
	#region visible inspector fields

	public Transform transformMouse;
	public float runSpeed;
	public float curSpeed;
	/// <summary>
	/// Speed captured at each state change; SlowDown decays linearly from this value to zero.
	/// </summary>
	public float lastStopSpeed;
	public bool speedOver;
	public float curTurningSpeed;
	/// <summary>
	/// Turn direction of the previous frame; a flip resets curTurningSpeed so turning accelerates
	/// again from zero.
	/// </summary>
	public bool wasRightRotation;

	#endregion
	#region fields
	Bounds bounds = new Bounds();

	UpdateTimer packetTimer;

	Queue<MoveInfo> moveInfos = new Queue<MoveInfo>();

	// ------------- for interpolation
	float interDelay;
	float interDuration;
	MoveInfo interMoveInfo;

	bool finishStop = true;
	Quaternion stopQuaternion = Quaternion.identity;
	float stopMoveDuration;
	float stopMoveElapsed;

	float adjustPosDelta;
	float adjustPosDuration;
	#endregion

	#region properties
	public Pawn owner { get; protected set; }

	public Vector3 moveDest { get; set; }
	public float endReachedDistance { get; set; }

	public bool targetReached { get; protected set; }

	public MoveState moveState { get; protected set; }
	public MoveState moveStateOld { get; protected set; }
	public float moveStateStartTime { get; protected set; }

	public float lastRushTime { get; protected set; }

	// How many seconds is left to arrive at the end point
	public float rushLeftTime { get; protected set; }
	#endregion

	/// <summary>
	/// packetTimer exists only for the local pawn, which is the only case that reads it in
	/// ProcessMove. Users measure reach and rush distances from their "slot_mouth" slot; other
	/// pawns measure from their root transform.
	/// </summary>
	public void Init(Pawn owner) {
		this.owner = owner;
		if (owner.mine) {
			packetTimer = new UpdateTimer();
			ResetTimer();
		}

		transformMouse = owner.IsUser() ? owner.FindSlot("slot_mouth").transform : owner.transform;
		moveDest = owner.position;
	}

	/// <summary>
	/// Dead, reviving or stunned pawns freeze in place. Interpolation runs before ProcessMove so a
	/// snapshot that becomes due this frame already drives this frame's movement.
	/// </summary>
	void Update() {
		if (owner == null)
			return;
		if (owner.IsDead())
			return;
		if (owner.IsAutoRevival())
			return;
		if (owner.IsStun())
			return;

		// Interpolation
		ProcessInterpolate();

		var target = GetTargetPawn();
		ProcessMove(target);
	}

	void ResetMove() {
		StopMoving(false);
	}

	void ResetTimer() {
		if (packetTimer != null) {
			packetTimer.Reset(0.33f, true, true);
		}
	}

	public Pawn GetTargetPawn() {
		if (owner.targetPawn == null)
			return null;
		if (owner.targetPawn.target == null)
			return null;

		var targetPawn = owner.targetPawn.target;
		// A target that has died or is reviving is also cleared on the owner, so later frames stop
		// tracking it.
		if (targetPawn == null || targetPawn.IsDead() || targetPawn.IsAutoRevival() || targetPawn.gameObject == null) {
			owner.ResetTarget();
			targetPawn = null;
		}

		return targetPawn;
	}

	public void PushMove(MoveInfo moveInfo) {
		moveInfos.Enqueue(moveInfo);
	}

	public void ClearMoveInfo() {
		moveInfos.Clear();
		interMoveInfo = null;
	}

	/// <summary>
	/// Works on the queue head only: it waits interDuration, then eases the pawn onto the
	/// snapshot's position, then applies it with BeginMove. Only then is the entry dequeued, so
	/// snapshots are replayed strictly in order.
	/// </summary>
	void ProcessInterpolate() {		// 보간
		if (moveInfos.Count <= 0)
			return;

		if (interMoveInfo == null) {
			interMoveInfo = moveInfos.Peek();
			interDuration = AccountInfo.CalcInterpolateDuration(interMoveInfo.startTime);
			// The easing time is subtracted so that waiting plus easing together end at the
			// computed interpolation time; if that leaves a negative wait, the easing time is set
			// to zero.
			interDuration -= Defines.adjustPosDuration;
			interDelay = 0f;

			adjustPosDelta = 0f;
			adjustPosDuration = interDuration < 0f ? 0f : Defines.adjustPosDuration;
		}
		
		if (interDelay < interDuration) {
			interDelay += Time.deltaTime;
		}
		else {
			if (AdjustStartPos(interMoveInfo) == false)
				return;

			if (interMoveInfo != null) {
				BeginMove(interMoveInfo);

				interMoveInfo = null;
				moveInfos.Dequeue();
			}
		}
	}

	/// <summary>
	/// Returns false while still easing, so the caller retries next frame. Stop snapshots skip
	/// easing because the Stop branch of ProcessMove glides to their target instead.
	/// </summary>
	bool AdjustStartPos(MoveInfo moveInfo) {
		if (moveInfo == null)
			return false;
		if (moveInfo.moveState == MoveState.Stop)
			return true;

		var adjustRate = Mathf.Min(adjustPosDelta / adjustPosDuration, 1.0f);
		// A negative ratio is treated as complete.
		if (adjustRate < 0f) adjustRate = 1.0f;

		owner.position = Vector3.Lerp(owner.position, moveInfo.pos, adjustRate);
		owner.rotation = Quaternion.Lerp(owner.rotation, moveInfo.rot, adjustRate);
		adjustPosDelta += Time.deltaTime;

		if (adjustRate < 1.0f)
			return false;

		adjustPosDelta = 0f;
		adjustPosDuration = 0f;
		return true;
	}

	/// <summary>
	/// For a Stop snapshot the glide time is distance divided by runSpeed, with 0.2 seconds as
	/// fallback. For example, 3 units at runSpeed 6 gives 0.5 seconds.
	/// </summary>
	public void BeginMove(MoveInfo moveInfo) {
		curSpeed = moveInfo.curSpeed;
		runSpeed = moveInfo.runSpeed;
		curTurningSpeed = moveInfo.turningSpeed;
		moveDest = moveInfo.targetPos;
		SetMoveState(moveInfo.moveState);

		if (moveInfo.moveState == MoveState.Stop) {
			var distance = Vector3.Magnitude(moveInfo.targetPos - moveInfo.pos);
			var duration = moveInfo.runSpeed > 0 ? distance / moveInfo.runSpeed : 0.2f;
			if (duration <= 0) duration = 0.2f;

			finishStop = false;
			stopMoveDuration = duration;
			stopMoveElapsed = 0f;
			stopQuaternion = moveInfo.rot;
		}

		// The target is cleared first, so a snapshot without a resolvable targetID leaves the pawn
		// targetless.
		owner.targetPawn = null;

		if (string.IsNullOrEmpty(moveInfo.targetID) == false) {
			var targetPawn = PawnManager.Instance.FindByServerID(moveInfo.targetID);
			if(targetPawn != null)
				owner.targetPawn = targetPawn;
		}
	}

	void ProcessMove(Pawn target) {
		switch (moveState) {
			case MoveState.Stop: {
				// The local pawn and monsters halt where they are; only other remote pawns glide
				// to the stop point.
				if (owner.mine || owner.IsMonster())
					return;
				if (finishStop)
					return;

				if (stopMoveDuration > 0) {
					// gradually
					var moveRate = Mathf.Min(stopMoveElapsed / stopMoveDuration, 1.0f);
					owner.position = Vector3.Lerp(owner.position, moveDest, moveRate);
					owner.rotation = Quaternion.Lerp(owner.rotation, stopQuaternion, moveRate);
					stopMoveElapsed += Time.deltaTime;
					if (moveRate >= 1.0f)
						finishStop = true;
				}
				else {
					// immediately
					owner.position = moveDest;
				}
				break;
			}
			default: {
				Vector3 dest;
				// While rushing the pawn keeps heading for the destination fixed at rush start
				// instead of following the target.
				if (target != null && moveState != MoveState.Rush) {		// to tracking target
					dest = target.position;

					if (owner.mine && moveState == MoveState.Uniform && owner.IsDash() == false) {
						packetTimer.Update();
						if (packetTimer.isTimed) {
							NetworkManager.Instance.Send_Move();
						}
					}
				}
				else {
					dest = moveDest;
				}

				ProcessMoveTo(dest, target);
				break;
			}
		}
	}

	/// <summary>
	/// Pawns other than monsters that reach mapSize from the origin are turned back toward 90% of
	/// their current position. For example, at magnitude 110 with mapSize 100 the destination has
	/// magnitude 99, the target is dropped and the boundary sound plays.
	/// </summary>
	void ProcessMoveTo(Vector3 dest, Pawn target) {
		moveDest = dest;

		var tr = owner.transform;
		var pos = tr.position;

		// No clipping
		if (owner.pawnType != PawnType.Monster) {
			var mapSize = SceneManager.Instance.GetMapSize();
			var magnitude = pos.magnitude;

			if (magnitude >= mapSize) {
				dest = Vector3.Lerp(Vector3.zero, tr.position, (mapSize * 0.9f) / mapSize);
				owner.ResetTarget();
				moveDest = dest;
				runSpeed = owner.runSpeed;
				owner.PlaySound_Boundary();
			}
		}

		dest.z = 0;
		// CalcVelocity can change the state, including to Stop through StopMoving, so the state is
		// checked again after it.
		Vector3 velocity = CalcVelocity(tr, dest, target);

		// No longer move
		if (moveState == MoveState.Stop)
			return;

		pos += velocity * Time.deltaTime;
		tr.position = pos;

		// SlowDown and Rush without a live target keep coasting straight without turning.
		if (moveState == MoveState.SlowDown)
			return;

		if (moveState == MoveState.Rush) {
			if (target == null || target.IsDead() || target.IsAutoRevival())
				return;
		}

		bool rightRotation = false;
		var angle = Util.GetAngle(tr, dest, ref rightRotation);

		float realAngle = 0;
		if (wasRightRotation != rightRotation) {
			curTurningSpeed = 0;
			wasRightRotation = rightRotation;
		}

		// The turn rate grows by turningSpeed/TurningAcceleration per second, so it reaches the
		// cap after TurningAcceleration seconds. For example, turningSpeed 180 with
		// TurningAcceleration 0.5 adds 360 per second.
		curTurningSpeed += owner.parameterBox.turningSpeed / owner.tblChar.TurningAcceleration * Time.deltaTime;
		if (curTurningSpeed > owner.parameterBox.turningSpeed)
			curTurningSpeed = owner.parameterBox.turningSpeed;

		realAngle = curTurningSpeed * Time.deltaTime;
		// The step is clamped to the remaining angle so the pawn does not overshoot the
		// destination direction.
		if (realAngle > angle) realAngle = angle;
		if (rightRotation) realAngle *= -1;

		if (owner.IsUser() && runSpeed > Defines.minRunAniSpeed) {
			if (angle > Defines.turnAniAngle) {
				if (rightRotation == false) {
					owner.PlayAnimation("run_left", true, true);
				}
				else {
					owner.PlayAnimation("run_right", true, true);
				}
			}
			else {
				if (moveState == MoveState.Rush) {
					owner.PlayAnimation("rush", false, true);
				}
				else {
					owner.PlayAnimation("run", true, true);
				}
			}
		}

		// Rotation is about the z axis because movement is in the XY plane, with z forced to 0.
		Quaternion q = Quaternion.AngleAxis(realAngle, Vector3.forward);
		tr.rotation *= q;
	}

	/// <summary>
	/// Repeated requests for the current state are ignored, so moveStateStartTime and lastStopSpeed
	/// are only captured on real transitions.
	/// </summary>
	void SetMoveState(MoveState newMoveState) {
		if (moveState == newMoveState)
			return;

		if (newMoveState == MoveState.Rush) {
			owner.SetRushRenderOrder();

			SoundManager.PlaySound("character_rush");

			var distanceToTarget = Vector3.Distance(moveDest, transformMouse.position);
			// rushLeftTime is the travel time at the capped rush speed plus RushMoreTime. For
			// example, distance 4, runSpeed 5, RushSpeedRate 200 and RushSpeedMax 8 give min(8,
			// 10) = 8, then 0.5 seconds plus RushMoreTime.
			var rushSpeed = Mathf.Min(owner.tblChar.RushSpeedMax, runSpeed * (owner.tblChar.RushSpeedRate * 0.01f));
			rushLeftTime = distanceToTarget / rushSpeed;
			rushLeftTime += owner.tblChar.RushMoreTime;

			if (owner.HasBuff(AffectType.Stealth)) {
				owner.RemoveBuff(AffectType.Stealth);
				if (owner.mine) {
					NetworkManager.Instance.Send_RemoveBuff(AffectType.Stealth);
				}
			}
		}
		else if (moveState == MoveState.Rush) {
			owner.SetDefaultRenderOrder();
		}

		moveStateOld = moveState;
		moveState = newMoveState;
		moveStateStartTime = Time.time;

		lastStopSpeed = curSpeed;

		if (owner.mine && newMoveState == MoveState.Rush) {
			NetworkManager.Instance.Send_Move();
		}
	}

	/// <summary>
	/// Uses a box centred on the pawn at 90% of the touch collider size, scaled by the x scale
	/// only.
	/// </summary>
	bool IsInTouchCollider(Vector3 pos) {
		if (owner.touchCollider == null)
			return false;

		bounds.center = owner.position;
		bounds.size = owner.touchCollider.size * owner.scale.x * 0.9f;
		return bounds.Contains(pos);
	}

	/// <summary>
	/// Any pawn enters SlowDown once its mouth is within endReachedDistance or the destination
	/// falls inside its touch box. Only the local pawn may then start a rush.
	/// </summary>
	void CheckAndProcessRush(Transform mouth, Vector3 to, Pawn target) {
		Vector3 distanceVector = to - mouth.position;
		distanceVector.z = 0f;
		var distanceScalar = distanceVector.magnitude;

		if (moveState != MoveState.SlowDown) {
			if (distanceScalar < endReachedDistance || IsInTouchCollider(to)) {
				targetReached = true;
				SetMoveState(MoveState.SlowDown);

				if (owner.mine) {
					EffectManager.DeactivePickingEffect();
				}
				return;
			}
		}

		if (owner.mine == false)
			return;

		if (moveState == MoveState.Rush)
			return;
		if (target == null)
			return;
		if (distanceScalar > owner.parameterBox.rushDistance)
			return;
		if (Time.time - lastRushTime < owner.parameterBox.rushIntervalTime)
			return;

		// The rush cone is RushAngle wide, centred on the facing direction; for example, 60 allows
		// up to 30 degrees either side.
		var angle = Util.GetAngle(mouth.up, distanceVector);
		if (angle > (owner.tblChar.RushAngle / 2))
			return;

		SetMoveState(MoveState.Rush);
		lastRushTime = Time.time;

		owner.PlayAnimation("rush", false, true);
	}

	/// <summary>
	/// Velocity always points along the pawn's facing (local up); states change only its magnitude.
	/// </summary>
	Vector3 CalcVelocity(Transform from, Vector3 to, Pawn target) {
		Vector3 velocity = Vector3.zero;
		var vectorFrom = from.rotation * Vector3.up;
		var speedRate = 1f;

		vectorFrom.Normalize();
		switch (moveState) {
			case MoveState.Stop: {
				speedRate = 0f;
				curSpeed = 0f;
				break;
			}
			case MoveState.SpeedUp: {
				if (speedOver) {
					// The ramp is runSpeed*Acceleration per second toward runSpeed, down if
					// starting above it. For example, runSpeed 4 and Acceleration 2 go from 0 to 4
					// in 0.5 seconds.
					curSpeed = curSpeed - (runSpeed * (owner.tblChar.Acceleration) * Time.deltaTime);
					if (curSpeed <= runSpeed)
						SetMoveState(MoveState.Uniform);
				} else {
					curSpeed = curSpeed + (runSpeed * (owner.tblChar.Acceleration) * Time.deltaTime);
					if (curSpeed >= runSpeed)
						SetMoveState(MoveState.Uniform);
				}

				CheckAndProcessRush(transformMouse, to, target);
				if (runSpeed > Defines.minRunAniSpeed) {
					owner.SetActiveFxTail(true);
				}
				break;
			}
			case MoveState.Uniform: {
				CheckAndProcessRush(transformMouse, to, target);
				curSpeed = runSpeed * speedRate;
				break;
			}
			case MoveState.Rush: {
				var rushSpeed = runSpeed * (owner.tblChar.RushSpeedRate * 0.01f);
				rushSpeed = Mathf.Min(owner.tblChar.RushSpeedMax, rushSpeed);

				rushLeftTime -= Time.deltaTime;
				curSpeed = curSpeed + (rushSpeed * (owner.tblChar.RushAcceleration) * Time.deltaTime);
				// The rush only ends after reaching capped rush speed and after rushLeftTime runs
				// out.
				if (curSpeed >= rushSpeed) {
					curSpeed = rushSpeed;
					if (this.rushLeftTime < 0) {
						if (target != null && (target.IsDead() == false || target.IsAutoRevival() == false))
							SetMoveState(MoveState.Uniform);
						else
							SetMoveState(MoveState.SlowDown);
					}
				}
				break;
			}
			case MoveState.SlowDown: {
				float slowDownRate = 0f;
				if (moveStateOld == MoveState.Rush) {
					slowDownRate = (Time.time - moveStateStartTime) / (owner.tblChar.RushDecelerationTime);
				} else {
					slowDownRate = (Time.time - moveStateStartTime) / (owner.tblChar.DecelerationTime);
				}

				// Mathf.Lerp clamps the rate, so speed falls linearly to exactly zero. For
				// example, lastStopSpeed 6 with DecelerationTime 2 gives 4.5 after 0.5 seconds and
				// 0 after 2 seconds, which triggers StopMoving.
				speedRate = Mathf.Lerp(1f, 0f, slowDownRate);
				curSpeed = lastStopSpeed * speedRate;

				if (curSpeed <= 0f) {
					curSpeed = 0f;
					StopMoving(false);
				}
				break;
			}
		}

		velocity = vectorFrom * curSpeed;
		velocity.z = 0f;

		return velocity;
	}

	/// <summary>
	/// endReachedDistance is floored at 0.1. A missing or unready target slows the pawn down
	/// instead of moving it.
	/// </summary>
	public void MoveToTarget(Pawn target, float speed, float endReachedDistance) {
		if (endReachedDistance < 0.1f)
			endReachedDistance = 0.1f;

		if (target == null || target.ready == false) {
			if (moveState != MoveState.Stop) {
				SetMoveState(MoveState.SlowDown);
			}
			return;
		}

		runSpeed = speed;
		moveDest = target.transform.position;		// fixed
		this.endReachedDistance = endReachedDistance;
		targetReached = (target == null);

		// Monster
		if (owner.IsMonster() && !owner.IsAlert())
			owner.PlayAnimation("run", true, true);

		// Restarting the packet timer delays the next tracking packet by a full interval.
		RenewMoveState(); ResetTimer();
	}

	public void MoveToTarget(Vector3 dest, float speed, float endReachedDistance) {
		if (endReachedDistance < 0.1f)
			endReachedDistance = 0.1f;

		runSpeed = speed;
		moveDest = dest;
		this.endReachedDistance = endReachedDistance;
		targetReached = false;

		// Monster
		if (owner.IsMonster() && !owner.IsAlert())
			owner.PlayAnimation("run", true, true);

		RenewMoveState();
	}

	/// <summary>
	/// Only Stop and SlowDown restart acceleration; other states keep running with the new
	/// runSpeed. The state is set directly, so moveStateOld, lastStopSpeed and the rush handling in
	/// SetMoveState are left untouched.
	/// </summary>
	void RenewMoveState() {
		switch (moveState) {
			case MoveState.Stop: {
				moveState = MoveState.SpeedUp;
				speedOver = curSpeed > runSpeed;
				moveStateStartTime = Time.time;
				break;
			}
			case MoveState.SlowDown: {
				moveState = MoveState.SpeedUp;
				speedOver = curSpeed > runSpeed;
				break;
			}
		}
	}

	/// <summary>
	/// slowDown true only begins deceleration; false halts at once, zeroes speed and drops all
	/// queued snapshots. The local pawn reports its current position unless dashing or dontSend is
	/// set. Every call clears the target and pins moveDest to the current position.
	/// </summary>
	public void StopMoving(bool slowDown, bool dontSend = false) {
		SetMoveState(slowDown ? MoveState.SlowDown : MoveState.Stop);

		if (!slowDown) {
			curSpeed = 0f;
			owner.SetActiveFxTail(false);
			ClearMoveInfo();
		}

		if (owner.mine && owner.IsDash() == false && dontSend == false) {
			moveDest = owner.position;
			NetworkManager.Instance.Send_Move();
		}

		owner.ResetTarget();
		moveDest = owner.transform.position;
		targetReached = true;

		if (owner.IsDead() == false && owner.IsAutoRevival() == false)
			owner.PlayAnimation("idle", true, true);
	}

	public bool IsRunning() {
		return (moveState != MoveState.Stop);
	}
}
