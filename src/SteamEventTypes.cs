/// <summary>
/// Event name constants, each prefixed with STEAM_, used as EventManager keys by the Steam
/// controllers.
/// </summary>
public class SteamEventTypes
{
	private const string PREFIX = "STEAM_";
	public const string CLOSE_INVITE_PANEL = PREFIX + "CLOSE_INVITE_PANEL";
	public const string OPEN_INVITE_PANEL = PREFIX + "OPEN_INVITE_PANEL";
	public const string LEAVE_LOBBY = PREFIX + "LEAVE_LOBBY";
}
