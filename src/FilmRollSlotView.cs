/*
 * A snap location that accepts the film roll. Pointing at an empty slot starts a snap, looking
 * away cancels it and interacting confirms it, and confirming leads to the film-roll-placed event.
 * The slot counts as taken while a pickup is snapped and frees itself when that same pickup is
 * picked up again.
 */
using UnityEngine;

public class FilmRollSlotView : BaseSnapLocation, IInteractable {

    public string useIndicator = "Place Filmroll";
    public float interactionDistance = 2f;

    protected override void RegisterListeners () {
        // The accepted pickup type is set during registration, before any snap can run.
        requestedSnapType = PickupTypes.FILM_ROL;
        EventManager.StartListening ("INTERACTION_ITEM_PICKEDUP", OnItemPickedUp);
    }

    protected override void RemoveListeners () {
        EventManager.StopListening ("INTERACTION_ITEM_PICKEDUP", OnItemPickedUp);
    }

    public bool SlotIsTaken () {
        return currentSnappedPickup != null;
    }

    void OnReset (object[] arg0) {
        currentSnappedPickup = null;
    }

    private void OnItemPickedUp (object[] item) {
        BasePickup pickup = (BasePickup) item[0];
        // Only the pickup currently snapped here frees the slot; picking up any other item leaves
        // it taken.
        if (pickup != null && pickup == currentSnappedPickup) {
            OnReset (null);
        }
    }

    public void OnPointedAt () {
        if (currentSnappedPickup == null) {
            SnapItem ();
        }
    }

    public void OnPointedAtLeave () {
        CancelSnap ();
    }

    public void OnInteraction (int playerPhotonId) {
        ConfirmSnap ();
    }

    protected override void OnItemPlaced () {
        EventManager.TriggerEvent ("CHESS_PUZZLE_FILM_ROLL_PLACED");
    }

    public string GetUseIndicator () {
        return useIndicator;
    }

    public float GetInteractDistance () {
        return interactionDistance;
    }

    /// <summary>
    /// Interactable only while no pickup is snapped.
    /// </summary>
    public bool IsInteractable () {
        if (currentSnappedPickup == null) {
            return true;
        }
        return false;
    }
}
