/*
 * Skill table row with two slot and effect pairs plus numeric tuning fields. Its name and
 * description come from Tm.Text lookups of NameKey and DescKey.
 */
using UnityEngine;

public class TableSkill
{
	public int Index;
	public string NameKey;
	public string DescKey;
	public string IconName;
	public string Sound;
	public bool IgnoreScale1;
	public string Slot1;
	public string Effect1;
	public bool IgnoreScale2;
	public string Slot2;
	public string Effect2;
	public int ConsumeGold;
	public float Cooltime;
	public int AffectType;
	public int Target;
	public float Range;
	public int Buff;
	public float ActionTime;
	public float Param1; 
	public float Param2;

	public string GetSkillName()
	{
		return Tm.Text (NameKey);
	}

	public string GetSkillDesc()
	{
		return Tm.Text (DescKey);
	}
}
