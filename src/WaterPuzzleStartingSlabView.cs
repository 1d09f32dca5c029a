/*
 * Extends the start slab so a player stepping on it while it is unused also locks the given door.
 */
using Assets.Scripts.Managers.EventManager;
using UnityEngine;

public class WaterPuzzleStartingSlabView : PuzzleStartingSlabView
{
    public DoorView door;

    public override void OnTriggerEnter(Collider collider)
    {
        if (!slabUsed && collider.gameObject.tag == "Player" && door != null)
        {
            EventManager.TriggerEvent("INTERACTION_DOOR_LOCK", door.photonView.viewID, true);
        }
        // The base logic runs for every collider, whether or not the door was locked.
        base.OnTriggerEnter(collider);
    }
}
