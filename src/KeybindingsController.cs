using System.Collections;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

/// <summary>
/// The KeybindingsController handles interaction with the Keybinding Panel and its UI elements. This includes
/// the button called <see cref="StartNewInputRemap"/> where it activates a coroutine to handle the input detection and 
/// remapping a selected keybinding to a new key in its <see cref="TeamUtility.IO.AxisConfiguration"/>.
/// 
/// Then the keybinding can be saved along with all the other keybindings after the OptionScreen is closed.
/// This is here handled via the <see cref="InputManager"/>. When adding or editing keybindings make sure to
/// properly save all the changes made.
/// 
/// Furthermore make sure to also be able to reset the keybindings in the <see cref="ResetToDefault"/> method.
/// </summary>
public class KeybindingsController : MonoBehaviour
{
    public Button backButton;

    public Text interactController;
    public Text interactKeyboard;

    public Text jumpController;
    public Text jumpKeyboard;

    public Text crouchController;
    public Text crouchKeyboard;

    public Text pushToTalkController;
    public Text pushToTalkKeyboard;

    /// <summary>
    /// Set from the model lookup in Awake; every method here dereferences it, so the
    /// "KeyBindingModel" entry must exist before this panel wakes.
    /// </summary>
    private KeyBindingModel keybindingsOptions;
    private EventSystem eventSystem;
    /// <summary>
    /// Action names checked for duplicate keys; they must match the axis names used in the input
    /// configurations.
    /// </summary>
    private string[] keys;

    private void Awake()
    {
        // The as-cast yields null if the registered model has another type, and LoadFromModel
        // below would then throw.
        keybindingsOptions = ModelManager.instance.GetModel("KeyBindingModel") as KeyBindingModel;
        eventSystem = FindObjectOfType<EventSystem>();

        keys = new string[] { "Interact", "Jump", "Crouch", "Push-To-Talk" };

        // Pushes the current InputManager bindings into the model and labels before the panel is
        // first shown.
        LoadFromModel();
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a hidden panel never grabs gamepad selection.
        EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }

    private void OnDisable()
    {
        EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }

    private void OnGamepadEnabled(object[] arg0)
    {
        // Navigation is turned off while a remap is in progress, so it is turned back on here.
        eventSystem.sendNavigationEvents = true;
        eventSystem.SetSelectedGameObject(backButton.gameObject);
    }

    /// <summary>
    /// This checks if there is no <see cref="InputManager"/> scan already in action, if not it starts a coroutine to
    /// Detect new Keycodes for the remapping.
    /// </summary>
    /// <param name="keyName"></param>
    public void StartNewInputRemap(string keyName)
    {
        // Navigation is turned off so the pressed key or button is not also read as menu movement
        // while scanning.
        eventSystem.sendNavigationEvents = false;
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        // A second press during an active scan only plays the sound and starts nothing.
        if (!InputManager.IsScanning)
            StartCoroutine(InputNewKeybinding(keyName));
    }

    /// <summary>
    /// This finds the new <see cref="KeyCode"/>, but only if the current <see cref="InputManager"/> controls are set
    /// to the KeyboardAndMouse setup else it will be a joystick scan. Because this class overrides the base setup since
    /// a Coroutine is used for the keycode detection, and it would be possible to only scan one or the other if normal update is 
    /// used. 
    ///
    /// Keyboard   -> <see cref="InputManager.StartKeyboardButtonScan(TeamUtility.IO.KeyScanHandler,float?,KeyCode[],object[])"/>.
    /// Controller -> <see cref="InputManager.StartJoystickButtonScan(TeamUtility.IO.KeyScanHandler,int?,float?,KeyCode[],object[])"/>.
    /// </summary>
    private IEnumerator InputNewKeybinding(string keyName)
    {
        // The short wait keeps the click that opened the remap from being caught as the new key.
        yield return new WaitForSeconds(.2f);
        // Relabels the selected button's text; this relies on the clicked remap button still being
        // selected.
        eventSystem.currentSelectedGameObject.GetComponentInChildren<Text>().text = "Input new Key";

        // Every configuration other than "KeyboardAndMouse" is treated as a gamepad.
        if(InputManager.GetInputConfiguration(PlayerID.One).name != "KeyboardAndMouse")
        {
            InputManager.StartJoystickButtonScan(KeyBindingCallback, null, 5.0f, null);
            // For gamepads, navigation comes back after one second even if the five-second scan is
            // still running.
            yield return new WaitForSeconds(1);
            eventSystem.sendNavigationEvents = true;
        } else
        {
            InputManager.StartKeyboardButtonScan(KeyBindingCallback, 5.0f, null);
        }

        // This local function captures keyName, so each scan writes to the action that started it.
        bool KeyBindingCallback(KeyCode key, object[] arg)
        {
            AxisConfiguration newKeybindConfiguration = InputManager.GetAxisConfiguration(InputManager.GetInputConfiguration(PlayerID.One).name, keyName);

            // Backspace clears the binding instead of being bound itself.
            newKeybindConfiguration.positive = key == KeyCode.Backspace ? KeyCode.None : key;
            // Runs after the assignment, so a None result also clears any other action that is
            // unbound.
            CheckIfKeyAlreadyUsed(newKeybindConfiguration.positive, keyName);
            LoadFromModel();
            eventSystem.sendNavigationEvents = true;
            // Returning true ends the scan after the first key.
            return true;
        }
    }

