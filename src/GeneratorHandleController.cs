/*
 * Runs a crank that stays unusable until the CHESS_PUZZLE_GENERATOR_CRANK_TOGGLE event switches it
 * on. A use announces CHESS_PUZZLE_GENERATOR_CRANK_USED and then sends the toggle event with
 * false, which turns this crank off through its own listener. It also plays the press animation,
 * which a timed call stops after animationDuration, and a snap sound at the crank. Every event
 * here is local, so other clients are not told about the use.
 */
using Assets.Scripts.Managers.EventManager;
using UnityEngine;

public class GeneratorHandleController : MonoBehaviour, IInteractable
{
    public float interactionDistance;
    public Animator animator;
    public float animationDuration;

    /// <summary>
    /// Starts false, so the crank can't be used until a toggle event carrying true arrives.
    /// </summary>
    private bool isInteractable;

    private void Start()
    {
        EventManager.StartListening("CHESS_PUZZLE_GENERATOR_CRANK_TOGGLE", OnInteractionToggle);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("CHESS_PUZZLE_GENERATOR_CRANK_TOGGLE", OnInteractionToggle);
    }

    private void OnInteractionToggle(object[] arg0)
    {
        isInteractable = (bool)arg0[0];
    }

    public void OnInteraction(int playerPhotonId)
    {
        isInteractable = false;
        EventManager.TriggerEvent("CHESS_PUZZLE_GENERATOR_CRANK_USED");
        // This event also reaches this object's own OnInteractionToggle, so it clears
        // isInteractable a second time and tells any other listener that the crank is off.
        EventManager.TriggerEvent("CHESS_PUZZLE_GENERATOR_CRANK_TOGGLE", false);
        animator.SetTrigger("Play");
        // Invoke looks the method up by its name, so renaming StopAnimation would leave the Stop
        // trigger unset and raise no compile error.
        Invoke("StopAnimation", animationDuration);
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.SNAP_SOUND, this.transform.position);
    }

    private void StopAnimation()
    {
        animator.SetTrigger("Stop");
    }

    public string GetUseIndicator()
    {
        return "";
    }

    public float GetInteractDistance()
    {
        return interactionDistance;
    }

    public void OnPointedAt()
    { }

    public void OnPointedAtLeave()
    { }

    public bool IsInteractable()
    {
        return isInteractable;
    }
}
