/*
 * Tracks one timed buff on a Pawn. AddBuff stores the table row, plays its sound and up to two
 * attached effects, applies side effects that depend on the buff type, and starts a ProcWaiting
 * timer on the owner's fsm. The timer keeps isBuffing true while it waits. When it finishes, it
 * either restarts for a stored extension or clears the effects and calls owner.RemoveBuff. Effect
 * objects come back through OnEffect1 and OnEffect2, and RemoveBuff ends the buff early.
 */
using UnityEngine;
using System.Collections;

public class BuffEntity
{
	/// <summary>
	/// Handle of the running ProcWaiting on owner.fsm. While it is null, OnEffect1 and OnEffect2
	/// destroy any effect they receive instead of keeping it.
	/// </summary>
	private Coroutine coroutineBuff;

	public AffectType affectType { get; protected set; }

	public TableBuff tblBuff { get; protected set; }
	public bool isBuffing { get; protected set; }
	/// <summary>
	/// Time.time at which an extended buff should end. Zero means there is no pending extension;
	/// AddBuff sets it while isBuffing is true, and ProcWaiting consumes it.
	/// </summary>
	private float addLifeTime;
	/// <summary>
	/// Effect instances delivered through OnEffect1 and OnEffect2. They are null while not yet
	/// delivered or after being cleared.
	/// </summary>
	private GameObject goEffect1;
	private GameObject goEffect2;

	public void AddBuff(Pawn owner, TableBuff tblBuff, System.DateTime finishTime)
	{
		affectType = (AffectType) tblBuff.affectType;

		this.tblBuff = tblBuff;

		if (owner.mine)
			if (!string.IsNullOrEmpty(tblBuff.Sound))
				SoundManager.PlaySound(tblBuff.Sound);


		// Seconds left, measured on the server clock. For example, a finishTime 12.5 s after
		// AccountInfo.ServerNow gives a duration of 12.5.
		float duration = (float)(finishTime - AccountInfo.ServerNow).TotalSeconds;
		// Re-adding a running buff only stores its new end; the current wait is not restarted.
		if (isBuffing) addLifeTime = Time.time + duration;
		else coroutineBuff = owner.fsm.StartCoroutine(ProcWaiting(owner, duration));

		// 내 캐릭터이거나 투명화 상태가 아닐 경우 
		if(owner.mine || owner.HasBuff(AffectType.Stealth) == false)
		{
			// Both effects are scaled uniformly by the owner's parameterBox.scale.
			Vector3 scaleVal = Vector3.one * owner.parameterBox.scale;
		
			// An effect is only requested when none exists, so re-adding the buff does not stack
			// visuals.
			if (goEffect1 == null)
			{
				GameObject slotObj = owner.FindSlot(tblBuff.Slot1);
				EffectManager.Play(tblBuff.Effect1, Vector3.zero, scaleVal, slotObj, OnEffect1);
			}

			if (goEffect2 == null)
			{
				GameObject slotObj = owner.FindSlot(tblBuff.Slot2);
				EffectManager.Play(tblBuff.Effect2, Vector3.zero, scaleVal, slotObj, OnEffect2);
			}
		}

		if(tblBuff.affectType == (int)AffectType.Stealth)	// 투명화
		{
			// For stealth, the owner's own pawn is drawn at 0.3 alpha. Other pawns drop to 0.04
			// alpha and their touchCollider is disabled; RemoveBuff restores both.
			TSingleton<PawnManager>.Instance.ResetTarget(owner);
			if(owner.mine)
			{
				owner.SetAlpha(0.3f);
			}
			else
			{
				owner.touchCollider.enabled = false;
				owner.SetAlpha(0.04f);
			}
		}
		else if(tblBuff.affectType == (int)AffectType.Stun)	// 기절
		{
			owner.StopMoving(false, false);
		}
		else if (tblBuff.affectType == (int) AffectType.Insight) // 성장 
		{
			if (owner.mine)
				owner.BeginGrowthMapScale();
		}
		else if (tblBuff.affectType == (int)AffectType.UltraSonic) // 초음파
		{
			if (owner.mine)
			{
				// The ultrasonic UI starts only when gameMain is visible and carries a UIGameMain.
				if (TSingleton<UIManager>.Instance.gameMain.IsVisible())
				{
					UIGameMain ui = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
					if (ui != null) ui.BeginUltraSonic();
				}
			}
		}
	}

