/// <summary>
/// Four reactions numbered 0 to 3; Ignore is the zero default.
/// </summary>
public enum AlertReaction
{
    Ignore,
    RunAway,
    Hide,
    Attach,
}
