/*
 * Follows whether player one's input configuration is keyboard and mouse, sets the cursor's
 * visibility and lock mode, and broadcasts the active input type through EventManager. Awake maps
 * every scene enum value to whether it appears in scenes. Scene loads, focus changes and Update
 * look up that map by casting the active scene's build index to the enum. Scene loads and focus
 * changes re-send the current input type after a 0.1 s Invoke, and Update sends it as soon as the
 * configuration switches.
 */
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuInputController : MonoBehaviour {

	[Header("In which menu scenes should the cursor be active")]
	public LoadingController.Scenes[] scenes;
	[Header("What state should the mouse be in menus")]
	public CursorLockMode cursorState;

	private InputTypes activeInputType = InputTypes.MOUSE_AND_KEYBOARD;

	private bool gamepadActive = false;

	private bool cursorActiveAllowed = false;

	/// <summary>
	/// Holds an entry for every defined enum value, and a build index with no matching value has no
	/// entry.
	/// </summary>
	private System.Collections.Generic.Dictionary<LoadingController.Scenes, bool> cursorActiveScenes;

	private void Awake()
	{
		cursorActiveScenes = new System.Collections.Generic.Dictionary<LoadingController.Scenes, bool>();
		// With scenes set to {A}, every value maps to false except A, which maps to true.
		foreach(LoadingController.Scenes sceneIndex in System.Enum.GetValues(typeof(LoadingController.Scenes))) {
			cursorActiveScenes.Add(sceneIndex, false);
			foreach (LoadingController.Scenes scene in this.scenes)
			{
				if (sceneIndex == scene)
				{
					cursorActiveScenes[sceneIndex] = true;
					break;
				}
			}
		}
	}

	private void Start()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			// The cursor permission is refreshed only on gaining focus, but the input-type event
			// is dispatched on losing focus too.
			cursorActiveAllowed = cursorActiveScenes[(LoadingController.Scenes)SceneManager.GetActiveScene().buildIndex];
			Cursor.lockState = cursorState;
		}

		if (this.activeInputType == InputTypes.MOUSE_AND_KEYBOARD)
		{
			Invoke("DispatchMouseAndKeyboardEnabled", 0.1f);
		}
		else
		{
			Invoke("DispatchGamepadEnabled", 0.1f);
		}
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		cursorActiveAllowed = cursorActiveScenes[(LoadingController.Scenes)SceneManager.GetActiveScene().buildIndex];
		Cursor.lockState = cursorState;

		if (this.activeInputType == InputTypes.MOUSE_AND_KEYBOARD)
		{
			Invoke("DispatchMouseAndKeyboardEnabled", 0.1f);
		}
		else
		{
			Invoke("DispatchGamepadEnabled", 0.1f);
		}
	}

	private void Update()
	{
		// The gamepadActive flag makes each of the first two branches run once per switch, not on
		// every frame.
		if(InputManager.GetInputConfiguration(PlayerID.One).name != "KeyboardAndMouse" && !gamepadActive) {
			this.gamepadActive = true;
			Cursor.visible = false;
			Cursor.lockState = cursorState;
			this.activeInputType = InputTypes.GAMEPAD;
			DispatchGamepadEnabled();
		} else if(InputManager.GetInputConfiguration(PlayerID.One).name == "KeyboardAndMouse" && gamepadActive) {
			this.gamepadActive = false;
			this.activeInputType = InputTypes.MOUSE_AND_KEYBOARD;
			// cursorActiveAllowed is set only on a scene load or a focus gain, so it is false
			// until one of those has run.
			if (cursorActiveAllowed)
			{
				Cursor.visible = true;
				Cursor.lockState = cursorState;
			}
			DispatchMouseAndKeyboardEnabled();
		} else if(this.cursorActiveScenes[(LoadingController.Scenes)SceneManager.GetActiveScene().buildIndex]) {
			Cursor.visible = !this.gamepadActive;
			Cursor.lockState = cursorState;
		}
	}

	private void DispatchGamepadEnabled() {
		EventManager.TriggerEvent(MenuInputEventTypes.ON_GAMEPAD_ENABLED);
	}

	private void DispatchMouseAndKeyboardEnabled() {
		EventManager.TriggerEvent(MenuInputEventTypes.ON_MOUSE_AND_KEYBOARD_ENABLED);
	}
}
