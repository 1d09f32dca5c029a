/*
 * Records the film roll's parent, world position, rotation and local scale at Start and restores
 * them on reset, either through ResetFilmRoll or on the hieroglyph slab reset event.
 */
using UnityEngine;

public class FilmRollView : MonoBehaviour {

    private Vector3 originalPosition;
    private Quaternion originalRotation;
    private Transform originalParent;
    private Vector3 originalScale;

    void Start () {
        originalPosition = transform.position;
        originalRotation = transform.rotation;
        originalParent = transform.parent;
        originalScale = transform.localScale;

        EventManager.StartListening ("HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS", OnReset);
    }

    void OnDestroy () {
        EventManager.StopListening ("HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS", OnReset);
    }

    public void ResetFilmRoll () {
        OnReset (null);
    }

    void OnReset (object[] arg0) {
        // The parent is restored first, so the world position and rotation set next are final, and
        // the local scale is again relative to the original parent.
        transform.parent = originalParent;
        transform.position = originalPosition;
        transform.rotation = originalRotation;
        transform.localScale = originalScale;
    }
}
