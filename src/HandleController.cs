/*
 * Runs the crank minigame for a networked handle. OnInteraction locks the player to the handle by
 * moving the camera, stopping movement and disabling the collider. Update then feeds gamepad or
 * mouse input into a RotationManager added at Start and raises start- and stop-rotating events,
 * tagged with this object's PhotonView id, as turning begins and ends. When that RotationManager
 * reports its rotations complete, CompleteRotations unlocks the player and raises the completion
 * event. Cancel on a gamepad or Escape on a keyboard unlocks early.
 */
using Photon;
using TeamUtility.IO;
using UnityEngine;

public class HandleController : PunBehaviour, IInteractable
{
    public GameObject cameraLockPosition = null;
    public GameObject cameraLockPositionVR = null;
    public Handle Handle = null;
    
    /// <summary>
    /// True between LockToHandle and UnlockFromHandle; Update does nothing otherwise, and
    /// OnInteraction ignores further use while it is set.
    /// </summary>
    private bool handleMiniGameActive = false;
    /// <summary>
    /// Records whether a start-rotating event has been raised, so start and stop events alternate
    /// and each is sent once per change.
    /// </summary>
    private bool handleRotating = false;

    protected string useIndicator;
    protected BoxCollider boxCollider;
    protected RotationManager rotationManager;
    
    virtual protected void Start()
    {
        // One RotationManager is added per controller; CompleteRotations compares the event's
        // RotationManager with this instance to tell this handle's completion from another's.
        rotationManager = gameObject.AddComponent<RotationManager>();
        boxCollider = gameObject.GetComponent<BoxCollider>();
        // The collider starts on; LockToHandle turns it off and UnlockFromHandle on again.
        boxCollider.enabled = true;

        EventManager.StartListening("HANDLE_ROTATIONS_COMPLETE", CompleteRotations);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("HANDLE_ROTATIONS_COMPLETE", CompleteRotations);
    }

    private void Update()
    {
        if (!handleMiniGameActive)
        {
            return;
        }

        //Cancel POC from controller
        if (InputManager.PlayerOneConfiguration.name == "Windows_Gamepad" && InputManager.GetButtonDown("Cancel", PlayerID.One))
        {
            // The early return skips the input handling below for the frame in which the player is
            // unlocked.
            UnlockFromHandle();
            return;
        }

        //Cancel POC from keyboard
        if (InputManager.PlayerOneConfiguration.name == "KeyboardAndMouse" && InputManager.GetButtonDown("Escape", PlayerID.One))
        {
            UnlockFromHandle();
            return;
        }

        //Gamepad input
        if (InputManager.PlayerOneConfiguration.name == "Windows_Gamepad")
        {
            if (Cursor.visible == true)
            {
                Cursor.visible = false;
                Debug.Log("HandleController\tUpdate Gamepad");
            }

            if (!rotationManager.onStart)
            {
                rotationManager.OnStart();
            }

            // The angle stays IDLE_VALUE while the stick is inside RotationManager's deadzone, so
            // this branch runs only while the stick is pushed.
            if (rotationManager.angle != RotationManager.IDLE_VALUE)
            {
                if (!handleRotating)
                {
                    EventManager.TriggerEvent("HANDLE_START_ROTATING", gameObject.GetComponent<PhotonView>().viewID);
                    handleRotating = true;
                }

                Vector3 handleRotation = Handle.transform.rotation.eulerAngles;
                // The stick angle is offset by 180 and written straight into the Handle's z
                // rotation, keeping its x and y angles; with the gamepad, Handle's own mouse
                // rotation is not involved.
                Handle.transform.rotation = Quaternion.Euler(handleRotation.x, handleRotation.y, (float) rotationManager.angle + 180);
            }
            else
            {
                if (handleRotating)
                {
                    EventManager.TriggerEvent("HANDLE_STOP_ROTATING", gameObject.GetComponent<PhotonView>().viewID);
                    handleRotating = false;
                }
            }
        }

        //Keyboard & Mouse input
        else if (InputManager.PlayerOneConfiguration.name == "KeyboardAndMouse")
        {
            if (Cursor.visible == false)
            {
                Cursor.visible = true;
                Debug.Log("HandleController\tUpdate keyboard");
            }
            
            // With the mouse, counting runs only while the crank is held; releasing it stops the
            // counter and reports the stop, and the next press restarts it from zero rotations.
            if (Handle.handleSelected)
            {
                if (!rotationManager.onStart)
                {
                    rotationManager.OnStart();
                }

                // RotationManager reads the look axes in mouse mode too, so counting and the start
                // and stop events follow those axes, not the Handle's mouse-following rotation.
                if (rotationManager.angle != RotationManager.IDLE_VALUE)
                {
                    if (!handleRotating)
                    {
                        EventManager.TriggerEvent("HANDLE_START_ROTATING", gameObject.GetComponent<PhotonView>().viewID);
                        handleRotating = true;
                    }
                }
                else
                {
                    if (handleRotating)
                    {
                        EventManager.TriggerEvent("HANDLE_STOP_ROTATING", gameObject.GetComponent<PhotonView>().viewID);
                        handleRotating = false;
                    }
                }
            }
            else
            {
                if (rotationManager.onStart)
                {
                    rotationManager.OnStop();
                }

                if (handleRotating)
                {
                    EventManager.TriggerEvent("HANDLE_STOP_ROTATING", gameObject.GetComponent<PhotonView>().viewID);
                    handleRotating = false;
                }
            }
        }
    }

