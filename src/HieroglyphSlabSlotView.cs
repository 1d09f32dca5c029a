/*
 * A snap spot for hieroglyph slabs. Pointing at an empty slot starts a snap, looking away cancels
 * it, and interacting confirms it. The confirmed snap then writes this slot into the slab and
 * tells the puzzle controller. The snapped slab is cleared when it is picked up again or when the
 * reset event fires.
 */
using UnityEngine;

public class HieroglyphSlabSlotView : BaseSnapLocation, IInteractable
{
    public enum Slot
    {
        /// <summary>
        /// ONE, TWO and THREE cast to 0, 1 and 2, the indexes of HieroglyphSolutionModel's
        /// three-entry arrays, so they must stay first and in this order.
        /// </summary>
        ONE,
        TWO,
        THREE,
        EMPTY
    }

    public Slot slot = Slot.EMPTY;

    public string useIndicator = "Place slab";

    public float interactionDistance = 2.0f;

    protected override void RegisterListeners()
    {
        requestedSnapType = PickupTypes.HIEROGLYPH_SLAB;

        EventManager.StartListening("INTERACTION_ITEM_PICKEDUP", OnItemPickedUp);
        EventManager.StartListening("HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS", OnReset);
    }

    protected override void RemoveListeners()
    {
        EventManager.StopListening("INTERACTION_ITEM_PICKEDUP", OnItemPickedUp);
        EventManager.StopListening("HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS", OnReset);
    }

    public bool SlotIsTaken()
    {
        return currentSnappedPickup != null ? true : false;
    }

    public HieroglyphSlabModel GetSlabModel()
    {
        // Only valid when SlotIsTaken is true, since it reads the snapped pickup.
        return currentSnappedPickup.GetComponent<HieroglyphSlabModel>();
    }

    private void OnReset(object[] arg0)
    {
        currentSnappedPickup = null;
    }

    private void OnItemPickedUp(object[] item)
    {
        BasePickup pickup = (BasePickup)item[0];

        if (pickup != null)
        {
            // Only picking up the slab snapped here empties this slot.
            if (pickup == currentSnappedPickup)
            {
                OnReset(null);
            }
        }
    }

    //Interaction

    public void OnPointedAt()
    {
        // An occupied slot starts no new snap.
        if (currentSnappedPickup == null)
        {
            SnapItem();
        }
    }

    public void OnPointedAtLeave()
    {
        CancelSnap();
    }

    public void OnInteraction(int playerPhotonId)
    {
        ConfirmSnap();
    }

    protected override void OnItemPlaced()
    {
        // The slot is written before the event, since the solution model stores the slab by this
        // value.
        currentSnappedPickup.GetComponent<HieroglyphSlabModel>().placedInSlot = this.slot;

        EventManager.TriggerEvent("HIEROGLYPH_PUZZLE_HIEROGLYPH_SLAB_PLACED_IN_SLOT", currentSnappedPickup.GetComponent<HieroglyphSlabModel>());
    }

    public string GetUseIndicator()
    {
        return useIndicator;
    }

    public float GetInteractDistance()
    {
        return interactionDistance;
    }

    public bool IsInteractable()
    {
        if (currentSnappedPickup == null)
        {
            return true;

        }
        else
        {
            return false;
        }
    }
}
