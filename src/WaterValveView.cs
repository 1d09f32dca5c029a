/*
 * Each use flips the valve between open and closed and sends its color and new state as
 * VALVE_TURNED, which the controller uses to check the solution. A use also shows a notification,
 * plays a sound and animation, and asks the UI to refresh the prompt. The state is kept per client
 * and is not sent over the network here.
 */
using Assets.Scripts.Managers.EventManager;
using UnityEngine;

public class WaterValveView : MonoBehaviour, IInteractable
{
    public WaterPuzzleController.VALVE_COLORS valveColor;
    public float interactionDistance;

    private bool isOpen;
    private Animator animator;

    public float GetInteractDistance()
    {
        return interactionDistance;
    }

    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    public string GetUseIndicator()
    {
        // The prompt comes from isOpen, which is why each use asks for a refresh.
        return isOpen ? "Close valve" : "Open valve";
    }

    public bool IsInteractable()
    {
        return true;
    }

    public void OnInteraction(int playerPhotonId)
    {
        isOpen = !isOpen;
        // The color goes first and the state second, which is the order ValveTurned reads.
        EventManager.TriggerEvent(WaterEventTypes.VALVE_TURNED, valveColor, isOpen);
        EventManager.TriggerEvent("NOTIFICATION_DISPLAY_TEXT", "Valve " + (isOpen ? "Opened" : "Closed"));
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.WATER_VALVE_TURNING, this.transform.position);

        if (isOpen)
        {
            animator.SetTrigger("Open");
        }
        else
        {
            animator.SetTrigger("Close");
        }

        EventManager.TriggerEvent("INTERACTION_UPDATE_USE_INDICATOR");
    }

    public void OnPointedAt()
    { }

    public void OnPointedAtLeave()
    { }
}
