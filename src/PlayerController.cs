/*
 * Handles a networked player's held items, item snapping, teleport fades and puzzle sound cues,
 * all driven by named EventManager events. Start subscribes each handler and OnDestroy removes the
 * same set. Snapping runs in steps: OnSnapItemToPosition previews the right-hand item at a slot,
 * then OnSnapItemConfirmed sends PlacePickupInSlotRPC to every client, or OnSnapItemCancelled puts
 * the item back in the hand. A teleport is split across two events so the move happens between a
 * fade-out and a fade-in, with teleportLocation carrying the target from one handler to the next.
 * isLighted links the snap preview to the pulsing glow in Update.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [Header("Player model so it can be disabled")]
    public GameObject playerModel;
    [Space(10)]
    public PlayerRightHand rightHand;
    public PlayerLeftHand leftHand;
    /// <summary>
    /// True only between a snap preview and its confirm or cancel; while it is set, Update needs
    /// the right hand to hold a pickup with a MeshRenderer.
    /// </summary>
    private bool isLighted;  
    /// <summary>
    /// Set when a teleport for this player starts, then read and cleared once the fade-out has
    /// finished.
    /// </summary>
    private Transform teleportLocation;

    void Start()
    {
        EventManager.StartListening("INTERACTION_SNAP_ITEM_CANCELLED", OnSnapItemCancelled);
        EventManager.StartListening("INTERACTION_SNAP_ITEM_CONFIRMED", OnSnapItemConfirmed);
        EventManager.StartListening("INTERACTION_SNAP_ITEM_TO_POSITION", OnSnapItemToPosition);
        EventManager.StartListening("PUZZLE_EVENT_PLAYER_FAILS", OnPlayerFails);
        EventManager.StartListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", OnPlayerSolvedPuzzle);
        EventManager.StartListening("playerTeleportPlayer", OnPlayerTeleported);
        EventManager.StartListening("fadeTELEPORT_PLAYER_FADE_OUT_COMPLETE", OnFadeOutCompleteForTeleport);
        EventManager.StartListening("soundPLAY_AUDIO_AT_PLAYER", OnAudioPlayerAtPlayerPosition);
        playerModel.SetActive(false);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("INTERACTION_SNAP_ITEM_CANCELLED", OnSnapItemCancelled);
        EventManager.StopListening("INTERACTION_SNAP_ITEM_CONFIRMED", OnSnapItemConfirmed);
        EventManager.StopListening("INTERACTION_SNAP_ITEM_TO_POSITION", OnSnapItemToPosition);
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_FAILS", OnPlayerFails);
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", OnPlayerSolvedPuzzle);
        EventManager.StopListening("playerTeleportPlayer", OnPlayerTeleported);
        EventManager.StopListening("fadeTELEPORT_PLAYER_FADE_OUT_COMPLETE", OnFadeOutCompleteForTeleport);
        EventManager.StopListening("soundPLAY_AUDIO_AT_PLAYER", OnAudioPlayerAtPlayerPosition);
    }

    private void OnFadeOutCompleteForTeleport(object[] arg0)
    {
        // OnPlayerTeleported must have stored the target before this event arrives; it is cleared
        // after the move.
        transform.position = teleportLocation.position;
        teleportLocation = null;
        EventManager.TriggerEvent("fadeFadeIn", new object[] { "" });
    }

    private void OnPlayerTeleported(object[] arg0)
    {
        // arg0 holds a PhotonView ID and a target Transform; only the player whose view ID matches
        // reacts, and every other player ignores the event.
        if ((int)arg0[0] == GetComponent<PhotonView>().viewID)
        {
            // The fade receives the name of the event to raise when it finishes, which routes
            // control to OnFadeOutCompleteForTeleport.
            EventManager.TriggerEvent("fadeFadeOut", new object[] { "fadeTELEPORT_PLAYER_FADE_OUT_COMPLETE" });
            teleportLocation = (Transform)arg0[1];
        }
    }

    private void Update()
    {
        if (isLighted) {
            // Pulses the emission between black and a dim grey: PingPong(Time.time, 1) rises from
            // 0 to 1 and back over two seconds, so at Time.time 1.5 the factor is 0.5 and each
            // channel is 0.0375.
            rightHand.GetPickup().GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.Lerp(new Color(0f, 0f, 0f), new Color(.075f, .075f, .075f), Mathf.PingPong(Time.time, 1)));
        }
    }

    public void PickupItem(BasePickup pickup)
    {
        // A new right-hand item replaces the current one, which is released first.
        if (rightHand.HasPickup())
        {
            rightHand.ClearHand();
        }
        rightHand.PlacePickup(pickup);
    }

    public void PickupLeftHandItem(BasePickup pickup)
    {
        // The left hand keeps its existing item; the new one is refused and only logged.
        if (leftHand.HasPickup())
        {
            Debug.Log("You already have a walkie talkie in your left hand");
            return;
        }
        leftHand.PlacePickup(pickup);
    }

    void OnSnapItemToPosition(object[] arg0)
    {
        BaseSnapLocation targetSnapLocation = (BaseSnapLocation)arg0[0];
        BasePickup pickup = rightHand.GetPickup();

        // Nothing happens unless the right hand holds an item that the slot accepts through
        // CheckSnap.
        if (!rightHand.HasPickup() || !targetSnapLocation.CheckSnap(rightHand.GetPickup()))
        {
            return;
        }

        // This is only a preview: the item is still what rightHand.GetPickup returns, so a confirm
        // can send it and a cancel can put it back.
        pickup.transform.SetParent(targetSnapLocation.transform, true);
        pickup.transform.position = targetSnapLocation.transform.position;
        pickup.transform.rotation = targetSnapLocation.transform.rotation;
        //Apply original scaling in relation to position in order to keep it in the same size as in the player's hand
        Vector3 newScale = new Vector3(pickup.originalScale.x / targetSnapLocation.transform.lossyScale.x, pickup.originalScale.y / targetSnapLocation.transform.lossyScale.y, pickup.originalScale.z / targetSnapLocation.transform.lossyScale.z);
        // Example: an original scale of 1 under a slot whose lossy scale is 2 gives a local scale
        // of 0.5, so the world size stays 1.
        pickup.transform.localScale = newScale;
        // Starts the glow pulse in Update and turns off collision detection while the item sits in
        // the slot.
        isLighted = true;
        pickup.GetComponent<Rigidbody>().detectCollisions = false;
    }

    void OnSnapItemConfirmed(object[] arg0)
    {
        BaseSnapLocation targetSnapLocation = (BaseSnapLocation)arg0[0];
        if (rightHand.HasPickup())
        {
            isLighted = false;
            // Update stops writing the emission once isLighted is false, so it is reset to black
            // here or the last pulsed value would remain.
            rightHand.GetPickup().GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", new Color(0f, 0f, 0f));
            // View IDs are sent instead of objects so every client, this one included, can find
            // the same item and slot with PhotonView.Find.
            GetComponent<PhotonView>().RPC("PlacePickupInSlotRPC", PhotonTargets.All, new object[] { rightHand.GetPickup().GetComponent<PhotonView>().viewID, targetSnapLocation.GetComponent<PhotonView>().viewID, GetComponent<PhotonView>().viewID });
        }
    }

    void OnSnapItemCancelled(object[] arg0)
    {
        //Just placing it back on the player's hand
        rightHand.PlacePickup(rightHand.GetPickup());
        if (rightHand.HasPickup())
        {
            // Restores the collisions that the preview turned off and clears the glow the same way
            // a confirm does.
            rightHand.GetPickup().GetComponent<Rigidbody>().detectCollisions = true;
            isLighted = false;
            rightHand.GetPickup().GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", new Color(0f, 0f, 0f));
        }
    }

    [PunRPC]
    private void PlacePickupInSlotRPC(int pickupPhotonId, int snapPositionPhotonId, int playerPhotonId)
    {
        BasePickup pickup = PhotonView.Find(pickupPhotonId).gameObject.GetComponent<BasePickup>();
        GameObject targetSnapLocation = PhotonView.Find(snapPositionPhotonId).gameObject;
        
        pickup.gameObject.GetComponent<Rigidbody>().detectCollisions = true;
        // Raised before reparenting; PlayerLeftHand.OnItemPlaced uses it to drop its reference
        // when the placed item is the one it holds.
        EventManager.TriggerEvent("INTERACTION_ITEM_PLACED", new object[] { pickup.gameObject });
        pickup.transform.SetParent(targetSnapLocation.transform, true);
        pickup.transform.position = targetSnapLocation.transform.position;
        pickup.transform.rotation = targetSnapLocation.transform.rotation;
        //Apply original scaling in relation to position in order to keep it in the same size as in the player's hand
        Vector3 newScale = new Vector3(pickup.originalScale.x / targetSnapLocation.transform.lossyScale.x, pickup.originalScale.y / targetSnapLocation.transform.lossyScale.y, pickup.originalScale.z / targetSnapLocation.transform.lossyScale.z);
        pickup.transform.localScale = newScale;

        EventManager.TriggerEvent("INTERACTION_SNAP_ITEM_PLACE_CONFIRMED", new object[] { pickup, targetSnapLocation.GetComponent<BaseSnapLocation>() });
    }

    void OnPlayerSolvedPuzzle(object[] arg0)
    {
        EventManager.TriggerEvent("soundPLAY_2D_AUDIO", new object[] { SoundEffectTypes.instance.PUZZLE_SOLVED });
    }

    void OnPlayerFails(object[] arg0)
    {
        EventManager.TriggerEvent("soundPLAY_2D_AUDIO", new object[] { SoundEffectTypes.instance.PUZZLE_FAILED });
    }

    void OnAudioPlayerAtPlayerPosition(object[] arg0)
    {
        // arg0[0] must be an AudioClip; it plays at the player's position at the moment of the
        // call.
        OneShotAudioManager.instance.PlaySound((AudioClip)arg0[0], transform.position);
    }
}
