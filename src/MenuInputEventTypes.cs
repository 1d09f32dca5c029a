/// <summary>
/// Defines the EventManager names for input-type changes, both built from one prefix so they read
/// as MENU_INPUT_TYPE_ followed by the event.
/// </summary>
public class MenuInputEventTypes {

    private const string PREFIX = "MENU_INPUT_TYPE_";

    public const string ON_GAMEPAD_ENABLED = PREFIX + "ON_GAMEPAD_ENABLED";
    public const string ON_MOUSE_AND_KEYBOARD_ENABLED = PREFIX + "ON_MOUSE_AND_KEYBOARD_ENABLED";
}
