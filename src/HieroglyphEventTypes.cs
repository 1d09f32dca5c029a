/// <summary>
/// Holds the event name strings for the hieroglyph puzzle, each made by joining the
/// HIEROGLYPH_PUZZLE_ prefix to its own name, e.g. HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS.
/// </summary>
public class HieroglyphEventTypes {

    private const string PREFIX = "HIEROGLYPH_PUZZLE_";

    public const string HIEROGLYPH_SLAB_PLACED_IN_SLOT = PREFIX + "HIEROGLYPH_SLAB_PLACED_IN_SLOT";
    public const string RESET_HIEROGLYPH_SLABS = PREFIX + "RESET_HIEROGLYPH_SLABS";
    public const string STOP_CLUSTER_LIGHT_OUT = PREFIX + "STOP_CLUSTER_LIGHT_OUT";
    public const string START_TIMER_FOR_CLUSTER = PREFIX + "START_TIMER_FOR_CLUSTER";
    public const string SET_HIEROGLYPH_SOLUTION = PREFIX + "SET_HIEROGLYPH_SOLUTION";

}
