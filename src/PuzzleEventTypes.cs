/// <summary>
/// Contains string types of events that are to do with puzzles.
/// Data is sent with the event to be used by listeners.
/// Format: PUZZLE_EVENT_EVENT_NAME
/// </summary>
public class PuzzleEventTypes
{
    private const string PREFIX = "PUZZLE_EVENT_";

    /// <summary>
    /// Triggered when the player steps on the start slab.
    /// Sends PuzzleType
    /// </summary>
    public const string PLAYER_STEPPED_ON_START_PUZZLE_SLAB = PREFIX + "PLAYER_STEPPED_ON_START_PUZZLE_SLAB";
    /// <summary>
    /// Keys are built from the prefix, so they must stay unique within it.
    /// </summary>
    public const string GAMEOVER_TIMER_EXPIRED = PREFIX + "GAMEOVER_TIMER_EXPIRED";
    public const string START_GAMEOVER_TIMER = PREFIX + "START_GAMEOVER_TIMER";
    public const string PLAYER_SOLVED_PUZZLE = PREFIX + "PLAYER_SOLVED_PUZZLE";
    public const string NEW_PUZZLE_STARTED = PREFIX + "NEW_PUZZLE_STARTED";
    /// <summary>
    /// Triggered when any puzzle has either ended through timer expired - in that case the Bool is true - 
    /// or puzzle has been perfectly solved - in that case the Bool is set to false.
    /// </summary>
    public const string PUZZLE_HAS_ENDED = PREFIX + "PUZZLE_HAS_ENDED";

    public const string PLAYER_FAILS = PREFIX + "PLAYER_FAILS";

    public const string PUZZLE_PERFECT_PLAY_STATUS = PREFIX + "PUZZLE_PERFECT_PLAY_STATUS";
}
