using UnityEngine;

public class TableGrowth
{
	public int Index;
	public int League;
	
	public long Weight;
	public float Scale;
	public float MaxSpeed;
	public float MinSpeed;
	public float MaxTurning;
	public float MaxRush;
	/// <summary>
	/// The largest growth value for this stage.
	/// </summary>
	public float MaxGrowth; // 해당 성장 단계에서 최대 성장 치
	public float Camera;
}
