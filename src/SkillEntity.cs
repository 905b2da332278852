/*
 * Holds a skill index and the table row that Init loads for it. affectType casts that row's
 * AffectType, so it must be read only after Init.
 */
using UnityEngine;

public class SkillEntity
{
	public int skillIndex { get; protected set; }
	public TableSkill tblSkill { get; protected set; }
	public AffectType affectType { get { return (AffectType) tblSkill.AffectType; } }

	public SkillEntity()
	{
	}

	public void Init(int skillIndex)
	{
		this.skillIndex = skillIndex;
		tblSkill = TableManager.GetTableSkill(skillIndex);
	}

	public void Stop(Pawn owner)
	{
	}
}
