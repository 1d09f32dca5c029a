/*
 * Stores the slab's parent and transform when it starts. It restores them when the reset event
 * fires or ResetSingleSlab is called, putting a moved slab back where it began.
 */
using UnityEngine;

public class HieroglyphSlabView : MonoBehaviour
{
    private Vector3 originalPosition;
    private Quaternion originalRotation;
    private Transform originalParent;
    private Vector3 originalScale;

    private void Start()
    {
        originalPosition = transform.position;
        originalRotation = transform.rotation;
        originalParent = transform.parent;
        originalScale = transform.localScale;

        EventManager.StartListening("HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS", OnReset);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS", OnReset);
    }

    public void ResetSingleSlab()
    {
        OnReset(null);
    }

    private void OnReset(object[] arg0)
    {
        // The parent is restored before the world position and rotation, and the local scale is
        // set under the original parent.
        transform.parent = originalParent;
        transform.position = originalPosition;
        transform.rotation = originalRotation;
        transform.localScale = originalScale;
    }
}