	/// <summary>
	/// Replaces any earlier effect 1 with go. If the timer is already gone, for example after
	/// RemoveBuff, the late object is destroyed and goEffect1 stays null.
	/// </summary>
	void OnEffect1(GameObject go)
	{
		if (goEffect1 != null) GameObject.Destroy(goEffect1);

		if (coroutineBuff == null)
		{
			GameObject.Destroy(go);
			go = null;
		}

		goEffect1 = go;
	}

	void OnEffect2(GameObject go)
	{
		if (goEffect2 != null) GameObject.Destroy(goEffect2);

		if (coroutineBuff == null)
		{
			GameObject.Destroy(go);
			go = null;
		}

		goEffect2 = go;
	}

	/// <summary>
	/// Destroys only the visuals. tblBuff, the timer and isBuffing are kept, so RestoreEffect can
	/// rebuild the effects.
	/// </summary>
	public void ClearEffect()
	{
		if (goEffect1 != null)
		{
			GameObject.Destroy(goEffect1);
			goEffect1 = null;
		}
		if (goEffect2 != null)
		{
			GameObject.Destroy(goEffect2);
			goEffect2 = null;
		}
	}

	/// <summary>
	/// Re-plays any missing effect for the stored tblBuff, scaled by owner.transform.localScale. It
	/// does nothing before the first AddBuff or while the owner is stealthed.
	/// </summary>
	public void RestoreEffect(Pawn owner)
	{
		if (tblBuff == null) return;

		if (owner.HasBuff(AffectType.Stealth)) return;

		if (goEffect1 == null)
		{
			GameObject slotObj = owner.FindSlot(tblBuff.Slot1);
			EffectManager.Play(tblBuff.Effect1, Vector3.zero, owner.transform.localScale, slotObj, OnEffect1);
		}

		if (goEffect2 == null)
		{
			GameObject slotObj = owner.FindSlot(tblBuff.Slot2);
			EffectManager.Play(tblBuff.Effect2, Vector3.zero, owner.transform.localScale, slotObj, OnEffect2);
		}
	}

	/// <summary>
	/// Ends the buff early. Stopping the timer means ProcWaiting never reaches owner.RemoveBuff. It
	/// dereferences tblBuff, so AddBuff must have run first.
	/// </summary>
	public void RemoveBuff(Pawn owner)
	{
		isBuffing = false;

		if (goEffect1 != null) GameObject.Destroy(goEffect1);
		if (goEffect2 != null) GameObject.Destroy(goEffect2);

		if (coroutineBuff != null)
		{
			owner.fsm.StopCoroutine(coroutineBuff);
			coroutineBuff = null;
		}

		if (tblBuff.affectType == (int) AffectType.Stealth)
		{
			owner.SetAlpha(1f);
			owner.touchCollider.enabled = true;
		}

		if (tblBuff.affectType == (int) AffectType.AutoShield)
        {
            // When the AutoShield buff ends, BeginAutoShield runs only for the owner's own pawn,
            // while it is alive and not auto-reviving.
            if (owner.mine && !owner.IsDead() && !owner.IsAutoRevival())
            {
                owner.BeginAutoShield();
            }
        }
    }

	// 버프 지속 시간 동안 대기.
	private IEnumerator ProcWaiting(Pawn owner, float duration)
	{
		// Because isBuffing is true for the whole wait, any AddBuff during it only records
		// addLifeTime.
		isBuffing = true;

		yield return new WaitForSeconds(duration);

		// An extension restarts the wait for the time left until the stored end.
		if (addLifeTime > 0)
		{
			// Example: an AddBuff at Time.time 20 with 15 s left sets addLifeTime to 35. When the
			// first wait ends at 25, a new 10 s wait starts and replaces coroutineBuff, so
			// RemoveBuff stops that new wait.
			coroutineBuff = owner.fsm.StartCoroutine(ProcWaiting(owner, addLifeTime - Time.time));
			addLifeTime = 0;

			yield break;
		}

		// Natural expiry clears the visuals before asking the owner to drop the buff by its
		// affectType.
		isBuffing = false;
		if (goEffect1 != null) GameObject.Destroy(goEffect1);
		if (goEffect2 != null) GameObject.Destroy(goEffect2);

		owner.RemoveBuff(affectType);
	}
}
