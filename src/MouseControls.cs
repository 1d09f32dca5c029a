/*
 * Turns look input into rotation of this object and of a camera placed relative to it. On each
 * unlocked frame, DetectMouseMovement accumulates input into _mouseAbsolute,
 * UpdateHorizontalMovement rebuilds the yaw from targetDirection, and UpdateCameraMovement places
 * and aims the camera. That order matters because the camera reads the rotation just set.
 * cameraLocked starts true, gates this work, and is changed by control, menu and camera-transition
 * events.
 */
using UnityEngine;
using TeamUtility.IO;

public class MouseControls : MonoBehaviour
{
    public Vector3 OffsetPosition;
    public Space OffsetPositionSpace = Space.Self;
    public bool LookAt = true;
    public float verticalRange = 40f;
    /// <summary>
    /// Any camera assigned in the Inspector is replaced in Start by the first Camera found in the
    /// children.
    /// </summary>
    public Camera camera;

    /// <summary>
    /// Only x is read. A value below 360 limits total yaw to plus or minus half of it.
    /// </summary>
    public Vector2 clampInDegrees = new Vector2(360, 180);
    /// <summary>
    /// With 3, each frame moves the smoothed value a third of the way toward the raw input. The
    /// gamepad path does not use this.
    /// </summary>
    public Vector2 smoothing = new Vector2(3, 3); 

    private float verticalMouse;
    private CharacterController characterController;
    private Vector3 offset;

    // Mouse control values
    private Vector2 _mouseAbsolute;
    private Vector2 _smoothMouse;
    private Quaternion targetDirection;
    private OptionsModel optionsModel;

    // Is camera controls disabled?
    private bool cameraLocked = true;
    private Vector3 cameraLockPosition;
    private Quaternion cameraLockRotation;

    private void Start()
    {
        EventManager.StartListening("gameAllPlayerReady", OnPlayerReady);
        EventManager.StartListening(PlayerEventTypes.TRANSITION_CAMERA_TO_POSITION, OnLockCameraToPosition);
        EventManager.StartListening(PlayerEventTypes.TRANSITION_CAMERA_BACK_TO_PLAYER, OnResetCameraBackToPlayer);
        EventManager.StartListening("optionsIngameMenu", OnMenuToggled);
        EventManager.StartListening(PlayerEventTypes.TOGGLE_PLAYER_CONTROLS, TogglePlayerControls);

        characterController = GetComponent<CharacterController>();
        camera = GetComponentInChildren<Camera>();
        optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        
        camera.fieldOfView = optionsModel.GetFieldOfView();
        // targetDirection is the base rotation that yaw is applied on top of. OnPlayerReady
        // captures it again when all players are ready.
        targetDirection = Quaternion.Euler(transform.localRotation.eulerAngles);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("gameAllPlayerReady", OnPlayerReady);
        EventManager.StopListening(PlayerEventTypes.TRANSITION_CAMERA_TO_POSITION, OnLockCameraToPosition);
        EventManager.StopListening(PlayerEventTypes.TRANSITION_CAMERA_BACK_TO_PLAYER, OnResetCameraBackToPlayer);
        EventManager.StopListening("optionsIngameMenu", OnMenuToggled);
        EventManager.StopListening(PlayerEventTypes.TOGGLE_PLAYER_CONTROLS, TogglePlayerControls);
    }

    #region Events

    private void TogglePlayerControls(object[] value)
    {
        // A value of true means controls are on, so it is inverted into the lock flag.
        cameraLocked = !(bool)value[0];
    }

    private void OnResetCameraBackToPlayer(object[] arg0)
    {
        cameraLockPosition = Vector3.zero;
        cameraLockRotation = Quaternion.identity;
        // While locked, _mouseAbsolute is not updated, so this single pass restores the camera to
        // the view it had before the transition.
        TransitionCameraBackToPlayer();
        Cursor.lockState = CursorLockMode.Locked;
        cameraLocked = false;
    }

    private void OnLockCameraToPosition(object[] arg0)
    {
        cameraLockPosition = (Vector3)arg0[0];
        cameraLockRotation = (Quaternion)arg0[1];
        TransitionCameraToLockPosition();
        cameraLocked = true;
    }

