/// <summary>
/// The puzzles, in the order of the level. Sent boxed in puzzle events and set in the inspector, so
/// the values must not change.
/// </summary>
public enum PuzzleTypes
{
    EYES = 0,
    HIEROGLYPH = 1,
    WATER = 2,
    DUNGEON = 3,
    CHESS = 4,
    SPIKES = 5,
    THEATER = 6
}
