/*
 * Drives the beginner tutorial as a chain of steps read from the beginner table. SetNext or
 * SetStep choose the current step, block the screen and start Begin. Begin clears effects, waits,
 * runs the step's action, spawns its bot, shows its message and focus, then unblocks. Game code
 * reports events through IncCondValue and asks Check whether the step's completion conditions
 * hold. The counters reset whenever a step begins or the chain ends.
 */
using System.Collections;

using UnityEngine;


public class TutorialManager : TMnSingleton<TutorialManager>
{
	#region member variable
	
	public int cond1Value		= 0;
	public int cond2Value		= 0;
	
	#endregion
	
	#region properties
	public bool isTutorialMode
	{
		get;
		set;
	}

	public TutorialType tutorialType
	{
		get;
		set;
	}
	
	/// <summary>
	/// 1차 튜토리얼 몇단계?인가.
	/// </summary>
	public TableBeginner tblBeginner
	{
		get;
		protected set;
	}
	
	/// <summary>
	/// 현재 튜토리얼 단계
	/// </summary>
	public int stepIndex
	{
		// 0 means no step has been chosen yet; SetNext starts the chain at index 1.
		get { return tblBeginner == null ? 0 : tblBeginner.Index; }
	}
	
	#endregion

	public TutorialManager() {}

	#region tutorial

	public static bool CanEnterTutorial()
	{
		if (AccountInfo.pawnInfo.statTotal > GlobalData.TUTORIAL_MODE_MAX_STAT)
			return false;

		return true;
	}

	/// <summary>
	/// 다음으로 넘어가기
	/// </summary>
	public void SetNext()
	{
		// The delay comes from the step being left, not the one entered, so the first step starts
		// with no wait.
		float delay = tblBeginner == null ? 0 : tblBeginner.Delay;

		if (tblBeginner == null)
			tblBeginner = TableManager.GetTableBeginner(1);
		else if (tblBeginner.Next > 0)
		{
			tblBeginner = TableManager.GetTableBeginner(tblBeginner.Next);
		}
		else
		{
			// A Next of 0 or less ends the chain: effects are cleared and no coroutine starts, but
			// tblBeginner stays on the last step.
			ClearEffect(); 
			return;
		}

		// Progress is recorded only when it passes the stored maximum, so revisiting earlier steps
		// sends nothing; the old tag is removed so only the highest index stays tagged.
		if (tblBeginner != null && LocalInfo.maxPassedTutorialIndex < tblBeginner.Index)
		{
			if (LocalInfo.maxPassedTutorialIndex >= 0)
				DCAccount.removeTag(Defines.logTutorial, LocalInfo.maxPassedTutorialIndex.ToString());
			DCAccount.addTag(Defines.logTutorial, tblBeginner.Index.ToString());

			LocalInfo.maxPassedTutorialIndex	= tblBeginner.Index;
			NetworkManager.Instance.Send_TutorialIndex(tblBeginner.Index);
		}

		UIManager.BlockScreen(true);
		StartCoroutine(Begin(delay));
	}
	
	/// <summary>
	/// 해당 단계로
	/// </summary>
	/// <param name="index"></param>
	public void SetStep(int index)
	{
		float delay = tblBeginner == null ? 0 : tblBeginner.Delay;

		tblBeginner = TableManager.GetTableBeginner(index);
		if (tblBeginner == null)
			return;

		UIManager.BlockScreen(true);
		StartCoroutine(Begin(delay));
	}

	private IEnumerator Begin(float delay)
	{
		ClearEffect();
		
		yield return new WaitForSeconds(delay);
		
		Action();
		CreateBot();
		ShowMsg();
		ShowFocus();
		
		UIManager.BlockScreen(false);

		yield break;
	}
	
	/// <summary>
	/// 이펙트 지우기
	/// </summary>
	void ClearEffect()
	{
		if (tblBeginner != null)
		{
			// The message or focus is hidden only when the new step lacks it, so widgets the step
			// reuses stay up until they are shown again.
			if (string.IsNullOrEmpty(tblBeginner.GetMsg()))
				UIManager.Instance.tutorialMsg.Hide();

			if (string.IsNullOrEmpty(tblBeginner.FocusObj))
				UIManager.Instance.tutorialFocus.Hide();
		}
		else
		{
			UIManager.Instance.tutorialMsg.Hide();	// null 이면 보이지 않도록
			UIManager.Instance.tutorialFocus.Hide();	// null 이면 보이지 않도록
		}

		
		cond1Value = 0;
		cond2Value = 0;
	}

