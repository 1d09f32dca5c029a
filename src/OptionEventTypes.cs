/// <summary>
/// Event name keys for EventManager. Renaming a value breaks every listener that uses the old
/// string.
/// </summary>
public class OptionEventTypes
{
    /// <summary>
    /// Called when the Audio Options panel is closed.
    /// </summary>
    public const string AUDIO_OPTIONS_STATUS = "optionsAudioOptionsStatus";

    /// <summary>
    /// Called when the Music Slider is changed.
    /// </summary>
    public const string MUSIC_VOLUME_CHANGED = "optionsMusicVolumeChanged";

    /// <summary>
    /// Called when the SFX Slider is changed.
    /// </summary>
    public const string SFX_VOLUME_CHANGED = "optionsSFXVolumeChanged";

    /// <summary>
    /// Called when the Push-To-Talk Slider is changed.
    /// </summary>
    public const string PUSH_TO_TALK_VOLUME_CHANGED = "optionsPushToTalkVolumeChanged";

    /// <summary>
    /// Called when the Microphone Volume Threshold and the Microphone gain is changed / closed.
    /// </summary>
    public const string MICROPHONE_UPDATED = "optionsMicrophoneOptionsUpdated";

    /// <summary>
    /// Called when the Input configuration has been changed and should be updated across all scene.
    /// </summary>
    public const string UPDATE_INPUT_PROPERTIES = "optionsUpdateInputProperties";

    /// <summary>
    /// INGAME: Field of view changed event. On every update of the field of view this will be send
    /// </summary>
    public const string FIELD_OF_VIEW_CHANGED = "optionsFieldOfViewChanged";

    /// <summary>
    /// Called when the Main Graphics Options are changed.
    /// </summary>
    public const string GRAPHICS_OPTIONS_UPDATED = "optionsGraphicsOptionsChanged";

    /// <summary>
    /// Called when the SSAO value is changed on the Graphics Panel.
    /// </summary>
    public const string SSAO_VALUE_CHANGED = "optionsSSAOOptionsChanged";

    /// <summary>
    /// Called when the Brightness post effect value is changed on the Graphics Panel.
    ///  
    /// Can also be sent from in game where the time controller post processing adjust the brightness.
    /// </summary>
    public const string BRIGHTNESS_VALUE_CHANGED = "optionsBrightnessValueChanged";

    /// <summary>
    /// Called when the Bloom post effect value is changed on the Graphics Panel.
    /// </summary>
    public const string BLOOM_VALUE_CHANGED = "optionsBloomValueChanged";

    /// <summary>
    /// This tells every player that the options are closed.
    /// </summary>
    public const string INGAME_MENU_CLOSED = "optionsIngameMenuClosed";

    /// <summary>
    /// In Game event to tell the options we are in a minigame! So we have to disable ingame pause.
    /// </summary>
    public const string IS_PLAYER_MINIGAME = "optionsIsPlayerMinigame";

    /// <summary>
    /// Ingame event for the optionsController so it knows it is ingame not on mobile Device etc.
    /// </summary>
    public const string INGAME_MENU = "optionsIngameMenu";
}
