/*
 * When a player enters while the slab is unused, asks for doorToClose to be locked by its view ID,
 * then hands the collision to the base slab logic.
 */
using UnityEngine;
public class PuzzleSpikesSlabView : PuzzleStartingSlabView
{

    public DoorView doorToClose;
    public override void OnTriggerEnter(Collider collider)
    {

        if (!slabUsed && collider.gameObject.tag == "Player" && doorToClose != null)
        {
            EventManager.TriggerEvent("INTERACTION_DOOR_LOCK", doorToClose.photonView.viewID, true);
        }
        base.OnTriggerEnter(collider);
    }
}
