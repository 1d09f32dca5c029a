using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Sets effects on player camera when first level starts playing.
/// So that the player wont see if effects arent set up yet.
/// This is a fix for a bug when starting level, effects needs a few frame (a second) to be set up.
/// The script disables the effects shortly after start and enables them again when the game starts.
/// </summary>
public class EffectControllerDuringVideo : MonoBehaviour
{
    public ScreenSpaceAmbientOcclusion ssaoEffect;
    public Bloom bloomEffect;

    private GraphicsModel graphicsModel;

    private void Start()
    {
        EventManager.StartListening("gameGameStarted", EnableEffects);

        // Invoke finds the method by name, so renaming DisableEffectsDelay stops the call. If
        // gameGameStarted arrives within the first half second, EnableEffects cancels it.
        Invoke("DisableEffectsDelay", 0.5f);

        graphicsModel = ModelManager.instance.GetModel("GraphicsOptionsModel") as GraphicsModel;
    }

    private void DisableEffectsDelay()
    {
        DisableEffects();
    }

    private void OnDestroy()
    {
        EventManager.StopListening("gameGameStarted", EnableEffects);
    }

    /// <summary>
    /// Triggered on game start.
    /// </summary>
    /// <param name="arg0"></param>
    private void EnableEffects(object[] arg0)
    {
        CancelInvoke("DisableEffectsDelay");
        // Restores each effect to its stored graphics option rather than simply enabling it.
        ssaoEffect.enabled = graphicsModel.GetSSAO();
        bloomEffect.enabled = graphicsModel.GetBloom();
    }

    private void DisableEffects()
    {
        ssaoEffect.enabled = false;
        bloomEffect.enabled = false;
    }
}
