using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a film on a RawImage as a timed sequence of textures, then raises projector-stop.
/// </summary>
public class FilmScreenVideoView : MonoBehaviour {

    public RawImage videoScreen;
    public Texture2D[] imageSequence;
    public float fps;

    void Start () {
        EventManager.StartListening ("CHESS_PUZZLE_PLAY_FILM_PROJECTOR", StartPlayback);
        EventManager.StartListening ("CHESS_PUZZLE_STOP_FILM_PROJECTOR", StopPlayback);
        videoScreen.enabled = false;
    }

    private void OnDestroy () {
        EventManager.StopListening ("CHESS_PUZZLE_PLAY_FILM_PROJECTOR", StartPlayback);
        EventManager.StopListening ("CHESS_PUZZLE_STOP_FILM_PROJECTOR", StopPlayback);
    }

    void StartPlayback (object[] arg0) {
        // The screen being enabled shows that a sequence is already running.
        if (videoScreen.enabled) {
            return; //prevent spamming on play button caused by button display time being lost by rpc's
        }

        StartCoroutine ("PlayImageSequence");
    }

    IEnumerator PlayImageSequence () {
        videoScreen.enabled = true;
        // The per-frame wait is fps divided by 1000 seconds; with fps = 40, each frame waits 0.04
        // s.
        float frameTime = fps / 1000;
        for (int i = 0; i < imageSequence.Length; i++) {
            videoScreen.texture = imageSequence[i];
            yield return new WaitForSeconds (frameTime);
        }
        // Once the sequence ends on its own, the screen is hidden and stop is broadcast so the
        // reel stops spinning.
        videoScreen.enabled = false;
        EventManager.TriggerEvent ("CHESS_PUZZLE_STOP_FILM_PROJECTOR");
    }

    /// <summary>
    /// Halts the sequence and hides the screen, so a later play starts the film again.
    /// </summary>
    void StopPlayback (object[] arg0) {
        StopAllCoroutines ();
        videoScreen.enabled = false;
    }

}
