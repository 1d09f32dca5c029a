/*
 * Keeps the ScreenOverlay intensity on this object in step with the brightness option: Start
 * applies the stored value, then each options event applies the new one.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraBrigthness : MonoBehaviour
{
    private void Start()
    {
        EventManager.StartListening("optionsBrightnessValueChanged", ChangeBrightness);
        optionModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        screenOverlay = GetComponent<ScreenOverlay>();
        screenOverlay.intensity = optionModel.GetBrightness();
    }

    private void OnDestroy()
    {
        EventManager.StopListening("optionsBrightnessValueChanged", ChangeBrightness);
    }

    #region Event methods
    private void ChangeBrightness(object[] value)
    {
        // The event's first argument must be a boxed float, or the unboxing cast throws.
        screenOverlay.intensity = (float)value[0];
    }
    #endregion

    #region Runtime variables
    private ScreenOverlay screenOverlay;
    private OptionsModel optionModel;
    #endregion
}
