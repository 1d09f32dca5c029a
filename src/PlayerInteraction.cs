/*
 * Finds what the player is looking at and handles the interact and push-to-talk buttons. Each
 * frame, Update raycasts from the screen centre, tells IInteractable objects when they are pointed
 * at or left, and raises INTERACTION_LOOKING_AT_INTERACTABLE to show or hide the use indicator.
 * lastDetectedObject limits the checks to once per change of target, and playerCanInteract
 * together with detectedObject decides what the interact button does. Push-to-talk raises the
 * walkie talkie open and close events that PlayerLeftHand acts on.
 */
using Photon;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class PlayerInteraction : Photon.MonoBehaviour
{
    public float maxInteractionDistance;
    public Camera camera;

    private bool playerCanInteract;
    private IInteractable detectedObject;

    private GameObject lastDetectedObject;
    private RaycastHit raycastHit;
    private PlayerLeftHand leftHand;

    // Use this for initialization
    void Start()
    {
        EventManager.StartListening("INTERACTION_UPDATE_USE_INDICATOR", UpdateUseIndicator);
        leftHand = GetComponentInChildren<PlayerLeftHand>();
    }

    private void OnDestroy()
    {
        EventManager.StopListening("INTERACTION_UPDATE_USE_INDICATOR", UpdateUseIndicator);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateInteractionIndicator();

        if (TeamUtility.IO.InputManager.GetButtonDown("Interact", TeamUtility.IO.PlayerID.One))
        {
            // Pressing interact with nothing usable in view raises INTERACTION_ITEM_DROPPED
            // instead.
            if (playerCanInteract && detectedObject != null)
            {
                // The interactable receives this player's PhotonView ID.
                detectedObject.OnInteraction(photonView.viewID);
            }
            else
            {
                EventManager.TriggerEvent("INTERACTION_ITEM_DROPPED");
            }
        }

        if (TeamUtility.IO.InputManager.GetButtonDown("Push-To-Talk", TeamUtility.IO.PlayerID.One))
        {
            // The event carries the left hand's view ID, whether this view is locally owned, and
            // its owner ID.
            EventManager.TriggerEvent("playerWALKIE_TALKIE_OPEN", new object[] { leftHand.photonView.viewID, photonView.isMine, photonView.ownerId });
            OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.WALKIE_TALKIE_TURN_ON, gameObject.transform.position);
        }

        if (TeamUtility.IO.InputManager.GetButtonUp("Push-To-Talk", TeamUtility.IO.PlayerID.One))
        {
            EventManager.TriggerEvent("playerWALKIE_TALKIE_CLOSE", new object[] { leftHand.photonView.viewID, photonView.isMine, photonView.ownerId });
            OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.WALKIE_TALKIE_TURN_OFF, gameObject.transform.position);
        }
    }

    /// <summary>
    /// Clearing lastDetectedObject makes the next UpdateInteractionIndicator treat the current
    /// target as new and run its checks again; OnPointedAtLeave is not called for it on that pass.
    /// </summary>
    public void UpdateUseIndicator(object[] arg0)
    {
        //This is so that it checks that the last detected object has changed and it can properly update the UI
        lastDetectedObject = null;
    }

    private void UpdateInteractionIndicator()
    {
        if (Physics.Raycast(camera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)), out raycastHit, maxInteractionDistance))
        {
            //Avoid sending the event to the same object over and over again... However, when the event is sent to the same object
            //but the first time it was called it says that it is not interactable, this is used as a workaround so that it gets called again
            if (lastDetectedObject == null || raycastHit.transform != lastDetectedObject.gameObject.transform)
            {
                if (lastDetectedObject != null && lastDetectedObject.GetComponent<IInteractable>() != null)
                {
                    lastDetectedObject.GetComponent<IInteractable>().OnPointedAtLeave();
                }
                lastDetectedObject = raycastHit.transform.gameObject;
                playerCanInteract = false;

                // The interface is looked up on the hit collider, while the change test above
                // compares raycastHit.transform, which is the attached Rigidbody's transform when
                // there is one.
                detectedObject = raycastHit.collider.GetComponent<IInteractable>();

                if (detectedObject != null)
                {
                    // Each object sets its own reach: a hit within maxInteractionDistance but
                    // beyond GetInteractDistance hides the indicator.
                    if (raycastHit.distance <= detectedObject.GetInteractDistance())
                    {
                        detectedObject.OnPointedAt();
                        // In range but not interactable: OnPointedAt is still called, the
                        // indicator is left as it was, and playerCanInteract stays false until the
                        // target changes or UpdateUseIndicator forces a recheck.
                        if (detectedObject.IsInteractable())
                        {
                            ShowInteractionIndicator(detectedObject.GetUseIndicator());
                            playerCanInteract = true;
                        }
                    }
                    else
                    {
                        // Hiding also clears lastDetectedObject, so an out-of-range target is
                        // checked again on every frame until it comes within reach.
                        HideInteractionIndicator();
                    }
                }
                else
                {
                    HideInteractionIndicator();
                }
            }
        }
        else
        {
            // When the ray hits nothing, the previous target gets OnPointedAtLeave once, since
            // Hide then clears it; the hide event itself is still raised on each such frame.
            if (lastDetectedObject != null && lastDetectedObject.GetComponent<IInteractable>() != null)
            {
                lastDetectedObject.GetComponent<IInteractable>().OnPointedAtLeave();
            }
            HideInteractionIndicator();
        }
    }

    void HideInteractionIndicator()
    {
        EventManager.TriggerEvent("INTERACTION_LOOKING_AT_INTERACTABLE", new object[] { false });
        playerCanInteract = false;
        lastDetectedObject = null;
    }

    void ShowInteractionIndicator(string text)
    {
        EventManager.TriggerEvent("INTERACTION_LOOKING_AT_INTERACTABLE", new object[] { true, text });
    }
}
