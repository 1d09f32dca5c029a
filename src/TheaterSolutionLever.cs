/*
 * Runs a lever whose use is sent to all clients as an RPC. The RPC animates the pull, announces
 * the play-scene event and schedules the lever to return 0.5 s later. Only the user hears the turn
 * sound.
 */
using UnityEngine;
using Assets.Scripts.Managers.EventManager;

[RequireComponent(typeof(PhotonView))]
public class TheaterSolutionLever : Photon.PunBehaviour, IInteractable
{
    public string useIndicator;
    public float interactionDistance;
    public Animator animator;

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

    public void OnInteraction(int playerPhotonId)
    {
        photonView.RPC("OnTheaterScenePlayButtonRPC", PhotonTargets.All);
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.THEATER_LEVER_TURN, this.transform.position);
    }

    [PunRPC]
    private void OnTheaterScenePlayButtonRPC()
    {
        animator.SetTrigger("pull");
        EventManager.TriggerEvent("THEATER_PUZZLE_PLAY_SCENE_BUTTON_CLICKED");
        // Drops any reset still pending, so quick repeated pulls leave only one scheduled return.
        CancelInvoke();
        Invoke("ResetLever", 0.5f);
    }

    public void OnPointedAt()
    { }

    public void OnPointedAtLeave()
    { }

    private void ResetLever()
    {
        // The return uses the same "pull" trigger rather than a separate trigger.
        animator.SetTrigger("pull");
    }
}
