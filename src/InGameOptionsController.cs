/*
 * Opens the in-game options menu when Escape is pressed on mouse and keyboard, or Cancel on a
 * gamepad. Awake keeps the component only in the scenes listed in activeInTheseScenes. Three flags
 * gate Update. menuRequestable is set by game start and cleared by video play. inMiniGame is
 * driven by minigame events. menuActive is set on open and cleared by optionsIngameMenuClosed.
 * Opening and closing also toggle player controls and request a cursor mode change through
 * EventManager.
 */
using TeamUtility.IO;
using UnityEngine;
public class InGameOptionsController : MonoBehaviour
{
	public GameObject optionsMenuSelector;
	/// <summary>
	/// Scenes are compared by build index, so each enum value must equal its scene's build index.
	/// </summary>
	public LoadingController.Scenes[] activeInTheseScenes;
	private bool menuActive;
	private bool inMiniGame;
	private InputTypes currentInputType;
	private bool menuRequestable;
	private void Awake()
	{
		bool activeInThisScene = false;
		foreach (LoadingController.Scenes scene in activeInTheseScenes)
		{
			if (SceneManagerHelper.ActiveSceneBuildIndex == (int)scene)
			{
				optionsMenuSelector.SetActive(false);
				activeInThisScene = true;
				break;
			}
		}
		if (!activeInThisScene)
		{
			// Disabling the component in Awake also defers Start. In scenes that are not listed,
			// Update never runs and no listeners are registered.
			enabled = false;
		}
	}
	private void Start()
	{
		EventManager.StartListening("optionsIngameMenuClosed", UpdateMenuStatus);
		EventManager.StartListening("optionsIsPlayerMinigame", UpdateMiniGameStatus);
		EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
		EventManager.StartListening("MENU_INPUT_TYPE_ON_MOUSE_AND_KEYBOARD_ENABLED", OnMouseAndKeyboardEnabled);
		EventManager.StartListening("gameGameStarted", OnGameStarted);
		EventManager.StartListening("gamePlayVideo", OnVideoPlay);
		// A Windows_Gamepad configuration starts as GAMEPAD and anything else as
		// MOUSE_AND_KEYBOARD. Input-type events overwrite this later.
		if (InputManager.GetInputConfiguration(PlayerID.One).name == "Windows_Gamepad")
		{
			currentInputType = InputTypes.GAMEPAD;
		}
		else
		{
			currentInputType = InputTypes.MOUSE_AND_KEYBOARD;
		}
	}
	private void OnDestroy()
	{
		EventManager.StopListening("optionsIngameMenuClosed", UpdateMenuStatus);
		EventManager.StopListening("optionsIsPlayerMinigame", UpdateMiniGameStatus);
		EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
		EventManager.StopListening("MENU_INPUT_TYPE_ON_MOUSE_AND_KEYBOARD_ENABLED", OnMouseAndKeyboardEnabled);
		EventManager.StopListening("gameGameStarted", OnGameStarted);
		EventManager.StopListening("gamePlayVideo", OnVideoPlay);
	}
	private void OnGameStarted(object[] arg0)
	{
		menuRequestable = true;
	}
	private void OnVideoPlay(object[] arg0)
	{
		menuRequestable = false;
	}
	private void OnGamepadEnabled(object[] arg0)
	{
		currentInputType = InputTypes.GAMEPAD;
	}
	private void OnMouseAndKeyboardEnabled(object[] arg0)
	{
		currentInputType = InputTypes.MOUSE_AND_KEYBOARD;
		// If the menu is open when the player switches to mouse, the cursor is shown and confined
		// so the menu can be clicked.
		if (menuActive)
		{
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.Confined;
		}
	}
	private void Update()
	{
		// Opening needs a started game, a closed menu and no minigame. The key must match the
		// current input type: Escape only for mouse and keyboard, Cancel only for gamepad.
		if (menuRequestable && !menuActive && !inMiniGame && 
			 (
				(InputManager.GetButtonDown("Escape", PlayerID.One) && currentInputType == InputTypes.MOUSE_AND_KEYBOARD) 
				||
				(InputManager.GetButtonDown("Cancel", PlayerID.One) && currentInputType == InputTypes.GAMEPAD)
			 )
		   )
		{
			optionsMenuSelector.SetActive(true);
			menuActive = true;
			EventManager.TriggerEvent("playerTogglePlayerControls", false);
			// The cursor event takes a lock mode and a visibility flag. "KeyboardAndMouse" shows
			// the cursor and "Windows_Gamepad" hides it. Any other configuration name sends no
			// cursor event.
			if (InputManager.GetInputConfiguration(PlayerID.One).name == "KeyboardAndMouse")
			{
				EventManager.TriggerEvent("MOUSE_STATECHANGE_MOUSE_STATE", CursorLockMode.Confined, true);
			}
			else if (InputManager.GetInputConfiguration(PlayerID.One).name == "Windows_Gamepad")
			{
				EventManager.TriggerEvent("MOUSE_STATECHANGE_MOUSE_STATE", CursorLockMode.Confined, false);
			}
		}
	}
	private void UpdateMenuStatus(object[] arg0)
	{
		// Closing locks and hides the cursor and gives control back to the player.
		menuActive = false;
		EventManager.TriggerEvent("MOUSE_STATECHANGE_MOUSE_STATE", CursorLockMode.Locked, false);
		EventManager.TriggerEvent("playerTogglePlayerControls", true);
	}
	private void UpdateMiniGameStatus(object[] state)
	{
		// Leaving a minigame clears the flag after 0.5 s, so the same press that ends the minigame
		// does not also open the menu. Entering a minigame sets it at once and cancels that clear.
		if (!(bool)state[0])
		{
			// For example, an exit at time t followed by re-entry at t+0.3 cancels the pending
			// clear, so inMiniGame stays true.
			Invoke("ChangeMiniGameStatus", 0.5f);
		}
		else
		{
			CancelInvoke("ChangeMiniGameStatus");
			inMiniGame = (bool)state[0];
		}
	}
	private void ChangeMiniGameStatus()
	{
		inMiniGame = false;
	}
}
