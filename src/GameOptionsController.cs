/*
 * Connects the game options panel to the shared OptionsModel. Start fetches the model and loads
 * sliders, toggles and labels from it. The two sensitivity handlers store the value and broadcast
 * the whole model on optionsUpdateInputProperties, which InputPropertyManager applies to the input
 * axes. The field-of-view handler broadcasts only the number. The toggle handlers only write the
 * model. ResetToDefault writes defaults, saves, then reloads the controls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class GameOptionsController : MonoBehaviour
{
	public Slider mouseSensitivitySlider;
	public Slider controllerSensitivitySlider;
	public Slider fieldOfViewSlider;
	public Toggle mouseInvertedToggle;
	public Toggle controllerInvertedToggle;
	public Toggle crouchToggle;
	public Text mouseSensitivityValueText;
	public Text controllerSensitivityValueText;
	public Text fieldOfViewSensitivityValueText;
	private OptionsModel gameOptions;
	private EventSystem eventSystem;
	private void Start()
	{
		eventSystem = FindObjectOfType<EventSystem>();
		gameOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
		LoadFromModel();
	}

    /// <summary>
    /// The gamepad listener is registered only while the panel is enabled. OnDisable removes it.
    /// </summary>
    private void OnEnable()
    {
        EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }

    private void OnDisable()
    {
        EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }

    /// <summary>
    /// Moves UI focus to the first control so that a gamepad can navigate the panel.
    /// </summary>
    private void OnGamepadEnabled(object[] arg0)
    {
        eventSystem.SetSelectedGameObject(mouseSensitivitySlider.gameObject);
    }

    public void OnMouseSensitivityChanged()
	{
		gameOptions.SetMouseSensitivity(mouseSensitivitySlider.value);
		// The label is the slider value ×10 with no decimals. For example, 0.5 shows "5".
		mouseSensitivityValueText.text = (mouseSensitivitySlider.value * 10f).ToString("F0");
		EventManager.TriggerEvent("optionsUpdateInputProperties", gameOptions);
	}
	public void OnControllerSensitivityChanged()
	{
		gameOptions.SetControllerSensitivity(controllerSensitivitySlider.value);
		// The label is shown unformatted here, whereas LoadFromModel formats it with "F0".
		controllerSensitivityValueText.text = controllerSensitivitySlider.value.ToString();
		EventManager.TriggerEvent("optionsUpdateInputProperties", gameOptions);
	}
	public void OnFieldOfViewChanged()
	{
		gameOptions.SetFieldOfView(fieldOfViewSlider.value);
		fieldOfViewSensitivityValueText.text = fieldOfViewSlider.value.ToString();
		EventManager.TriggerEvent("optionsFieldOfViewChanged", fieldOfViewSlider.value);
	}
	/// <summary>
	/// No event is raised here. InputPropertyManager reads the invert flags from the model the next
	/// time optionsUpdateInputProperties fires.
	/// </summary>
	public void OnMouseInvertedChanged()
	{
		gameOptions.SetMouseYInverted(mouseInvertedToggle.isOn);
	}
	public void OnControllerInvertedChanged()
	{
		gameOptions.SetControllerYInverted(controllerInvertedToggle.isOn);
	}
	public void OnToggleCrouchChanged()
	{
		gameOptions.SetHoldToCrouch(crouchToggle.isOn);
	}
	/// <summary>
	/// Defaults: mouse 0.5 (label "5"), controller 5, field of view 75, no inversion,
	/// hold-to-crouch off.
	/// </summary>
	public void ResetToDefault()
	{
		MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
		gameOptions.SetMouseSensitivity(0.5f);
		gameOptions.SetControllerSensitivity(5f);
		gameOptions.SetFieldOfView(75f);
		gameOptions.SetMouseYInverted(false);
		gameOptions.SetControllerYInverted(false);
		gameOptions.SetHoldToCrouch(false);
		// Saves first so that LoadFromModel reads back the persisted defaults.
		ModelManager.instance.SaveData();
		LoadFromModel();
	}
	private void LoadFromModel()
	{
		mouseSensitivitySlider.value = gameOptions.GetMouseSensitivity();
		controllerSensitivitySlider.value = gameOptions.GetControllerSensitivity();
		fieldOfViewSlider.value = gameOptions.GetFieldOfView();
		mouseInvertedToggle.isOn = gameOptions.GetMouseYInverted();
		controllerInvertedToggle.isOn = gameOptions.GetControllerYInverted();
		crouchToggle.isOn = gameOptions.GetHoldToCrouch();
		mouseSensitivityValueText.text = (gameOptions.GetMouseSensitivity() * 10f).ToString("F0");
		controllerSensitivityValueText.text = gameOptions.GetControllerSensitivity().ToString("F0");
		fieldOfViewSensitivityValueText.text = gameOptions.GetFieldOfView().ToString("F0");
	}
}
