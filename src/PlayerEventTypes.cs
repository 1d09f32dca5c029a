/// <summary>
/// Event name constants for EventManager. The string values are the keys, so no two constants may
/// share a value. Payloads are read by position with exact boxed types: CameraEffectsController
/// reads the frost and water payloads as an int player ID and a float. MouseControls reads
/// TOGGLE_PLAYER_CONTROLS as a bool, where true unlocks camera look.
/// </summary>
public class PlayerEventTypes
{
    /// <summary>
    /// Triggered by PlayerInRangeTeleportController
    /// Event for triggering teleporting player.
    /// Arguments: Transform[] transform of target, Vector3, Quartenion, bool: (Position, Rotation and transform is set to target one or the other),string Formation name
    /// </summary>
    public const string TELEPORT_PLAYER = "playerTeleportPlayer";
    /// <summary>
    /// Triggered by WalkieTalkieController
    /// Event for moving the camera to a fixed position
    /// Arguments: Vector3 (position of temp camera),Quaternion (rotation of temp camera),
    /// </summary>
    public const string TRANSITION_CAMERA_TO_POSITION = "playerTransitionCameraToPosition";
    /// <summary>
    /// Triggered by WalkieTalkieController
    /// Event for moving the camera back to the player
    /// Arguments: -
    /// </summary>
    public const string TRANSITION_CAMERA_BACK_TO_PLAYER = "playerTransitionCameraBackToPlayer";
    /// <summary>
    /// Triggered by CutsceneController
    /// Event for removing movement controls and controls on player
    /// Arguments: Boolean value, if true, controls added, else controls removed
    /// </summary>
    public const string TOGGLE_PLAYER_MOVEMENT = "playerTogglePlayerMovement";
    /// <summary>
    /// Triggered by CutsceneController
    /// Event for removing movement controls and controls on player
    /// Arguments: Boolean value, if true, controls added, else controls removed
    /// </summary>
    public const string TOGGLE_PLAYER_CONTROLS = "playerTogglePlayerControls";
    /// <summary>
    /// Triggered by theater puzzle when not solved
    /// Event applies frost to player camera
    /// Arguments: player ID, frost cap
    /// </summary>
    public const string START_CAMERA_FROST_EFFECT = "playerStartCameraFrostEffect";
    /// <summary>
    /// Triggered by theater puzzle when solved
    /// Event removes frost effect on player camera
    /// Arguments: player ID
    /// </summary>
    public const string REMOVE_CAMERA_FROST_EFFECT = "playerRemoveCameraFrostEffect";
    /// <summary>
    /// Triggered by water puzzlePlayerStateManager
    /// Event applies water effect to camera
    /// Arguments: player ID, vignette cap
    /// </summary>
    public const string START_CAMERA_WATER_EFFECT = "playerStartCameraWaterEffect";
    /// <summary>
    /// Triggered by water puzzlePlayerStateManager 
    /// Event removes water effect from camera.
    /// Arguments: player ID
    /// </summary>
    public const string REMOVE_CAMERA_WATER_EFFECT = "playerRemovecameraWaterEffect";
    /// <summary>
    /// Triggered by snow controller
    /// Event to stop/start particlesystem
    /// Arguments: True/False
    /// </summary>
    public const string TOGGLE_SNOW_PARTICLES = "playerToggleSnowParticles";

    /// <summary>
    /// These values keep the player prefix shared by every constant in this class.
    /// </summary>
    public const string WALKIE_TALKIE_PICKUP = "playerWalkieTalkiePickup";
    public const string WALKIE_TALKIE_OPEN = "playerWALKIE_TALKIE_OPEN";
    public const string WALKIE_TALKIE_CLOSE = "playerWALKIE_TALKIE_CLOSE";

}
