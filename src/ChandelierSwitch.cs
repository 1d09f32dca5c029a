/*
 * An interactable lever that is always usable. Each interaction plays the lever sound at its
 * position, raises the chandelier-switch-pulled event and fires the animator's "pull" trigger.
 */
using UnityEngine;

public class ChandelierSwitch : MonoBehaviour, IInteractable {
    public float interactionDistance;
    public string useIndicator;
    public Animator animator;

    public float GetInteractDistance () {
        return interactionDistance;
    }

    public string GetUseIndicator () {
        return useIndicator;
    }

    public bool IsInteractable () {
        // Because this is never false, every repeated pull raises the event again.
        return true;
    }

    public void OnInteraction (int playerPhotonId) {
        OneShotAudioManager.instance.PlaySound (SoundEffectTypes.instance.DUNGEON_LEVER, transform.position);
        EventManager.TriggerEvent (DungeonEventTypes.CHANDELIER_SWITCH_PULLED);
        animator.SetTrigger ("pull");
    }

    public void OnPointedAt () { }

    public void OnPointedAtLeave () { }
}
