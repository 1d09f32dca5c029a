using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class PuppetEffect : MonoBehaviour
{
    private Vector3 puppetPosition;
    private bool effectEnabled;
    private float distanceMod;
    private VignetteAndChromaticAberration vignette;

    private void Start()
    {
        vignette = GetComponent<VignetteAndChromaticAberration>();
        vignette.intensity = 0.0f;
    }

    /// <summary>
    /// When enabled, effect starts and starts to fade in strenght.
    /// Effect fades in with player distance.
    /// </summary>
    /// <param name="enable">True if enabling effect</param>
    /// <param name="puppetPos">Position of puppet whos effect it is</param>
    /// <param name="puppetEffectRange">Distance effect reaches</param>
    public void ToggleEffect(bool enable, Vector3 puppetPos, float puppetEffectRange)
    {
        effectEnabled = enable;
        this.puppetPosition = puppetPos;
        // Range must be non-zero. Intensity is 1.5 minus distance over range, capped at 1: with
        // range 10, distance 15 gives 0, 10 gives 0.5, and 5 or less gives 1.
        distanceMod = 1 / puppetEffectRange;
        if (!effectEnabled)
            vignette.intensity = 0.0f;
    }

    private void Update()
    {
        if (effectEnabled)
        {
            vignette.intensity = Mathf.Min(1.0f, 1.5f - (distanceMod * Vector3.Distance(transform.position, puppetPosition)));
            if (vignette.intensity >= 1.0f)
            {
                // Clearing the flag first makes game over fire once per enable, and the vignette
                // stays at full intensity.
                effectEnabled = false;
                EventManager.TriggerEvent("gameGameOver", new object[] { false });
            }
        }
    }
}
