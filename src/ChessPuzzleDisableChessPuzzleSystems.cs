/*
 * On the first Player-tagged collider to enter the trigger, raises events that lock a door and,
 * for that player's Photon owner, stop the snow and remove the frost.
 */
using UnityEngine;

public class ChessPuzzleDisableChessPuzzleSystems : MonoBehaviour {
	public DoorView doorToClose;
	bool triggered;

	void OnTriggerEnter(Collider other) {
		if(!triggered && other.gameObject.tag == "Player") {
			// Set first, so this trigger acts only once.
			triggered = true;
			// Close door
			EventManager.TriggerEvent("INTERACTION_DOOR_LOCK", new object[]{doorToClose.photonView.viewID, true});

			// Turn off the snow
			EventManager.TriggerEvent("CHESS_PUZZLE_TOGGLE_SNOW_PARTICLES", new object[]{false, other.gameObject.GetComponent<PhotonView>().ownerId});

			// Remove frost effect
			EventManager.TriggerEvent("playerRemoveCameraFrostEffect", new object[]{other.gameObject.GetComponent<PhotonView>().ownerId});
		}
	}
}
