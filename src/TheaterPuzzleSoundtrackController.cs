/*
 * A soundtrack controller for the theater puzzle that registers and removes no event listeners.
 */
using UnityEngine;

public class TheaterPuzzleSoundtrackController : BaseSoundtrackController {

    protected override void RegisterListeners() {
        // nothing needed
    }

    protected override void RemoveListeners() {
        // nothing needed
    }
}
