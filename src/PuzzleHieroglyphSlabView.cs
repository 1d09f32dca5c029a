/*
 * A start slab that also locks its door. The first player to enter raises INTERACTION_DOOR_LOCK,
 * and the base class then raises the start event.
 */
using UnityEngine;

public class PuzzleHieroglyphSlabView : PuzzleStartingSlabView
{
    public DoorView door;
    public override void OnTriggerEnter(Collider collider)
    {
        // This check runs before the base sets slabUsed, so the door locks only once.
        if (slabUsed == false && collider.gameObject.tag == "Player")
        {
            if (door != null)
            {
                EventManager.TriggerEvent("INTERACTION_DOOR_LOCK", door.photonView.viewID, true);
            }
        }

        base.OnTriggerEnter(collider);
    }
}