	/// <summary>
	/// 액션
	/// </summary>
	private void	Action()
	{
		switch (tblBeginner.ActionType)
		{
		case QuestActionType.OpenUIShield:
			UIGameMain gameMain = UIManager.Instance.gameMain.GetComponent<UIGameMain>();
			if (gameMain != null)
				gameMain.ActiveSkillButton(Defines.skillShield, true);
			break;

		case QuestActionType.OpenUISkill:
			gameMain = UIManager.Instance.gameMain.GetComponent<UIGameMain>();
			if (gameMain != null)
			{
				int skillIndex = PawnManager.Instance.player.tblChar.NaturalSkill1;
				gameMain.ActiveSkillButton(skillIndex, true);
			}
			break;

		case QuestActionType.EnterBattle:
			NetworkManager.Instance.Send_JoinMap(Defines.mapTutorial);
			break;
		}
	}
	
	private void	CreateBot()
	{
		if (tblBeginner.BotIndex <= 0)
			return;

		GameObject obj	= GameObject.Find(tblBeginner.BotPosObj);
		Vector3 pos		= obj.transform.position;
		
		PawnManager.Instance.CreateNpc(pos, Quaternion.identity, tblBeginner.BotIndex);
	}
	
	private void	ShowMsg()
	{
		string msg = tblBeginner.GetMsg();
		if (string.IsNullOrEmpty(msg))	// 메세지 없으면 클릭으로 판단
			return;
		
		// The neck arrow is dropped for steps completed by clicking or using a skill, and whenever
		// a focus marker is also shown.
		bool neckArrow = true;
		if (tblBeginner.Cond1Complete == QuestCompleteCond.Click ||
		    tblBeginner.Cond1Complete == QuestCompleteCond.UseSkill)
			neckArrow = false;
		if (!string.IsNullOrEmpty(tblBeginner.FocusObj))
			neckArrow = false;

		UIManager.ShowTutorialMsg(msg, tblBeginner.MsgPos, neckArrow);
	}

	private void ShowFocus()
	{
		if (string.IsNullOrEmpty(tblBeginner.FocusObj))
			return;

		GameObject obj = GameObject.Find(tblBeginner.FocusObj);
		if (obj == null)
			return;

		// 3D로 만들어진 오브젝트는 Convert을 해주세요
		Vector3 pos;
		// UI-layer objects already have UI positions; other objects are converted from world space
		// through the UI camera.
		if (obj.layer == Defines.layerUI)
		{
			pos = obj.transform.position;
			UIManager.ShowTutorialFocus(false, pos, tblBeginner.ShowClickEffect);
		}
		else
		{
			pos = Util.GetWorldToUI(obj.transform.position, UIManager.Instance.uiRoot.transform, UIManager.Instance.uiCamera.GetComponent<Camera>()); 
			UIManager.ShowTutorialFocus(true, pos, tblBeginner.ShowClickEffect);
		}
	}
	
	public bool	Check(QuestCompleteCond cond)
	{
		if (tblBeginner == null)
			return false;

		bool chk1 = false;
		bool chk2 = false;

		// A None condition counts as met, and a condition naming another event counts as unmet
		// without failing the check. Example: Cond1 Kill 3 And Cond2 Die 1, with Kill reported and
		// cond1Value 3, gives chk1 true and chk2 false, so the result is false.
		if (tblBeginner.Cond1Complete != QuestCompleteCond.None)
		{
			if (tblBeginner.Cond1Complete == cond)
			{
				if (!CheckCondition(cond, tblBeginner.GetCond1Value(), cond1Value))
					return false;
				chk1 = true;
			}
		}
		else
			chk1 = true;

		if (tblBeginner.Operator == OperatorType.None)
			return chk1;

		if (tblBeginner.Cond2Complete != QuestCompleteCond.None)
		{
			if (tblBeginner.Cond2Complete == cond)
			{
				if (!CheckCondition(cond, tblBeginner.GetCond2Value(), cond2Value))
					return false;

				chk2 = true;
			}
		}
		else
			chk2 = true;
		
		switch (tblBeginner.Operator)
		{
		case OperatorType.None:
			return chk1;

		case OperatorType.And:
			return chk1 && chk2 == true;

		case OperatorType.Or:
			return chk1 || chk2;
		}
		
		return false;
	}

	private bool	CheckCondition(QuestCompleteCond cond, int value, int curValue)
	{
		switch (cond)
		{
		case QuestCompleteCond.Click:
			return true;

		case QuestCompleteCond.MsgVerify:
			return true;

		case QuestCompleteCond.UseSkill:
			return true;

		// Kill and Die complete once the counter reaches the table value, e.g. a value of 3 needs
		// curValue 3 or more; the other listed events complete on first report.
		case QuestCompleteCond.Kill:
			if (value > curValue)
				return false;
			return true;

		case QuestCompleteCond.Die:
			if (value > curValue)
				return false;
			return true;

		case QuestCompleteCond.EnterMap:
			return true;

		case QuestCompleteCond.GotoLobby:
			return true;
		}

		return false;
	}
	
	public void	IncCondValue(QuestCompleteCond cond)
	{
		if (tblBeginner == null)
			return;

		if (tblBeginner.Cond1Complete == cond)
			++cond1Value;
		
		if (tblBeginner.Cond2Complete == cond)
			++cond2Value;
	}

	#endregion
} // class TutorialManager