    protected bool isMine(int id)
    {
        // Compares against this object's PhotonView id, the same id sent with the rotating events.
        return (id == photonView.viewID);
    }

    private void CompleteRotations(object[] arg0)
    {
        // The event is global, so its argument is matched by reference; otherwise another handle
        // finishing would unlock this one.
        if ((RotationManager)arg0[0] == rotationManager)
        {
            UnlockFromHandle();
            // UnlockFromHandle does not clear handleRotating, so it is reset here. On this path
            // only the completion event is sent, with no stop-rotating event.
            handleRotating = false;
            EventManager.TriggerEvent("HANDLE_COMPLETE_ROTATIONS", gameObject.GetComponent<PhotonView>().viewID);
        }
    }

    void LockToHandle(bool isVR)
    {
        EventManager.TriggerEvent("optionsIsPlayerMinigame", true);
        // Handle rotates under the mouse only while this flag is true; UnlockFromHandle sends
        // false.
        EventManager.TriggerEvent("HANDLE_PLAYER_IS_USING_HANDLE", true);
        if (isVR)
        {
            EventManager.TriggerEvent("playerTransitionCameraToPosition", cameraLockPositionVR.transform.position,
            cameraLockPositionVR.transform.rotation);
        }
        else
        {
            EventManager.TriggerEvent("playerTransitionCameraToPosition", cameraLockPosition.transform.position,
            cameraLockPosition.transform.rotation);
        }
            
        // Handle also listens for this movement event and clears its selection when it arrives.
        EventManager.TriggerEvent("playerTogglePlayerMovement", false);

        handleMiniGameActive = true;
        boxCollider.enabled = false;
    }

    void UnlockFromHandle()
    {
        EventManager.TriggerEvent("optionsIsPlayerMinigame", false);
        EventManager.TriggerEvent("HANDLE_PLAYER_IS_USING_HANDLE", false);
        EventManager.TriggerEvent("playerTransitionCameraBackToPlayer");

        EventManager.TriggerEvent("playerTogglePlayerMovement", true);
        
        // Halts counting; the next OnStart clears the rotations done so far.
        rotationManager.OnStop();

        handleMiniGameActive = false;
        boxCollider.enabled = true;
    }

    public void OnInteraction(int playerPhotonId)
    {
        if (!handleMiniGameActive)
        {
            // The tag on the interacting player's PhotonView object decides whether the VR or the
            // regular camera lock position is used.
            if (PhotonView.Find(playerPhotonId).tag == "VrPlayer")
            {
                LockToHandle(true);
            }
            else
            {
                LockToHandle(false);
            }
        }
    }

    public string GetUseIndicator()
    {
        // Returns whatever a subclass stores in useIndicator; this class never assigns it.
        return this.useIndicator;
    }

    public float GetInteractDistance()
    {
        // The interaction range is fixed at 2 units, whatever the handle's settings.
        return 2;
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
