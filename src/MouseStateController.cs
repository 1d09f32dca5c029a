/*
 * Keeps the cursor's lock mode and visibility in two fields and reapplies them every frame and on
 * focus regain, so any change made elsewhere is overwritten. Events change the fields. Gameplay
 * start sets the cursor locked and hidden. Minigame menus and video confine and show the cursor
 * for mouse and keyboard, but keep it locked and hidden for a gamepad. CHANGE_MOUSE_STATE sets
 * both values directly. inVideo and inMenu record which overlay is open, so an input-type switch
 * does not reset the cursor under it.
 */
using UnityEngine;

public class MouseStateController : MonoBehaviour
{
    private InputTypes currentInputType;
    private bool cursorActiveAllowed;
    /// <summary>
    /// Until an event arrives this holds the default None, so before game start the cursor is free
    /// but hidden.
    /// </summary>
    private CursorLockMode currentState;
    private bool inVideo;
    private bool inMenu;
    // Use this for initialization

    private void Start()
    {
        EventManager.StartListening(MouseStateEventTypes.CHANGE_MOUSE_STATE, UpdateMouseState);
        EventManager.StartListening("gameGameStarted", SetDefaultState);
        EventManager.StartListening("optionsIsPlayerMinigame", ChangeMouseStateMiniGame);
        EventManager.StartListening("gamePlayVideo", VideoMouseState);
        EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", ChangeInputType);
        EventManager.StartListening("MENU_INPUT_TYPE_ON_MOUSE_AND_KEYBOARD_ENABLED", ChangeInputType);

        // Any configuration name other than the Windows gamepad one counts as mouse and keyboard.
        if (TeamUtility.IO.InputManager.GetInputConfiguration(TeamUtility.IO.PlayerID.One).name != GameTexts.WINDOWS_GAMEPAD)
        {
            currentInputType = InputTypes.MOUSE_AND_KEYBOARD;
        } else
        {
            currentInputType = InputTypes.GAMEPAD;
        }
    }

    private void OnDestroy()
    {
        EventManager.StopListening(MouseStateEventTypes.CHANGE_MOUSE_STATE, UpdateMouseState);
        EventManager.StopListening("gameGameStarted", SetDefaultState);
        EventManager.StopListening("optionsIsPlayerMinigame", ChangeMouseStateMiniGame);
        EventManager.StopListening("gamePlayVideo", VideoMouseState);
        EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", ChangeInputType);
        EventManager.StopListening("MENU_INPUT_TYPE_ON_MOUSE_AND_KEYBOARD_ENABLED", ChangeInputType);
    }

    private void ChangeInputType(object[] arg0)
    {
        if (TeamUtility.IO.InputManager.GetInputConfiguration(TeamUtility.IO.PlayerID.One).name != GameTexts.WINDOWS_GAMEPAD)
        {
            currentInputType = InputTypes.MOUSE_AND_KEYBOARD;
        }
        else
        {
            currentInputType = InputTypes.GAMEPAD;
        }

        // During a video or minigame menu, the new input type takes effect only at the next state
        // change; otherwise the cursor returns to locked and hidden at once.
        if(!inVideo && !inMenu)
        {
            SetDefaultState(null);
        }
    }

    private void Update()
    {
        Cursor.lockState = currentState;
        Cursor.visible = cursorActiveAllowed;
    }

    private void OnApplicationFocus(bool focus)
    {
        Cursor.lockState = currentState;
        Cursor.visible = cursorActiveAllowed;
    }

    private void UpdateMouseState(object[] lockModeAndVisibility)
    {
        // The payload is [CursorLockMode, bool visible]; both slots are unboxed, so other types
        // throw.
        currentState = (CursorLockMode)lockModeAndVisibility[0];
        cursorActiveAllowed = (bool)lockModeAndVisibility[1];
    }

    void SetDefaultState(object[] arg0)
    {
        // Clears inVideo but not inMenu; only ChangeMouseStateMiniGame with false clears the menu
        // flag.
        inVideo = false;
        cursorActiveAllowed = false;
        currentState = CursorLockMode.Locked;
    }

    void ChangeMouseStateMiniGame(object[] state)
    {
        if ((bool)state[0])
        {
            inMenu = true;
            if (currentInputType == InputTypes.MOUSE_AND_KEYBOARD)
            {
                currentState = CursorLockMode.Confined;
                cursorActiveAllowed = true;
            } 
            else
            {
                currentState = CursorLockMode.Locked;
                cursorActiveAllowed = false;
            }
        }
        else
        {
            inMenu = false;
            SetDefaultState(null);
        }
    }

    void VideoMouseState(object[] arg0)
    {
        inVideo = true;
        if (currentInputType == InputTypes.MOUSE_AND_KEYBOARD)
        {
            currentState = CursorLockMode.Confined;
            cursorActiveAllowed = true;
        }
        else
        {
            currentState = CursorLockMode.Locked;
            cursorActiveAllowed = false;
        }
    }
}
