using UnityEngine;

/// <summary>
/// Event names used by the theater puzzle; all share the THEATER_PUZZLE_ prefix.
/// </summary>
public class TheaterEventTypes
{

    private const string PREFIX = "THEATER_PUZZLE_";

    public const string THEATER_INTRO = PREFIX + "THEATER_INTRO";
    public const string MOVE_THEATER_PROP = PREFIX + "MOVE_THEATER_PROP"; // PARAMS: SceneProp.SCENE_PROP
    /// <summary>
    /// StartPuzzle raises this same string as a literal, so the prefix and name must stay in step.
    /// </summary>
    public const string START_THEATER_SCENE = PREFIX + "START_THEATER_SCENE"; // PARAMS: int sceneToStartIndex
    public const string PLAY_SCENE_BUTTON_CLICKED = PREFIX + "PLAY_SCENE_BUTTON_CLICKED";
    public const string ACTIVATE_THEATER_PUPPET = PREFIX + "ACTIVATE_THEATER_PUPPET";
    public const string RED_LIGHT_SWITCH_TOGGLED = PREFIX + "RED_LIGHT_SWITCH_TOGGLED"; // PARAMS: boolean whether it is enabled or not
    public const string TOGGLE_PUPPET_DARKNESS = PREFIX + "TOGGLE_PUPPET_DARKNESS"; // PARAMS: float time it should be dark
    /// <summary>
    /// Direction is -1 or 1, which matches TheaterHandleDirectionView.DIR.
    /// </summary>
    public const string HANDLE_ROTATION_REQUESTED = PREFIX + "HANDLE_ROTATION_REQUESTED"; // PARAMS: Sceneprop.scene_prop, -1 or 1 
    public const string CONTROL_PANEL_INSPECTED = PREFIX + "CONTROL_PANEL_INSPECTED"; // PARAMS: Bool whether control panel is inspected
}
