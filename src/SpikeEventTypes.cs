/// <summary>
/// Event names for the spike puzzle, each with a shared prefix.
/// </summary>
public class SpikeEventTypes
{
    private const string PREFIX = "SPIKE_PUZZLE_";

    public const string PLAYER_STEPPED_ON_SPIKE_PRESSURE_PLATE = PREFIX + "PLAYER_STEPPED_ON_SPIKE_PRESSURE_PLATE";
}
