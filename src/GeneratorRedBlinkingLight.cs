using UnityEngine;

/// <summary>
/// Pulses red until the generator turns on, then stays green at full strength.
/// </summary>
public class GeneratorRedBlinkingLight : MonoBehaviour {

    private bool pulse;
    public Color redColor;
    public Color greenColor;
    public Light spotLight;
    public Light pointLight;
    public float maxIntensity;
    public float maxRange;

    void Start () {
        EventManager.StartListening ("CHESS_PUZZLE_GENERATOR_TURNED_ON", TurnLightGreen);
    }

    private void OnDestroy () {
        EventManager.StopListening ("CHESS_PUZZLE_GENERATOR_TURNED_ON", TurnLightGreen);
    }

    /// <summary>
    /// Set in Awake so the lights are red before any Start or turn-on event can run.
    /// </summary>
    void Awake () {
        spotLight.color = redColor;
        pointLight.color = redColor;
        pulse = true;

    }

    void Update () {

        if (pulse) {

            // Intensity runs from 0 up to maxIntensity and back; range sweeps 0 to maxRange much
            // more slowly.
            spotLight.intensity = Mathf.PingPong (Time.time * 50.0f, maxIntensity);
            pointLight.range = Mathf.PingPong (Time.time * 0.77f, maxRange);
        }

    }

    /// <summary>
    /// Stopping the pulse and fixing the values keeps Update from overwriting the green state.
    /// </summary>
    void TurnLightGreen (object[] arg0) {
        spotLight.color = greenColor;
        pointLight.color = greenColor;
        pulse = false;
        spotLight.intensity = maxIntensity;
        pointLight.range = maxRange;
    }

}
