/*
 * Holds at most one pickup in the player's right hand and keeps it in step across the network.
 * PlacePickup parents the item to the hand and announces the pickup. A dropped event sends an RPC
 * carrying the held item's view ID to all clients, and each client releases the item only if its
 * own hand holds that same ID. A placed event only forgets the item, and only if it is the one
 * held.
 */
using UnityEngine;

public class PlayerRightHand : MonoBehaviour
{
    private BasePickup pickup;
    private OptionsModel optionsModel;
    private Vector3 oldScale;

    // Start is called before the first frame update
    void Start()
    {
        EventManager.StartListening("INTERACTION_ITEM_DROPPED", OnItemDropped);
        EventManager.StartListening("INTERACTION_ITEM_PLACED", OnItemPlaced);
    }

    

    void OnDestroy()
    {
        EventManager.StopListening("INTERACTION_ITEM_DROPPED", OnItemDropped);
        EventManager.StopListening("INTERACTION_ITEM_PLACED", OnItemPlaced);
    }

    private void OnItemDropped(object[] arg0)
    {
        if (pickup != null) // Avoid repeating code of other items if this event was sent for another item
        {
            // Sent to every client, this one included, where OnItemDroppedRPC matches the ID.
            GetComponent<PhotonView>().RPC("OnItemDroppedRPC", PhotonTargets.All, pickup.GetComponent<PhotonView>().viewID);
        }
    }

    private void OnItemPlaced(object[] p)
    {
        if (pickup == ((GameObject)p[0]).GetComponent<BasePickup>())
        {
            pickup = null;
        }
    }

    [PunRPC]
    void OnItemDroppedRPC(int pickupId)
    {
        if(pickup != null && pickupId == pickup.GetComponent<PhotonView>().viewID)
        {
            pickup.OnItemDropped();
            ClearHand();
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

    /// <summary>
    /// Requires a held pickup. The pickup is unparented but keeps its world position.
    /// </summary>
    public void ClearHand()
    {
        pickup.SetPickedUp(false);
        pickup.OnItemDropped();
        pickup.transform.SetParent(null, true);
        pickup = null;
    }

    public void PlacePickup(BasePickup p)
    {
        pickup = p;
        // A null argument empties the slot and returns before any transform change or event.
        if(pickup == null) 
        { 
            return; 
        }
        pickup.transform.SetParent(transform, true);
        pickup.transform.localPosition = new Vector3(0, 0, 0);
        pickup.transform.localRotation = Quaternion.Euler(90, 0, 0);
        pickup.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        EventManager.TriggerEvent("INTERACTION_ITEM_PICKEDUP", new object[] { p});
    }
}
