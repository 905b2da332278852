/// <summary>
/// Three states numbered 0 to 2; an unset field holds None.
/// </summary>
public enum AutoRevivalState
{
	None,
	ReadyMove,
	Done,
}
