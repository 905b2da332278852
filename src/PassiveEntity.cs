/*
 * Holds a passive's table row together with a level that starts at 0 and changes only through
 * SetLevel.
 */
using UnityEngine;

public class PassiveEntity
{
	public PassiveEntity(TablePassive tblPassive)
	{
		this.tblPassive = tblPassive;
		level = 0;
	}

	public TablePassive tblPassive { get; protected set; }
	public int level { get; protected set; }

	public void SetLevel(int level)
	{
		this.level = level;
	}
}
