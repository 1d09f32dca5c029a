/// <summary>
/// Holds the event name for direct cursor lock and visibility changes.
/// </summary>
public class MouseStateEventTypes
{
    private const string PREFIX = "MOUSE_STATE";
    public const string CHANGE_MOUSE_STATE = "MOUSE_STATECHANGE_MOUSE_STATE";
}
