/*
 * Runs a networked door that players open, close, lock and unlock, with support for double doors
 * and optional bars. A player's use arrives at OnInteraction, which takes Photon ownership and
 * raises a local open or close event carrying this door's view ID. Every listening DoorView
 * receives that event, but only the one with the matching viewID acts. The acting door sends an
 * RPC to all clients, so each client sets isOpen and fires the animator triggers, while the sound
 * and use-indicator text change only on the client that raised the event. Start must run first,
 * since it registers the listeners and caches the animators.
 */
using System;
using Photon;
using UnityEngine;

public class DoorView : PunBehaviour, IInteractable
{
    /// <summary>
    /// Read on each interaction; a locked door only plays the locked sound. Both ToggleLockRPC and
    /// ToggleBarsRPC overwrite it on every client.
    /// </summary>
    [Tooltip("Is the door locked by default?")] public bool doorIsLocked;
    [Tooltip("Whether the door has bars when locked.")] public bool doorHasBars;
    
    // Locked door bars
    public GameObject bars;

    /// <summary>
    /// When set, ToggleDoorRPC drives the two half animators cached in Start instead of this
    /// object's own Animator, so both halves must be assigned.
    /// </summary>
    public bool isDoubleDoor;
    public GameObject doubleDoorLeft;
    public GameObject doubleDoorRight;

    public float interactDistance = 2f;
        
    /// <summary>
    /// Returned by GetUseIndicator. It flips between the open and close text after each open or
    /// close, on the client that raised the event.
    /// </summary>
    private string useIndicator;

    private string openDoorIndicator = "Open";
    private string closeDoorIndicator = "Close";

    /// <summary>
    /// Set on every client by ToggleDoorRPC; it decides whether the next interaction opens or
    /// closes the door.
    /// </summary>
    private bool isOpen;

    // Single Door
    private Animator animator;

    // Double Door
    private Animator doubleDoorLeftAnimator;
    private Animator doubleDoorRightAnimator;

    private Animator barsAnimator;

    // Use this for initialization
    private void Start()
    {
        // EventManager holds one listener list per name, so every door gets every door event and
        // filters by view ID in isMine.
        EventManager.StartListening("INTERACTION_DOOR_OPEN", OnDoorOpen);
        EventManager.StartListening("INTERACTION_DOOR_CLOSE", OnDoorClose);
        EventManager.StartListening("INTERACTION_DOOR_LOCK", OnDoorLocked);
        EventManager.StartListening("INTERACTION_DOOR_UNLOCK", OnDoorUnlocked);
        
        animator = GetComponent<Animator>();
        // A single door leaves its halves unassigned, so these animators stay null.
        doubleDoorLeftAnimator = doubleDoorLeft != null ? doubleDoorLeft.GetComponent<Animator>() : null;
        doubleDoorRightAnimator = doubleDoorRight != null ? doubleDoorRight.GetComponent<Animator>() : null;
        
        // With bars switched on but not assigned, only an error is logged and barsAnimator stays
        // null.
        if (doorHasBars && bars == null)
        {
            Debug.LogError("Door: " + this.name +" has boolean 'doorHasBars' on, but is missing a reference to bars.");
        }
        else if (bars != null)
        {
            // Bars are shown only when the door uses them, and their starting pose follows
            // doorIsLocked: a locked door gets the Close trigger.
            bars.SetActive(doorHasBars);

            if (doorHasBars)
            {
                barsAnimator = bars.GetComponent<Animator>();

                if (doorIsLocked) barsAnimator.SetTrigger("Close");
                else barsAnimator.SetTrigger("Open");
            }
        }
                
        // The open text is used at start because isOpen is false until the first RPC arrives.
        useIndicator = openDoorIndicator;
    }

    private void OnDestroy()
    {
        // Removes the same delegates so the scene-persistent EventManager stops calling back into
        // a destroyed door.
        EventManager.StopListening("INTERACTION_DOOR_OPEN", OnDoorOpen);
        EventManager.StopListening("INTERACTION_DOOR_CLOSE", OnDoorClose);
        EventManager.StopListening("INTERACTION_DOOR_LOCK", OnDoorLocked);
        EventManager.StopListening("INTERACTION_DOOR_UNLOCK", OnDoorUnlocked);
    }

