/*
 * Raises the dungeon's in-range or out-of-range event when a collider tagged "DungeonMap" enters
 * or leaves this trigger.
 */
using UnityEngine;

public class ChandelierModelView : MonoBehaviour {

    private void OnTriggerEnter (Collider collider) {
        if (collider.tag == "DungeonMap") {
            EventManager.TriggerEvent (DungeonEventTypes.CHANDELIER_IN_RANGE_OF_MAP);
        }
    }

    private void OnTriggerExit (Collider collider) {
        if (collider.tag == "DungeonMap") {
            EventManager.TriggerEvent (DungeonEventTypes.CHANDELIER_OUT_RANGE_OF_MAP);
        }
    }
}
