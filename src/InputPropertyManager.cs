/*
 * Applies the look settings from OptionsModel to the TeamUtility input axes when
 * optionsUpdateInputProperties fires. The first event argument must be the OptionsModel, as
 * GameOptionsController sends it. Mouse sensitivity and mouse invert go to both look axes of
 * "KeyboardAndMouse". Controller sensitivity and invert go to "Windows_Gamepad".
 */
using TeamUtility.IO;
using UnityEngine;
public class InputPropertyManager : MonoBehaviour
{
	private void Start()
	{
		EventManager.StartListening("optionsUpdateInputProperties", UpdateInputProperties);
	}
	private void OnDestroy()
	{
		EventManager.StopListening("optionsUpdateInputProperties", UpdateInputProperties);
	}
	private void UpdateInputProperties(object[] optionModel)
	{
		// If the argument is not an OptionsModel, the as-cast yields null and the next line
		// throws.
		OptionsModel optionsModel = optionModel[0] as OptionsModel;
		InputManager.GetAxisConfiguration("KeyboardAndMouse", "LookHorizontal").sensitivity = optionsModel.GetMouseSensitivity();
		AxisConfiguration mouseLookVertical = InputManager.GetAxisConfiguration("KeyboardAndMouse", "LookVertical");
		mouseLookVertical.sensitivity = optionsModel.GetMouseSensitivity();
		mouseLookVertical.invert = optionsModel.GetMouseYInverted();
		InputManager.GetAxisConfiguration("Windows_Gamepad", "LookHorizontal").sensitivity = optionsModel.GetControllerSensitivity();
		AxisConfiguration gamepadLookVertical = InputManager.GetAxisConfiguration("Windows_Gamepad", "LookVertical");
		gamepadLookVertical.sensitivity = optionsModel.GetControllerSensitivity();
		// The stored controller flag is applied negated: stored true sets invert false, and stored
		// false sets invert true.
		if (optionsModel.GetControllerYInverted())
		{
			gamepadLookVertical.invert = false;
		}
		else
		{
			gamepadLookVertical.invert = true;
		}
	}
}
