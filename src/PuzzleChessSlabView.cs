/*
 * A chess-puzzle starting slab that locks doorToClose when a Player-tagged collider enters while
 * the slab is unused, then runs the base slab handling.
 */
using UnityEngine;

public class PuzzleChessSlabView : PuzzleStartingSlabView {

    public DoorView doorToClose;

    public override void OnTriggerEnter (Collider collider) {
        if (!slabUsed && collider.gameObject.tag == "Player") {
            if (doorToClose != null) {
                EventManager.TriggerEvent ("INTERACTION_DOOR_LOCK", doorToClose.photonView.viewID, true);
            }
        }
        // The base handling runs for every collider, after any lock.
        base.OnTriggerEnter (collider);
    }
}
