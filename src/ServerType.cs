/// <summary>
/// Integer codes for the two server kinds, numbered from zero.
/// </summary>
public class ServerType
{
	public const int Front = 0;
	public const int Game = 1;
	/// <summary>
	/// One past the last code, so it can size per-kind arrays.
	/// </summary>
	public const int MaxCount = 2;
}
