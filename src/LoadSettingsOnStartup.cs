/*
 * Applies saved input and graphics settings shortly after the scene starts. A call delayed by 0.2
 * seconds first broadcasts the options model to input listeners, then copies each graphics option
 * from its model onto the screen and quality settings.
 */
using UnityEngine;

public class LoadSettingsOnStartup : MonoBehaviour
{
    void Start()
    {
        Invoke("LoadRequiredSettings", 0.2f);
    }

    void LoadRequiredSettings()
    {
        LoadInputSettings();
        LoadGraphicsSettings();
    }

    void LoadInputSettings()
    {
        OptionsModel optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        EventManager.TriggerEvent("optionsUpdateInputProperties", new object[] { optionsModel });
    }

    void LoadGraphicsSettings()
    {
        GraphicsModel graphicsModel = ModelManager.instance.GetModel("GraphicsOptionsModel") as GraphicsModel;
        Screen.fullScreen = graphicsModel.GetFullscreenMode();
        QualitySettings.maxQueuedFrames = graphicsModel.GetMaxQueuedFrames() ? 1 : 2;
        // Set before the per-option values below, so the level's defaults don't overwrite them.
        QualitySettings.SetQualityLevel(graphicsModel.GetQualityLevel(), false);
        QualitySettings.masterTextureLimit = graphicsModel.GetTextureResolution();
        QualitySettings.vSyncCount = graphicsModel.GetVSync() ? 1 : 0;
        QualitySettings.anisotropicFiltering = graphicsModel.GetAnisotropicFiltering() ? AnisotropicFiltering.Enable : AnisotropicFiltering.Disable;
        // The stored index 0 to 3 picks a sample count, so 2 gives 4x; any other index throws.
        QualitySettings.antiAliasing = new int[] { 0, 2, 4, 8 }[graphicsModel.GetAntiAliasing()];

        // Mode 0 means all shadows, 1 hard only and 2 none; any other value leaves the current
        // shadow setting.
        if (graphicsModel.GetShadowMode() == 2)
        {
            QualitySettings.shadows = ShadowQuality.Disable;
        }
        else if (graphicsModel.GetShadowMode() == 1)
        {
            QualitySettings.shadows = ShadowQuality.HardOnly;
        }
        else if (graphicsModel.GetShadowMode() == 0)
        {
            QualitySettings.shadows = ShadowQuality.All;
        }
    }
}
