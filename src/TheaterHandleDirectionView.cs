/*
 * One clickable arrow on the theater control panel. It requests a turn of one prop's handle in a
 * fixed direction, either by mouse click or by the Interact button while gamepad focus has
 * selected it. It is shown only while the panel is inspected. After any rotation request, every
 * arrow hides for interactionDelay seconds before showing again.
 */
using UnityEngine;

using TeamUtility.IO;

[RequireComponent(typeof(Collider))]
public class TheaterHandleDirectionView : MonoBehaviour {

    public enum DIR {
        LEFT = -1,
        RIGHT = 1
    }

    public Renderer compRenderer;
    public float interactionDelay;
    public DIR rotationDirection;
    public SceneProp.SCENE_PROP sceneProp;

    bool isSelected;
    /// <summary>
    /// Starts false, so the arrow stays hidden until the panel reports it is inspected.
    /// </summary>
    bool isInteractable;

    void Start() {
        EventManager.StartListening(TheaterEventTypes.CONTROL_PANEL_INSPECTED, OnControlPanelInspected);
        EventManager.StartListening(TheaterEventTypes.HANDLE_ROTATION_REQUESTED, OnRotationRequested);
        compRenderer.enabled = isInteractable;
    }

    private void OnDestroy() {
        EventManager.StopListening(TheaterEventTypes.CONTROL_PANEL_INSPECTED, OnControlPanelInspected);
        EventManager.StopListening(TheaterEventTypes.HANDLE_ROTATION_REQUESTED, OnRotationRequested);
    }

    void Update() {
        if(isSelected && isInteractable && InputManager.GetButtonDown("Interact")) {
            EventManager.TriggerEvent(TheaterEventTypes.HANDLE_ROTATION_REQUESTED, sceneProp, (int)rotationDirection);
        }
    }

    /// <summary>
    /// Runs for every request, whatever the prop, so one turn locks all arrows for the delay.
    /// </summary>
    void OnRotationRequested(object[] arg0) {
        isInteractable = false;
        compRenderer.enabled = isInteractable;
        Invoke("ReactivateView", interactionDelay);
    }

    void ReactivateView() {
        isInteractable = true;
        compRenderer.enabled = isInteractable;
    }

    void OnControlPanelInspected(object[] arg0) {
        // Cancels a pending ReactivateView, so leaving the panel during the delay keeps the arrows
        // hidden.
        CancelInvoke();
        isInteractable = (bool) arg0[0];
        compRenderer.enabled = isInteractable;
        if(!isInteractable) {
            ToggleHighlight(false);
        }
    }

    public void ToggleHighlight(bool enable) {
        if(enable) {
            // Selected arrows are fully opaque; unselected ones drop to 10% alpha.
            compRenderer.material.color = new Color(1,1,1,1);
        } else {
            compRenderer.material.color = new Color(1, 1, 1, 0.1f);
        }
        isSelected = enable;
    }

    private void OnMouseDown() {
        if(isInteractable) {
            EventManager.TriggerEvent(TheaterEventTypes.HANDLE_ROTATION_REQUESTED, sceneProp, (int)rotationDirection);
        }
    }

    private void OnMouseEnter() {
        if(isInteractable) {
            ToggleHighlight(true);
        }
    }

    private void OnMouseExit() {
        // Also while the arrows wait out their delay, so no arrow stays selected.
        ToggleHighlight(false);
    }
}
