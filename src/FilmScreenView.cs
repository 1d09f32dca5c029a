/*
 * Plays a VideoPlayer clip, assigning vc first when the player has no clip, or stops it; when
 * OnMovieEnded receives this player, it raises the stop-projector event.
 */
using UnityEngine;
using UnityEngine.Video;

public class FilmScreenView : MonoBehaviour {

    public VideoPlayer vp;
    public VideoClip vc;

    void Start () {
    }

    void OnDestroy () {
    }

    void OnFilmScreenPlay (object[] arg0) {
        PlayMovie ();
    }

    void OnFilmScreenStop (object[] arg0) {
        StopMovie ();
    }

    void StopMovie () {
        vp.Stop ();
    }

    void PlayMovie () {
        if (vp.clip == null) {
            vp.clip = vc;
        }
        vp.Play ();
    }

    void OnMovieEnded (VideoPlayer source) {
        // End notices from any other VideoPlayer are ignored.
        if (vp == source) {
            EventManager.TriggerEvent ("CHESS_PUZZLE_STOP_FILM_PROJECTOR");
        }
    }
}
