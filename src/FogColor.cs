/*
 * Sets a fixed fog color at start, then copies the public fogColor into render settings every
 * frame.
 */
using UnityEngine;

public class FogColor : MonoBehaviour
{
    public Color fogColor;

    #region MonoBehaviour Overrides
    private void Start()
    {
        RenderSettings.fogColor = new Color(0.13f, 0.15f, 0.38f, 1.0f);
    }

    private void Update()
    {
        RenderSettings.fogColor = fogColor;
    }
    #endregion
}
