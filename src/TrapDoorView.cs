/*
 * Runs a trap door that teleports the interacting player while it is unlocked. Lock and unlock
 * events carry a view ID, and only the trap door whose PhotonView ID matches updates isLocked and
 * plays its animation and sound. Unlike DoorView, these handlers send no RPC and change only this
 * client's state.
 */
using Photon;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class TrapDoorView : PunBehaviour, IInteractable
{
    public float interactionDistance;

    public string useIndicator;
    public string trapDoorLockedFeedback;
    public bool isLocked;

    public Transform teleportToPosition;
    public Transform teleportToPositionVR;

    public Animator animator;

    // Use this for initialization
    private void Start()
    {
        // The listeners are registered in Start, so lock events raised before Start runs do not
        // reach this door.
        EventManager.StartListening("INTERACTION_TRAP_DOOR_UNLOCK", OnTrapDoorUnlocked);
        EventManager.StartListening("INTERACTION_TRAP_DOOR_LOCK", OnTrapDoorLocked);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("INTERACTION_TRAP_DOOR_UNLOCK", OnTrapDoorUnlocked);
        EventManager.StopListening("INTERACTION_TRAP_DOOR_LOCK", OnTrapDoorLocked);
    }

    private void OnTrapDoorLocked(object[] arg0)
    {
        // arg0[0] must be a boxed int view ID.
        if ((int) arg0[0] == photonView.viewID)
        {
            isLocked = true;
            animator.SetTrigger("Close");
            OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.THEATER_TRAP_DOOR_CLOSE, transform.position);
        }
    }

    private void OnTrapDoorUnlocked(object[] arg0)
    {
        if ((int) arg0[0] == photonView.viewID)
        {
            isLocked = false;
            animator.SetTrigger("Open");
            OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.THEATER_TRAP_DOOR_OPEN, transform.position);
        }
    }

    public float GetInteractDistance()
    {
        return interactionDistance;
    }

    public string GetUseIndicator()
    {
        return useIndicator;
    }

    public bool IsInteractable()
    {
        return true;
    }

    /// <summary>
    /// An unlocked trap door plays the close sound and raises playerTeleportPlayer with the
    /// player's ID and teleportToPosition; a locked one does nothing.
    /// </summary>
    public void OnInteraction(int playerPhotonId)
    {
        if (!isLocked)
        {
            OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.THEATER_TRAP_DOOR_CLOSE, transform.position);
            EventManager.TriggerEvent("playerTeleportPlayer", playerPhotonId, teleportToPosition);
        }
    }

    public void OnPointedAt()
    {
    }

    public void OnPointedAtLeave()
    {
    }
}
