/*
 * Acts as a one-use starting slab for a puzzle and stays inert until the walkie-talkie pickup
 * event has been heard. The first player to step on it after that raises the start-puzzle event
 * with the puzzle type and the player object, and a carving sound plays at the slab.
 */
using UnityEngine;

public class EyeStartingSlabView : MonoBehaviour {

    public PuzzleTypes puzzle;

    private bool slabUsed = false;
    private bool walkieTalkiePickup = false;


    private void Start() {
        EventManager.StartListening("playerWalkieTalkiePickup", WalkieTalkiePickedUp);
    }
    private void OnDestroy() {
        EventManager.StopListening("playerWalkieTalkiePickup", WalkieTalkiePickedUp);
    }

    private void WalkieTalkiePickedUp(object[] arg0) {
        walkieTalkiePickup = true;
    }

    private void OnTriggerEnter(Collider collider) {
        if (!walkieTalkiePickup) {
            return;
        }

        if (!slabUsed && collider.gameObject.tag == "Player") {
            slabUsed = true;
            EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_STEPPED_ON_START_PUZZLE_SLAB", new object[] { puzzle, collider.gameObject });
            OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.STONE_CARVING, this.transform.position);

        }
    }
}
