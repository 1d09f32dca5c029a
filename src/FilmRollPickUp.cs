/*
 * A pickup for the film roll that spins around its local X axis while the projector plays or
 * rewinds, and glows faintly while pointed at. Play sets a forward spin, rewind sets a reverse
 * spin, and the stop-rewind and stop-projector events end the spinning. When the roll is dropped,
 * its body becomes dynamic and it is non-interactable for resetTimeOnDrop seconds. After that it
 * turns kinematic again and FilmRollView moves it back to its starting transform.
 */
using UnityEngine;

public class FilmRollPickUp : BasePickup {
    public float resetTimeOnDrop = 2f;

    /// <summary>
    /// Renderer.material returns an instance for this renderer, so the emission changes below
    /// affect only this roll.
    /// </summary>
    Material material;

    private float rotateSpeed = 80f;
    private bool rotateFilm = false;
    private int rotateDirection = 1;

    void Start () {
        // Set in Start, so it replaces any inspector value.
        useIndicator = "Pickup";
        material = gameObject.GetComponent<MeshRenderer> ().material;
        EventManager.StartListening ("CHESS_PUZZLE_REWIND_FILM", OnRewindFilm);
        EventManager.StartListening ("CHESS_PUZZLE_STOP_REWIND", OnStopFilmRotation);
        EventManager.StartListening ("CHESS_PUZZLE_PLAY_FILM_PRESSED", OnPlayFilm);
        EventManager.StartListening ("CHESS_PUZZLE_STOP_FILM_PROJECTOR", OnStopFilmRotation);
    }

    private void OnDestroy () {
        EventManager.StopListening ("CHESS_PUZZLE_REWIND_FILM", OnRewindFilm);
        EventManager.StopListening ("CHESS_PUZZLE_STOP_REWIND", OnStopFilmRotation);
        EventManager.StopListening ("CHESS_PUZZLE_PLAY_FILM_PRESSED", OnPlayFilm);
        EventManager.StopListening ("CHESS_PUZZLE_STOP_FILM_PROJECTOR", OnStopFilmRotation);
    }

    void OnStopFilmRotation (object[] arg0) {
        rotateFilm = false;
    }

    void OnRewindFilm (object[] arg0) {
        rotateDirection = -1;
        rotateFilm = true;
    }

    void OnPlayFilm (object[] arg0) {
        rotateDirection = 1;
        rotateFilm = true;
    }

    private void Update () {
        if (rotateFilm == false)
            return;
        // At 80 degrees per second and 60 fps this is about 1.33 degrees per frame, negative while
        // rewinding.
        transform.Rotate (rotateSpeed * rotateDirection * Time.deltaTime, 0, 0, Space.Self);
    }

    public override void OnItemDropped () {
        GetComponent<Rigidbody> ().isKinematic = false;
        isInteractable = false;
        // Invoke looks the method up by its name string, so renaming ResetFilmRoll would silently
        // stop the reset.
        Invoke ("ResetFilmRoll", resetTimeOnDrop);
    }

    private void ResetFilmRoll () {
        isInteractable = true;
        GetComponent<Rigidbody> ().isKinematic = true;
        // Requires a FilmRollView on the same GameObject.
        GetComponent<FilmRollView> ().ResetFilmRoll ();
    }

    public override void OnPointedAt () {
        // A dim grey emission marks the pointed-at roll, and leaving sets it back to black.
        material.SetColor ("_EmissionColor", new Color (.075f, .075f, .075f));
    }

    public override void OnPointedAtLeave () {
        material.SetColor ("_EmissionColor", new Color (0f, 0f, 0f));
    }

    public override void OnInteraction (int playerPhotonId) {
        base.OnInteraction (playerPhotonId);
    }

    protected override void OnPickedUp () {
        OneShotAudioManager.instance.PlaySound (SoundEffectTypes.instance.PICKUP_ITEM, transform.position);
    }
}
