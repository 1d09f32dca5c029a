using UnityEngine;

/// <summary>
/// A slot that accepts one pickup type. Subclasses decide when to snap, cancel or confirm, and
/// react in OnItemPlaced.
/// </summary>
public abstract class BaseSnapLocation : MonoBehaviour
{
     public PickupTypes requestedSnapType;
     protected BasePickup currentSnappedPickup;

     void Start()
     {
          EventManager.StartListening(InteractionEventTypes.SNAP_ITEM_PLACE_CONFIRMED, OnItemConfirmedAndPlaced);
          EventManager.StartListening(InteractionEventTypes.ITEM_PICKEDUP, OnItemPickedUp);
          this.RegisterListeners();
     }

     protected abstract void RegisterListeners();

     void OnDestroy()
     {
          EventManager.StopListening(InteractionEventTypes.SNAP_ITEM_PLACE_CONFIRMED, OnItemConfirmedAndPlaced);
          EventManager.StopListening(InteractionEventTypes.ITEM_PICKEDUP, OnItemPickedUp);
          this.RemoveListeners();
     }

     protected abstract void RemoveListeners();

     public bool CheckSnap(BasePickup pickup)
     {
          // Only HIEROGLYPH_SLAB and FILM_ROL are matched. Any other requestedSnapType accepts
          // nothing.
          if (requestedSnapType == PickupTypes.HIEROGLYPH_SLAB && pickup is HieroglyphSlabPickup)
          {
               return true;
          }
          if (requestedSnapType == PickupTypes.FILM_ROL && pickup is FilmRollPickUp)
          {
               return true;
          }
          return false;
     }

     private void OnItemPickedUp(object[] p)
     {
          BasePickup pickup = (BasePickup)p[0];
          // Frees the slot when its item is picked up again, so it can accept another.
          if (this.currentSnappedPickup == pickup)
          {
               this.currentSnappedPickup = null;
          }
     }

     protected void SnapItem()
     {
          // Only an empty slot plays the sound and raises the event.
          if (currentSnappedPickup == null)
          {
               OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.SNAP_SOUND, transform.position);
               EventManager.TriggerEvent(InteractionEventTypes.SNAP_ITEM_TO_POSITION, this);
          }
     }

     protected void CancelSnap()
     {
          EventManager.TriggerEvent(InteractionEventTypes.SNAP_ITEM_CANCELLED);
     }

     protected void ConfirmSnap()
     {
          // Same rule as SnapItem: an occupied slot cannot confirm a second item.
          if (currentSnappedPickup == null)
          {
               OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.SNAP_CONFIRMED_SOUND, transform.position);
               EventManager.TriggerEvent(InteractionEventTypes.SNAP_ITEM_CONFIRMED, this);
          }
     }

     protected abstract void OnItemPlaced();

     private void OnItemConfirmedAndPlaced(object[] args0)
     {
          // Every slot hears this event. The arguments are the pickup, then the target slot, and
          // PhotonView ids pick the one meant.
          BaseSnapLocation snapLocation = (BaseSnapLocation)args0[1];

          // Both this slot and the target need a PhotonView.
          if (this.GetComponent<PhotonView>().viewID == snapLocation.GetComponent<PhotonView>().viewID)
          {
               BasePickup pickup = (BasePickup)args0[0];
               this.currentSnappedPickup = pickup;
               // SetPickedUp(false) also calls the pickup's OnPickedUp.
               this.currentSnappedPickup.SetPickedUp(false);
               ((Component)args0[0]).GetComponent<Rigidbody>().detectCollisions = true;
               this.OnItemPlaced();
          }
     }
}
