/*
 * Extends the base starting slab: when a player steps on an unused slab, it first asks the linked
 * door, if one is set, to lock, and then hands the entry to the base class.
 */
using UnityEngine;
using UnityEngine.Events;

public class DungeonStartingSlabView : PuzzleStartingSlabView {

    public DoorView door;

    public override void OnTriggerEnter(Collider collider) {

        if (!slabUsed && collider.gameObject.tag == "Player") {
            //lock door

            if (door != null) {
                EventManager.TriggerEvent("INTERACTION_DOOR_LOCK", new object[] { door.photonView.viewID, true });
            }
        }
        base.OnTriggerEnter(collider);
    }
}
