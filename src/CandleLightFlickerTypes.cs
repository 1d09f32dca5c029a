/// <summary>
/// Colour channel that CandleLightFlicker scales. Set in the inspector, so the order is fixed.
/// </summary>
public enum enColorchannels
{
    All = 0,
    red = 1,
    green = 2,
    blue = 3
}

/// <summary>
/// Wave that drives CandleLightFlicker. Set in the inspector, so the order is fixed.
/// </summary>
public enum enWaveFunctions
{
    sin = 0,
    triangle = 1,
    square = 2,
    sawtooth = 3,
    inverted_saw = 4,
    noise = 5
}
