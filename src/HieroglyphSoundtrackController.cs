/*
 * Soundtrack controller for the hieroglyph puzzle, with no event listeners of its own.
 */
using UnityEngine;

public class HieroglyphSoundtrackController : BaseSoundtrackController
{
    protected override void RegisterListeners()
    {
        //not needed
    }

    protected override void RemoveListeners()
    {
    }
}