    /// <summary>
    /// This is here to check if a Keycode was already declared for an input. So that every action has it own KeyCode
    /// mapped to it.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="keyname"></param>
    private void CheckIfKeyAlreadyUsed(KeyCode key, string keyname)
    {
        // Any other action with the same key loses both its positive and negative keys, so each
        // key drives at most one action.
        for (int i = 0; i < keys.Length; i++)
            if (keys[i] != keyname && InputManager.GetAxisConfiguration(InputManager.GetInputConfiguration(PlayerID.One).name, keys[i]).positive == key)
            {
                AxisConfiguration oldAxisConfiguration = InputManager.GetAxisConfiguration(InputManager.GetInputConfiguration(PlayerID.One).name, keys[i]);
                oldAxisConfiguration.positive = KeyCode.None;
                oldAxisConfiguration.negative = KeyCode.None;
                Debug.Log("[KeybindingsController]: Keybinding already used!, setting key to None.");
            }
    }

    /// <summary>
    /// This loads all KeyCodes from the <see cref="InputManager"/>. And after it set all its <see cref="Text"/> elements to 
    /// the loaded KeyCodes.
    ///
    /// InputManager -> <see cref="InputManager.GetAxisConfiguration(string,string)"/>.
    /// </summary>
    private void LoadFromModel()
    {
        // Both configurations are read on every call, whichever one is active, so both columns
        // stay current.
        keybindingsOptions.SetInteractKey("Windows_Gamepad", InputManager.GetAxisConfiguration("Windows_Gamepad", "Interact").positive.ToString());
        keybindingsOptions.SetInteractKey("KeyboardAndMouse", InputManager.GetAxisConfiguration("KeyboardAndMouse", "Interact").positive.ToString());
        // Gamepad KeyCode names go through the translator before they are shown; keyboard names
        // are shown raw.
        interactController.text = ControllerButtonTranslator.TranslateButton(InputManager.GetAxisConfiguration("Windows_Gamepad", "Interact").positive.ToString());
        interactKeyboard.text = InputManager.GetAxisConfiguration("KeyboardAndMouse", "Interact").positive.ToString();
                                                                                                         
        keybindingsOptions.SetJumpKey("Windows_Gamepad", InputManager.GetAxisConfiguration("Windows_Gamepad", "Jump").positive.ToString());
        keybindingsOptions.SetJumpKey("KeyboardAndMouse", InputManager.GetAxisConfiguration("KeyboardAndMouse", "Jump").positive.ToString());
        jumpController.text = ControllerButtonTranslator.TranslateButton(InputManager.GetAxisConfiguration("Windows_Gamepad", "Jump").positive.ToString());
        jumpKeyboard.text = InputManager.GetAxisConfiguration("KeyboardAndMouse", "Jump").positive.ToString();
                                                                                                         
        keybindingsOptions.SetCrouchKey("Windows_Gamepad", InputManager.GetAxisConfiguration("Windows_Gamepad", "Crouch").positive.ToString());
        keybindingsOptions.SetCrouchKey("KeyboardAndMouse", InputManager.GetAxisConfiguration("KeyboardAndMouse", "Crouch").positive.ToString());
        crouchController.text = ControllerButtonTranslator.TranslateButton(InputManager.GetAxisConfiguration("Windows_Gamepad", "Crouch").positive.ToString());
        crouchKeyboard.text = InputManager.GetAxisConfiguration("KeyboardAndMouse", "Crouch").positive.ToString();

        keybindingsOptions.SetPushToTalkKey("Windows_Gamepad", InputManager.GetAxisConfiguration("Windows_Gamepad", "Push-To-Talk").positive.ToString());
        keybindingsOptions.SetPushToTalkKey("KeyboardAndMouse", InputManager.GetAxisConfiguration("KeyboardAndMouse", "Push-To-Talk").positive.ToString());
        pushToTalkController.text = ControllerButtonTranslator.TranslateButton(InputManager.GetAxisConfiguration("Windows_Gamepad", "Push-To-Talk").positive.ToString());
        pushToTalkKeyboard.text = InputManager.GetAxisConfiguration("KeyboardAndMouse", "Push-To-Talk").positive.ToString();
    }

    /// <summary>
    /// It resets all Keybindings to their default KeyCode pairing. 
    ///
    /// Then it sets all <see cref="InputManager"/> Keybindings from the model
    /// and then it updates all <see cref="Text"/> elements.
    /// </summary>
    public void ResetToDefault()
    {
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        // Resets the model first, then applies it to InputManager, then reads it back for the
        // labels; the order matters.
        keybindingsOptions.ResetAllKeybindings();
        keybindingsOptions.SetKeybindingsFromModel();
        LoadFromModel();
    }
}
