/// <summary>
/// Five named tag values, numbered 0 to 4 in declaration order.
/// </summary>
public enum DebugTag
{
    MAIN,
    MOVEMENT,
    ACTIONABLE,
    LOADING,
    EDITOR
}
