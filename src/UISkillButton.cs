/*
 * Drives one skill button. Init looks up the skill's table entry and wires the button, its icon
 * and a gold cost label. The cover sprite over the button shows either that the skill is
 * unaffordable or, as a shrinking fill, how much cooldown remains. The cooldown runs as a
 * coroutine on a MonoBehaviour passed in by the caller, and while it runs RefreshCover leaves the
 * cover alone. When the cooldown ends or is stopped, RefreshCover covers the button again if the
 * account's gold is below the skill's cost.
 */
using UnityEngine;
using System.Collections;

public class UISkillButton {
	public UIButton btn;
	public UISprite sprCover;
	public TableSkill tblSkill;
	public Coroutine coroutine;
	
	MonoBehaviour behaviour;
	
	public void Init(int skillIndex, GameObject goParent, string btnName, string coverName, UIEventListener.VoidDelegate onClick) {
		tblSkill = TableManager.GetTableSkill(skillIndex);
	
		GameObject goSkill = Util.FindGameObject(goParent, btnName);
		UIEventListener.Get(goSkill).onClick = onClick;
		btn = Util.GetComponent<UIButton>(goSkill);
		sprCover = Util.GetComponent<UISprite>(goSkill, coverName);
		
		SetIcon(tblSkill.IconName);
		
		// The gold label and gold sprite are siblings of the cover under the cover's parent.
		UILabel lblGold = Util.GetComponent<UILabel>(sprCover.parent.gameObject, "Label");
		UISprite sprGold = Util.GetComponent<UISprite>(sprCover.parent.gameObject, "spr_gold");
		
		if (tblSkill.ConsumeGold > 0)
		{
			lblGold.gameObject.SetActive(true);
			sprGold.gameObject.SetActive(true);
			lblGold.text = tblSkill.ConsumeGold.ToString();
		}
		else
		{
			lblGold.gameObject.SetActive(false);
			sprGold.gameObject.SetActive(false);
		}
	}
	
	public void SetIcon(string iconName)
	{
		// All four button states and the cover use the same icon.
		btn.normalSprite = iconName;
		btn.hoverSprite = iconName;
		btn.pressedSprite = iconName;
		btn.disabledSprite = iconName;
		
		sprCover.spriteName = iconName;
	}
	
	public void SetActiveCover(bool active)
	{
		sprCover.gameObject.SetActive(active);
	}
	public void SetActiveButton(bool active)
	{
		sprCover.parent.gameObject.SetActive(active);
	}
	
	public void RefreshCover()
	{
		// A hidden button is left untouched.
		if (false == sprCover.parent.gameObject.activeSelf)
			return;
		
		// While a cooldown is running, the coroutine controls the cover.
		if (null != coroutine)
			return;
		
		if (AccountInfo.gold < tblSkill.ConsumeGold)
		{
			DisableSkillButton();
		}
		else
		{
			EnableSkillButton();
		}
	}
	
	public void DisableSkillButton()
	{
		if (false == sprCover.parent.gameObject.activeSelf)
			return;
		
		sprCover.gameObject.SetActive(true);
		// A fill of 1 covers the whole icon.
		sprCover.fillAmount = 1f;
	}
	
	public void EnableSkillButton()
	{
		sprCover.gameObject.SetActive(false);
	}

	public void BeginCooltime(MonoBehaviour behaviour) {
		// 남은 스킬의 재사용 대기시간을 구하기 위해 기본 스킬의 쿨을 구한다.
		var playerPawn = TSingleton<PawnManager>.Instance.player;
		if( playerPawn == null ) {
			return;
		}

		// For the shield skill, a cooltime of 10 and a passive value of 3 give a wait of 7; a
		// passive value of 12 is clamped to 0.
		float leaveCoolTime = tblSkill.Cooltime;
		// 쉴드 스킬의 경우 카운팅 패시브 이펙트가 있다면 계산한다.
		if( tblSkill.Index == Defines.skillShield ) {
			// 패시브 이펙트 값을 얻어온다.
			leaveCoolTime -= playerPawn.GetPassiveValue( Defines.passiveShieldIntervalDec );
			if( leaveCoolTime < 0 ) {
				leaveCoolTime = 0;
			}
		}

		// For the character's two natural skills, an active SpeedySkill buff subtracts its first
		// parameter from the wait.
		if( tblSkill.Index == playerPawn.tblChar.NaturalSkill1 || tblSkill.Index == playerPawn.tblChar.NaturalSkill2 ) {
			var speedySkillBuff = playerPawn.GetBuff( AffectType.SpeedySkill );
			if( speedySkillBuff != null ) {
				leaveCoolTime -= speedySkillBuff.tblBuff.Param1;
			}
		}

		this.behaviour = behaviour;
		this.coroutine = behaviour.StartCoroutine(ProcCooltime(leaveCoolTime));
	}

	IEnumerator ProcCooltime(float cooltime) {
		DisableSkillButton();

		var timer = new UpdateTimer(cooltime, true, false);
		while (false == timer.isTimed)
		{
			// The fill is the ratio of leftTime to periodTime, so 3 of 10 seconds left gives 0.3.
			sprCover.fillAmount = timer.leftTime / timer.periodTime;

			yield return null;

			timer.Update();
		}

		// Cleared before RefreshCover, which returns early while a coroutine is set.
		coroutine = null;
		RefreshCover();
	}
	
	public bool IsCooling()
	{
		return null != coroutine;
	}
	
	public void StopCooltime()
	{
		// Nothing to stop if no cooldown was ever started on a behaviour.
		if (null == behaviour)
			return;
		
		if (null != coroutine)
			behaviour.StopCoroutine(coroutine);
		// Cleared even when no coroutine was running, so that RefreshCover below can update the
		// cover.
		coroutine = null;
		
		RefreshCover();
	}
}
