/*
 * Marks a slab by the ID that solutions compare and records the slot it sits in. That slot goes
 * back to EMPTY on the shared reset event or on ResetSingleSlab.
 */
using UnityEngine;

public class HieroglyphSlabModel : MonoBehaviour
{
    public uint ID;

    public HieroglyphSlabSlotView.Slot placedInSlot = HieroglyphSlabSlotView.Slot.EMPTY;

    private void Start()
    {
        EventManager.StartListening("HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS", OnReset);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS", OnReset);
    }

    public void ResetSingleSlab()
    {
        OnReset(null);
    }

    private void OnReset(object[] arg0)
    {
        placedInSlot = HieroglyphSlabSlotView.Slot.EMPTY;
    }
}
