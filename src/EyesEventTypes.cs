/// <summary>
/// Holds the event name strings for the eye puzzle, each built by adding the EYES_PUZZLE_ prefix,
/// e.g. EYES_PUZZLE_EYES_TOGGLE.
/// </summary>
public class EyesEventTypes {

    private const string PREFIX = "EYES_PUZZLE_";

    public const string EYE_SOLUTION_SET = PREFIX + "EYE_SOLUTION_SET";

    public const string EYES_SYMBOL_PRESS = PREFIX + "EYES_SYMBOL_PRESS";

    public const string EYE_PUZZLE_FAILED = PREFIX + "EYE_PUZZLE_FAILED";

    public const string EYES_TOGGLE = PREFIX + "EYES_TOGGLE";
}
