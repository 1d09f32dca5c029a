/*
 * Fires the end-of-dungeon event only the first time a Player-tagged collider enters, then asks
 * for that player's snow particles to be set to zero intensity and switched on.
 */
using UnityEngine;

public class DungeonEndPuzzleTrigger : MonoBehaviour {
    private bool triggered = false;

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player" && !triggered) {
            triggered = true;
            //puzzle completed
            EventManager.TriggerEvent("DUNGEON_PUZZLE_END_OF_DUNGEON_REACHED");
            // Both snow events carry the entering player's Photon owner id.
            EventManager.TriggerEvent("CHESS_PUZZLE_SET_SNOW_PARTICLE_INTENSITY", new object[] { 0.0f, other.gameObject.GetPhotonView().ownerId});
            EventManager.TriggerEvent("CHESS_PUZZLE_TOGGLE_SNOW_PARTICLES", new object[] { true, other.gameObject.GetPhotonView().ownerId });
        }
    }
}
