/*
 * Holds the player's walkie talkie and shows or hides it on every client. The push-to-talk events
 * from PlayerInteraction become RPCs that toggle the walkie talkie's WalkieTalkieObject, and
 * INTERACTION_ITEM_PLACED empties the hand when the held item is placed in a slot.
 */
using Photon;
using UnityEngine;

public class PlayerLeftHand : Photon.PunBehaviour
{
    private WalkieTalkie pickup;

    private void Start()
    {
        EventManager.StartListening("INTERACTION_ITEM_PLACED", OnItemPlaced);
        EventManager.StartListening("playerWALKIE_TALKIE_OPEN", OnWalkieTalkieOpen);
        EventManager.StartListening("playerWALKIE_TALKIE_CLOSE", OnWalkieTalkieClose);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("INTERACTION_ITEM_PLACED", OnItemPlaced);
        EventManager.StopListening("playerWALKIE_TALKIE_OPEN", OnWalkieTalkieOpen);
        EventManager.StopListening("playerWALKIE_TALKIE_CLOSE", OnWalkieTalkieClose);
    }

    private void OnWalkieTalkieOpen(object[] arg0)
    {
        // The event's arguments are not read; holding a walkie talkie is the only condition for
        // sending the RPC.
        if (pickup != null)
        {
            photonView.RPC("OnWalkieOpenRPC", PhotonTargets.All);
        }
    }

    [PunRPC]
    public void OnWalkieOpenRPC()
    {
        pickup.WalkieTalkieObject.SetActive(true);
    }

    private void OnWalkieTalkieClose(object[] arg0)
    {
        if (pickup != null)
        {
            photonView.RPC("OnWalkieCloseRPC", PhotonTargets.All);
        }
    }

    [PunRPC]
    public void OnWalkieCloseRPC()
    {
        pickup.WalkieTalkieObject.SetActive(false);
    }

    private void OnItemPlaced(object[] p)
    {
        // Compares by reference, so the hand is emptied only when the placed object's BasePickup
        // is the held one.
        if (pickup == ((GameObject)p[0]).GetComponent<BasePickup>())
        {
            pickup = null;
        }
    }

    public bool HasPickup()
    {
        return pickup != null;
    }

    public BasePickup GetPickup()
    {
        return pickup;
    }

    public void ClearHand()
    {
        // Needs a held item, as pickup is dereferenced without a check.
        pickup.SetPickedUp(false);
        pickup.transform.parent = null;
        pickup = null;
    }

    public void PlacePickup(BasePickup p)
    {
        p.SetPickedUp(true);
        EventManager.TriggerEvent("playerWalkieTalkiePickup", new object[] { photonView.viewID, photonView.isMine, photonView.ownerId });
        // p must be a WalkieTalkie; the cast throws otherwise, after SetPickedUp and the pickup
        // event have already run.
        pickup = (WalkieTalkie)p;
        pickup.transform.parent = transform;
        pickup.transform.localPosition = Vector3.zero;
        pickup.transform.localRotation = Quaternion.Euler(0, 0, 0);
        pickup.transform.localScale = new Vector3(0.07f, 0.07f, 0.07f);
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.PICKUP_ITEM, pickup.transform.position);
    }
}
