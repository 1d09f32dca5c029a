/// <summary>
/// The device the menus are driven with. MOUSE_AND_KEYBOARD comes first, so it is the default.
/// </summary>
public enum InputTypes
{
    MOUSE_AND_KEYBOARD = 0,
    GAMEPAD = 1
}
