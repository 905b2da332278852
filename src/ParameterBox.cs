/*
 * Holds a pawn's derived movement and growth values, recomputed by Refresh from the character
 * table, stat points, map magnification, active buffs and passives. Users get extra caps from a
 * growth table chosen by weight. Values are stored, so changes to buffs, stats or weight take
 * effect only after Refresh runs again.
 */
using UnityEngine;
using SCPacket;

public class ParameterBox {
	public Pawn owner { get; protected set; }

	public float runSpeed { get; protected set; }

	// % value
	public float addRunSpeed { get; set; }

	/// <summary>
	/// Was dash?
	/// </summary>
	public bool dash { get; set; }
	public float dashSpeed { get; set; }

	public float turningSpeed { get; protected set; }

	public float rushDistance { get; protected set; }
	public float rushIntervalTime { get; protected set; }	// seconds

	// makes rewardWeight * rewardRate
	public float rewardWeightRate { get; protected set; }

	public float scale { get; protected set; }
	public TableGrowth tblGrowth { get; protected set; }

	public void Init(Pawn owner) {
		this.owner = owner;
		Refresh();
	}

	public void Refresh() {
		if (owner == null)
			return;

		var tblChar = owner.tblChar;
		var tblMap = SceneManager.Instance.current.tblMap;
		var pi = owner.pawnInfo;

		var user = owner.IsUser();

		var buffEntities = owner.buffEntities;
		BuffEntity buffEntity = null;

		tblGrowth = TableManager.GetTableGrowth(owner.weight);


		// Update Run Speed ...
		runSpeed = tblChar.Speed;
		runSpeed += Mathf.Pow(pi.statSpeedPoint, GlobalData.CONSTANT_SPEED1) * GlobalData.CONSTANT_SPEED2;
		runSpeed /= tblMap.Magnification;
		// The MinSpeed floor applies before buffs, so a SpeedDown buff can still go below it.
		runSpeed = Mathf.Max(runSpeed, tblGrowth.MinSpeed);

		if (buffEntities.ContainsKey(AffectType.SpeedUp)) {
			buffEntity = buffEntities[AffectType.SpeedUp];
			if (buffEntity != null) {
				runSpeed *= (1.0f + buffEntity.tblBuff.Param1 * 0.01f);
			}
		}

		if (user) {
			runSpeed = Mathf.Min(runSpeed, tblGrowth.MaxSpeed);
		}

		// SpeedDown is applied after the user cap, so slows reduce an already capped speed.
		if (buffEntities.ContainsKey(AffectType.SpeedDown)) {
			buffEntity = buffEntities[AffectType.SpeedDown];
			if (buffEntity != null) {
				runSpeed *= (1.0f - buffEntity.tblBuff.Param1 * 0.01f);
			}
		}

		// For example, addRunSpeed -20 with 25 resistance becomes -15, turning runSpeed 10 into
		// 8.5.
		float resistedAddRunSpeed = this.addRunSpeed * (100f - owner.GetPassiveValue(Defines.passiveResistanceSlowSpeed)) * 0.01f;
		runSpeed += runSpeed * resistedAddRunSpeed * 0.01f;
		
		// Dash replaces every value computed above.
		if (dash) {
			runSpeed = dashSpeed;
		}


		// Update Turning Speed ...
		turningSpeed = tblChar.TurningSpeed;
		// The weight term is floored at 1, so the agility bonus is never amplified or divided by
		// zero.
		turningSpeed += Mathf.Pow(pi.statAgilityPoint, GlobalData.CONSTANT_TURNING1) * GlobalData.CONSTANT_TURNING2 /
						Mathf.Max((Mathf.Pow(owner.weight, GlobalData.CONSTANT_TURNING3) - GlobalData.CONSTANT_TURNING4), 1.0f);

		if (buffEntities.ContainsKey(AffectType.AgilityUp)) {
			buffEntity = buffEntities[AffectType.AgilityUp];
			if (buffEntity != null) {
				turningSpeed *= (1.0f + buffEntity.tblBuff.Param1 * 0.01f);
			}
		}

		if (user) {
			turningSpeed = Mathf.Min(turningSpeed, tblGrowth.MaxTurning);
		}


		// Update Rush Distance ...
		rushDistance = tblChar.RushDistance;
		rushDistance += Mathf.Pow(pi.statAgilityPoint, GlobalData.CONSTANT_RUSH1) * GlobalData.CONSTANT_RUSH2;

		if (user) {
			rushDistance = Mathf.Min(rushDistance, tblGrowth.MaxRush);
		}


		// Update Rush Interval Time ...
		rushIntervalTime = tblChar.RushInterval;
		// Passive reduction is subtracted with no floor.
		rushIntervalTime -= owner.GetPassiveValue(Defines.passiveRushIntervalDec);


		// Update Reward's Weight Calc Rate ...
		rewardWeightRate = tblChar.Growth * 0.01f;
		rewardWeightRate += Mathf.Pow(pi.statGrowthPoint, GlobalData.CONSTANT_GROWTH1) * GlobalData.CONSTANT_GROWTH2;

		if (buffEntities.ContainsKey(AffectType.GrowthUp)) {
			buffEntity = buffEntities[AffectType.GrowthUp];
			if (buffEntity != null) {
				rewardWeightRate *= (1.0f + buffEntity.tblBuff.Param1 * 0.01f);
			}
		}

		if (user) {
			rewardWeightRate = Mathf.Min(rewardWeightRate, tblGrowth.MaxGrowth * 0.01f);
		}


		// Update Scale ...
		if (user)
			scale = tblChar.Scale * tblGrowth.Scale;
		else
			scale = tblChar.Scale;
	}
}
