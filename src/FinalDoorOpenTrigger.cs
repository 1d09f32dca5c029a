/*
 * Keeps the final drop gate open while any player stands inside. Each entry or exit updates a
 * player count, then sends the open event if the count is positive and the gate is shut, or the
 * close event if the count is zero and the gate is open.
 */
using UnityEngine;

public class FinalDoorOpenTrigger : MonoBehaviour
{
    public DropGateView finalGateToOpen;

    private int playersInTrigger;

    private void OnTriggerEnter(Collider collider) {
        if(collider.gameObject.tag == "Player") {
            playersInTrigger++;
        }

        if (playersInTrigger > 0 && !finalGateToOpen.isOpen) {
            EventManager.TriggerEvent("DUNGEON_PUZZLE_DROP_GATE_OPEN", new object[] { finalGateToOpen.photonView.viewID });
        }
    }

    private void OnTriggerExit(Collider collider) {
        if (collider.gameObject.tag == "Player") {
            playersInTrigger--;
        }

        if (playersInTrigger <= 0 && finalGateToOpen.isOpen) {
            EventManager.TriggerEvent("DUNGEON_PUZZLE_DROP_GATE_CLOSE", new object[] { finalGateToOpen.photonView.viewID, true});
        }
    }
}
