/*
 * Locks the player's camera at a control panel so the theater arrows can be used. Interacting
 * fires events that move the camera, freeze movement, mark the panel as inspected and highlight
 * the focused arrow; Escape or Cancel reverse this. While inspecting, the horizontal menu axis
 * moves the highlight between handleDirections entries with wrap-around. Input-type events hide or
 * restore that highlight when the player switches between mouse and gamepad.
 */
using UnityEngine;

using TeamUtility.IO;
public class TheaterControlPanelView : MonoBehaviour, IInteractable {

    public Transform cameraLockPosition;
    public float interactionDistance;
    public TheaterHandleDirectionView[] handleDirections;

    bool playerIsInspecting;
    Collider boxCollider;
    /// <summary>
    /// Seconds between focus moves while the menu axis is held, so holding the stick steps about
    /// four arrows per second.
    /// </summary>
    float controllerFocusSwitchDelay = 0.25f;
    float controllerFocusSwitchCounter;
    /// <summary>
    /// Index into handleDirections of the arrow that gamepad input highlights; it is kept across
    /// inspections, so the panel reopens on the last focused arrow.
    /// </summary>
    int controllerFocusIndex;

    // Use this for initialization
    void Start () {
        boxCollider = GetComponent<Collider>();

        EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
        EventManager.StartListening("MENU_INPUT_TYPE_ON_MOUSE_AND_KEYBOARD_ENABLED", OnMouseAndKeyboardEnabled);
	}

    private void OnDestroy() {
        EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
        EventManager.StopListening("MENU_INPUT_TYPE_ON_MOUSE_AND_KEYBOARD_ENABLED", OnMouseAndKeyboardEnabled);
    }

    // Update is called once per frame
    void Update () {
        if (playerIsInspecting) {
            if (InputManager.GetButtonDown("Escape") || InputManager.GetButtonDown("Cancel")) {
                // No return follows, so focus navigation still runs for this frame after
                // unlocking.
                UnlockFromPosition();
            }

            controllerFocusSwitchCounter -= Time.deltaTime;
            // The counter only decreases while inspecting, and a switch is allowed once it reaches
            // 0.
            if(InputManager.GetAxis("MenuHorizontal") != 0 && controllerFocusSwitchCounter <= 0) {
                controllerFocusSwitchCounter = controllerFocusSwitchDelay;
                float direction = InputManager.GetAxis("MenuHorizontal");

                handleDirections[controllerFocusIndex].ToggleHighlight(false);

                if(direction < 0.0f) {
                    controllerFocusIndex--;
                } else {
                    controllerFocusIndex++;
                }

                // Wrap-around: with 4 arrows, moving right from index 3 gives 0 and moving left
                // from 0 gives 3.
                if(controllerFocusIndex >= handleDirections.Length) {
                    controllerFocusIndex = 0;
                } else if(controllerFocusIndex < 0) {
                    controllerFocusIndex = handleDirections.Length - 1;
                }

                handleDirections[controllerFocusIndex].ToggleHighlight(true);
            }

        }
    }

    void OnMouseAndKeyboardEnabled(object[] arg0) {
        // Clears the highlight for mouse play even when not inspecting; mouse hover then does the
        // highlighting.
        handleDirections[controllerFocusIndex].ToggleHighlight(false);
    }

    void OnGamepadEnabled(object[] arg0) {
        if (playerIsInspecting) {
            handleDirections[controllerFocusIndex].ToggleHighlight(true);
        }        
    }

    #region IInteractable Implementations

    public float GetInteractDistance() {
        return interactionDistance;
    }

    public string GetUseIndicator() {
        return "";
    }

    public bool IsInteractable() {
        return true;
    }

    public void OnInteraction(int playerPhotonId) {
        LockAtPosition();
    }

    public void OnPointedAt() {
        
    }

    public void OnPointedAtLeave() {
        
    }

    #endregion

    void LockAtPosition() {
        EventManager.TriggerEvent("optionsIsPlayerMinigame", true);
        EventManager.TriggerEvent(TheaterEventTypes.CONTROL_PANEL_INSPECTED, true);
        EventManager.TriggerEvent("playerTransitionCameraToPosition", cameraLockPosition.position, cameraLockPosition.rotation);
        EventManager.TriggerEvent("playerTogglePlayerMovement", false);
        handleDirections[controllerFocusIndex].ToggleHighlight(true);
        boxCollider.enabled = false;
        playerIsInspecting = true;
    }

    void UnlockFromPosition() {
        EventManager.TriggerEvent("playerTransitionCameraBackToPlayer");
        EventManager.TriggerEvent("playerTogglePlayerMovement", true);
        // This event makes every TheaterHandleDirectionView hide itself and drop its highlight, so
        // nothing here clears the focused arrow directly.
        EventManager.TriggerEvent(TheaterEventTypes.CONTROL_PANEL_INSPECTED, false);
        EventManager.TriggerEvent("optionsIsPlayerMinigame", false);
        boxCollider.enabled = true;
        playerIsInspecting = false;
    }
}
