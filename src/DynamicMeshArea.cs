/// <summary>
/// The parts of the level that DynamicMeshController shows and hides. An enum, so an array of it
/// travels as one event argument. Set in the inspector, so the values must not change.
/// </summary>
public enum DynamicMeshArea
{
    ENTRANCE = 0,
    EYES_PUZZLE = 1,
    HIEROGLYPH_PUZZLE = 2,
    WATER_PUZZLE = 3,
    DUNGEON_PUZZLE = 4,
    CHESS_PUZZLE = 5,
    SPIKES_PUZZLE = 6,
    THEATER_PUZZLE = 7,
    FINAL_HALLWAY = 8
}
