using UnityEngine;

/// <summary>
/// This is used to load the Graphics Settings currently saved in the <see cref="GraphicsModel"/> because all
/// model instances need to persist over scene loads, but also need to have access to scene gameObjects
/// so they have to be in all scenes to set the right values. But they need to persist because they have to
/// carry the current GameObject settings with them to other scenes!
/// </summary>
public class SetGraphicsOptionsFromModel : MonoBehaviour
{
    private GraphicsModel graphicsModel;

    private void Start()
    {
        graphicsModel = ModelManager.instance.GetModel("GraphicsOptionsModel") as GraphicsModel;
        // Applies the saved graphics settings each time a scene containing this component starts.
        LoadGraphicsSettingsFromModel();
    }

    #region Load Settings
    private void LoadGraphicsSettingsFromModel()
    {
        // The quality level resets shadows and the other per-level values, so it comes first.
        SetQualityLevelFromModel();
        SetShadowQualityFromModel();
        SetFullscreenModeFromModel();
        SetMQFFromModel();
        SetTextureQualityFromModel();
        SetAntiAliasingFromModel();
        SetVsyncFromModel();
        SetAnisotropicFilteringFromModel();
    }
    #endregion

    #region Shadows
    private void SetShadowQualityFromModel()
    {
        // Mode 0 is all shadows, 1 hard only, 2 disabled; any other value leaves shadows
        // unchanged.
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
    #endregion

    #region Screen Settings
    private void SetFullscreenModeFromModel()
    {
        Screen.fullScreen = graphicsModel.GetFullscreenMode();
    }
    #endregion

    #region Graphics Settings
    private void SetMQFFromModel()
    {
        QualitySettings.maxQueuedFrames = graphicsModel.GetMaxQueuedFrames() ? 1 : 2;
    }

    private void SetQualityLevelFromModel()
    {
        QualitySettings.SetQualityLevel(graphicsModel.GetQualityLevel(), false);
    }

    private void SetTextureQualityFromModel()
    {
        QualitySettings.masterTextureLimit = graphicsModel.GetTextureResolution();
    }

    private void SetAntiAliasingFromModel()
    {
        // The model index maps to MSAA samples 0/2/4/8; a value outside 0 to 3 throws
        // IndexOutOfRangeException.
        QualitySettings.antiAliasing = new int[] { 0, 2, 4, 8 }[(graphicsModel.GetAntiAliasing())];
    }

    private void SetVsyncFromModel()
    {
        QualitySettings.vSyncCount = graphicsModel.GetVSync() ? 1 : 0;
    }

    private void SetAnisotropicFilteringFromModel()
    {
        QualitySettings.anisotropicFiltering = graphicsModel.GetAnisotropicFiltering() ? AnisotropicFiltering.Enable : AnisotropicFiltering.Disable;
    }
    #endregion
}
