/// <summary>
/// Three states numbered 0 to 2; an uninitialised field reads as None.
/// </summary>
public enum AchieveState
{
    None,
    canReward,
    completed,
}