    private void OnDoorClose(object[] arg0)
    {
        // arg0[0] must be a boxed int view ID; every other door returns here.
        if (!isMine((int) arg0[0]))
        {
            return;
        }

        // ToggleDoor broadcasts the state to all clients; the sound and indicator below happen
        // only on this client.
        ToggleDoor(false);
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.DOOR_CLOSING, transform.position);
        useIndicator = openDoorIndicator;
        // Tells the UI to read GetUseIndicator again.
        EventManager.TriggerEvent("INTERACTION_UPDATE_USE_INDICATOR");
    }

    /// <summary>
    /// Transfers ownership only when the local player is not already the owner. It runs before
    /// every broadcast from this door.
    /// </summary>
    private void RequestTakeOver()
    {
        if (photonView.ownerId != PhotonNetwork.player.ID)
        {
            photonView.TransferOwnership(PhotonNetwork.player.ID);
        }
    }

    private void OnDoorOpen(object[] arg0)
    {
        if (!isMine((int) arg0[0]))
        {
            return;
        }

        ToggleDoor(true);
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.DOOR_OPENING, transform.position);
        useIndicator = closeDoorIndicator;
        EventManager.TriggerEvent("INTERACTION_UPDATE_USE_INDICATOR");
    }
    
    private void OnDoorLocked(object[] arg0)
    {
        if (!isMine((int) arg0[0]))
        {
            return;
        }
        
        // If second argument is true, lock and close the door; if not, lock remotely and open the door
        if (arg0.Length > 1) ToggleDoor(!(bool)arg0[1]);

        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.DOOR_LOCKED, transform.position);

        // The lock flag is set on every client: inside ToggleBarsRPC with bars, else ToggleLockRPC.
        if (doorHasBars)
        {
            // Sends the Close bar trigger to all clients.
            ToggleBars(false);
        }
        else
        {
            photonView.RPC("ToggleLockRPC", PhotonTargets.All, photonView.viewID, true);
        }
    }
    
    private void OnDoorUnlocked(object[] arg0)
    {
        if (!isMine((int) arg0[0]))
        {
            return;
        }

        // If second argument is true, unlock and open the door; if not, unlock remotely and close the door
        if (arg0.Length > 1) ToggleDoor((bool) arg0[1]);
            
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.DOOR_UNLOCKED, transform.position);

        
        // Mirrors OnDoorLocked: the bars open, or else ToggleLockRPC clears the flag on all
        // clients.
        if (doorHasBars)
        {
            ToggleBars(true);
        }
        else
        {
            photonView.RPC("ToggleLockRPC", PhotonTargets.All, photonView.viewID, false);
        }               
    }

    /// <summary>
    /// Compares an event's door ID with this door's PhotonView ID.
    /// </summary>
    private bool isMine(int id)
    {
        return id == photonView.viewID;
    }
    
    /// <summary>
    /// Runs on all clients via ToggleDoor and returns unless doorId is this view's ID.
    /// </summary>
    [PunRPC]
    private void ToggleDoorRPC(int doorId, bool open)
    {
        if(doorId != photonView.viewID) return;

        // Recording isOpen on every client means the next OnInteraction on any client picks the
        // opposite action.
        isOpen = open;
        
        if (isDoubleDoor)
        {
            if (open)
            {
                doubleDoorLeftAnimator.SetTrigger("Open");
                doubleDoorRightAnimator.SetTrigger("Open");
            }
            else
            {
                doubleDoorLeftAnimator.SetTrigger("Close");
                doubleDoorRightAnimator.SetTrigger("Close");
            }
        }
        else
        {
            if (open)
            {
                animator.SetTrigger("Open");
            }
            else
            {
                animator.SetTrigger("Close");
            }
        }
    }
    
    /// <summary>
    /// Takes ownership first, then sends the state to all clients, including this one.
    /// </summary>
    private void ToggleDoor(bool open)
    {
        RequestTakeOver();
        photonView.RPC("ToggleDoorRPC", PhotonTargets.All, photonView.viewID, open);
    }
    
    /// <summary>
    /// Needs the barsAnimator cached in Start. Opening plays the drop sound on each client, and
    /// doorIsLocked becomes the inverse of open, so open true leaves the door unlocked.
    /// </summary>
    [PunRPC]
    private void ToggleBarsRPC(int doorId, bool open)
    {
        if(doorId != photonView.viewID) return;
        
        if (open)
        {
            barsAnimator.SetTrigger("Open");
            OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.DOOR_BARS_DROP, transform.position);
        }
        else
        {
            barsAnimator.SetTrigger("Close");
        }

        doorIsLocked = !open;
    }

    private void ToggleBars(bool open)
    {
        RequestTakeOver();
        photonView.RPC("ToggleBarsRPC", PhotonTargets.All, photonView.viewID, open);
    }

    /// <summary>
    /// Sets the lock flag for doors without bars, with no animation or sound.
    /// </summary>
    [PunRPC]
    private void ToggleLockRPC(int doorId, bool locked)
    {
        if(doorId != photonView.viewID) return;

        doorIsLocked = locked;
    }

    private bool isDoorOpen()
    {
        return isOpen;
    }

    /// <summary>
    /// Raises the close or open event with this door's own view ID, and this door's OnDoorClose or
    /// OnDoorOpen picks it up. A locked door only plays the locked sound on this client.
    /// </summary>
    public void OnInteraction(int playerPhotonId)
    {
        RequestTakeOver(); // Request control to trigger object animation state successfully
        
        if (doorIsLocked)
        {
            OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.DOOR_LOCKED, transform.position);
        }
        else if (isDoorOpen())
        {
            EventManager.TriggerEvent("INTERACTION_DOOR_CLOSE", photonView.viewID);
        }
        else
        {
            EventManager.TriggerEvent("INTERACTION_DOOR_OPEN", photonView.viewID);
        }
    }

    public string GetUseIndicator()
    {
        return useIndicator;
    }

    public float GetInteractDistance()
    {
        return interactDistance;
    }    

    public void OnPointedAt()
    {
        
    }

    public void OnPointedAtLeave()
    {
        
    }

    public bool IsInteractable()
    {
        return true;
    } 
}
