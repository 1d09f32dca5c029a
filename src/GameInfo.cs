/// <summary>
/// Holds the game's version string as a compile-time constant.
/// </summary>
public class GameInfo
{
    public const string GAME_VERSION = "1.9.1";
}