    private void OnMenuToggled(object[] arg0)
    {
        // Each menu event flips the lock and reads no argument.
        cameraLocked = !cameraLocked;
    }

    private void OnPlayerReady(object[] arg0)
    {
        targetDirection = Quaternion.Euler(transform.localRotation.eulerAngles);

    }
    #endregion

    private void Update()
    {
        // While locked no input is read, so mouse motion during that time is not accumulated.
        if (cameraLocked)
            return;
        DetectMouseMovement();
        UpdateHorizontalMovement();
        UpdateCameraMovement();

    }

    private void TransitionCameraBackToPlayer()
    {
        UpdateHorizontalMovement();
        UpdateCameraMovement();
    }

    private void TransitionCameraToLockPosition()
    {
        camera.transform.position = cameraLockPosition;
        camera.transform.rotation = cameraLockRotation;
    }

    /// <summary>
    /// Updates _mouseAbsolut and _smoothMouse so that the CharacterController can handle player direction
    /// </summary>
    private void DetectMouseMovement()
    {
        Vector2 smallMouseMovements = new Vector2(InputManager.GetAxis("LookHorizontal", PlayerID.One), InputManager.GetAxis("LookVertical", PlayerID.One));

        // The gamepad configuration scales the raw axis by the controller sensitivity option with
        // no smoothing. Other configurations lerp toward the raw input and ignore that option.
        if(InputManager.GetInputConfiguration(PlayerID.One).name == "Windows_Gamepad")
        {
            _smoothMouse.x = smallMouseMovements.x * optionsModel.GetControllerSensitivity();
            _smoothMouse.y = smallMouseMovements.y * optionsModel.GetControllerSensitivity();
        }
        else
        {
            _smoothMouse.x = Mathf.Lerp(_smoothMouse.x, smallMouseMovements.x, 1f / smoothing.x);
            _smoothMouse.y = Mathf.Lerp(_smoothMouse.y, smallMouseMovements.y, 1f / smoothing.y);
        }

        _mouseAbsolute.x += _smoothMouse.x;
        // Y is subtracted, so upward input lowers the pitch angle, which Quaternion.Euler turns
        // into looking up.
        _mouseAbsolute.y -= _smoothMouse.y;

        // With verticalRange 40, the pitch stays within -40 to 40 degrees.
        _mouseAbsolute.y = Mathf.Clamp(_mouseAbsolute.y, -verticalRange, verticalRange);
    }

    /// <summary>
    /// Updates player direction
    /// </summary>
    private void UpdateHorizontalMovement()
    {
        if (clampInDegrees.x < 360)
            _mouseAbsolute.x = Mathf.Clamp(_mouseAbsolute.x, -clampInDegrees.x * 0.5f, clampInDegrees.x * 0.5f);

        // Resetting to targetDirection each frame makes yaw absolute rather than cumulative,
        // because _mouseAbsolute.x already holds the total angle, for example 90 after moves of 30
        // and 60.
        transform.localRotation = targetDirection;

        // World up is converted into local space because multiplying on the right applies the
        // rotation in local coordinates.
        var _Yrotation = Quaternion.AngleAxis(_mouseAbsolute.x, transform.InverseTransformDirection(Vector3.up));
        transform.localRotation *= _Yrotation;
    }

    /// <summary>
    /// Updates the attached camera in correct direction
    /// </summary>
    private void UpdateCameraMovement()
    {
        offset = OffsetPosition;
        // The offset is raised by the controller height, so with OffsetPosition at zero and a
        // height of 2, the camera sits 2 units above the pivot.
        offset.y += characterController.height;

        // In Self space the offset turns with the object. Otherwise it is added in world space
        // without rotation.
        if (OffsetPositionSpace == Space.Self)
            camera.transform.position = transform.TransformPoint(offset);
        else
            camera.transform.position = transform.position + offset;

        // With LookAt, the camera faces the object's pivot and the pitch in _mouseAbsolute.y is
        // unused. Otherwise the pitch is applied on top of the object's rotation.
        if (LookAt)
            camera.transform.LookAt(transform);
        else
            camera.transform.rotation = transform.rotation * Quaternion.Euler(_mouseAbsolute.y, 0f, 0f);

    }
}
