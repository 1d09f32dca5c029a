/*
 * Drives a vignette that grows over a given time and fades when removed, using repeating calls
 * started by method name. EnableEffect and RemoveEffect each cancel the other's repetition, and
 * reaching full intensity raises the drowned event.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(VignetteAndChromaticAberration))]
public class WaterEffect : MonoBehaviour
{
    public float stepInterval = 0.5f;
    public float timeBeforeDrowning;

    private float vignetteStep;
    private VignetteAndChromaticAberration vignette;

    private void Start()
    {
        vignette = GetComponent<VignetteAndChromaticAberration>();
        vignette.intensity = 0.0f;
    }

    /// <summary>
    /// Enables Vignette effect
    /// </summary>
    public void EnableEffect(float seconds)
    {
        vignette.blur = 1.0f;
        // With stepInterval 0.5 and seconds 10, the step is 0.05 per call, so about 20 calls reach
        // 1.0. Passing 0 seconds makes the step infinite, so the first call raises the drowned
        // event.
        vignetteStep = stepInterval / seconds;
        this.CancelInvoke("DecreaseVignette");
        this.InvokeRepeating("IncreaseVignette", stepInterval, stepInterval);
    }

    /// <summary>
    /// Disabels Vignette effect
    /// </summary>
    public void RemoveEffect()
    {
        vignette.blur = 0.0f;
        this.CancelInvoke("IncreaseVignette");
        this.InvokeRepeating("DecreaseVignette", stepInterval, stepInterval);
    }

    /// <summary>
    /// Increase Vignette
    /// </summary>
    public void IncreaseVignette()
    {
        // Intensity stops just below 1.0. Cancelling the repetition makes the event fire once per
        // EnableEffect.
        if (vignette.intensity + vignetteStep >= 1.0f)
        {
            this.CancelInvoke("IncreaseVignette");
            EventManager.TriggerEvent("WaterPuzzlePLAYER_DROWNED");
            return;
        }
        vignette.intensity += vignetteStep;
    }

    /// <summary>
    /// Decrease Vignette
    /// </summary>
    public void DecreaseVignette()
    {
        if (vignette.intensity <= 0.0f)
        {
            this.CancelInvoke("DecreaseVignette");
            return;
        }
        // Fades four times faster than it grew, and is clamped so it never goes below zero.
        vignette.intensity = Mathf.Max(vignette.intensity - vignetteStep * 4, 0.0f);
    }
}
