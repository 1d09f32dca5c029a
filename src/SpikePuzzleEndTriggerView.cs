/*
 * On the first player entry, reports the spike puzzle as solved on this client and sends an RPC to
 * all clients. Only the master client then sends an unlock event for each door in doorsToOpen.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class SpikePuzzleEndTriggerView : MonoBehaviour {

    public DoorView[] doorsToOpen;
    /// <summary>
    /// Local to this instance, so each client fires at most once for its own entries.
    /// </summary>
    private bool triggered;

	void OnTriggerEnter(Collider other) {
        if(!triggered && other.gameObject.tag == "Player") {
            triggered = true;
            EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE" ,PuzzleTypes.SPIKES);
            GetComponent<PhotonView>().RPC("SpikePuzzleUnlockDoors", PhotonTargets.All);
        }
	}

    [PunRPC]
    void SpikePuzzleUnlockDoors() {
        
        if(!PhotonNetwork.isMasterClient) {
            return;
        }                

        foreach(DoorView door in doorsToOpen) {
            EventManager.TriggerEvent("INTERACTION_DOOR_UNLOCK", door.photonView.viewID, true);
        }
    }
}
