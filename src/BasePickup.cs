using UnityEngine;

/// <summary>
/// Interactions are sent as RPCs, so a PhotonView is required.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public abstract class BasePickup : Photon.MonoBehaviour, IInteractable
{
     public string useIndicator;
     public float interactionDistance;

     protected bool pickedUp;
     protected bool isInteractable = true;
     public Vector3 originalPosition;
     public Quaternion originalRotation;
     public Vector3 originalScale;

     protected abstract void OnPickedUp();

     public abstract void OnItemDropped();

     public abstract void OnPointedAt();

     public abstract void OnPointedAtLeave();

     public bool isPickedUp()
     {
          return this.pickedUp;
     }

     public void PlacePickup()
     {
          this.pickedUp = false;
     }

     public void SetPickedUp(bool pickedUp)
     {
          this.pickedUp = pickedUp;
          this.OnPickedUp();
     }

     public string GetUseIndicator()
     {
          return this.useIndicator;
     }

     public float GetInteractDistance()
     {
          return this.interactionDistance;
     }

     public virtual void OnInteraction(int playerViewId)
     {
          // Sent to every client including this one, so each copy runs the pickup logic.
          photonView.RPC("OnInteractionRPC", PhotonTargets.All, playerViewId);

     }

     [PunRPC]
     protected virtual void OnInteractionRPC(int playerViewId)
     {
          // An item already held ignores further interactions, so a second player cannot take it.
          if (pickedUp)
          {
               return;
          }
          this.originalPosition = transform.localPosition;
          this.originalRotation = transform.localRotation;
          // Position and rotation are stored local, but scale is stored as world scale.
          this.originalScale = transform.lossyScale;
          this.SetPickedUp(true);
          // The view id must belong to an object with a PlayerController.
          PhotonView.Find(playerViewId).gameObject.GetComponent<PlayerController>().PickupItem(this);
     }

     public bool IsInteractable()
     {
          return this.isInteractable;
     }
}
