/*
 * Makes a projector crank usable once a film roll has been placed and the generator turned on, in
 * either order, and again after the projector's video stops. Local chess-puzzle events are turned
 * into PhotonView RPCs sent to all clients, so every copy updates the same flags. Using the crank
 * disables it, raises rewind events, plays an animation and a snap sound, and after
 * animationDuration seconds stops the animation and ends the rewind.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ProjectorHandleController : MonoBehaviour, IInteractable
{
    public float interactionDistance; 
    public Animator animator;
    public float animationDuration;
    /// <summary>
    /// These flags are set only by RPCs, and whichever of the two arrives second enables
    /// interaction.
    /// </summary>
    private bool filmRollIsPlaced;
    private bool generatorIsActivated;
    private bool isInteractable;


    // Start is called before the first frame update
    void Start()
    {
        EventManager.StartListening("CHESS_PUZZLE_GENERATOR_TURNED_ON", OnGeneratorActivated);
        EventManager.StartListening("CHESS_PUZZLE_FILM_ROLL_PLACED", FilmRollPlaced);
        EventManager.StartListening("CHESS_PUZZLE_STOP_FILM_PROJECTOR", VideoStoppedPlaying);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("CHESS_PUZZLE_GENERATOR_TURNED_ON", OnGeneratorActivated);
        EventManager.StopListening("CHESS_PUZZLE_FILM_ROLL_PLACED", FilmRollPlaced);
        EventManager.StopListening("CHESS_PUZZLE_STOP_FILM_PROJECTOR", VideoStoppedPlaying);
    }


    private void FilmRollPlaced(object[] arg0)
    {
        GetComponent<PhotonView>().RPC("FilmPlaced", PhotonTargets.All);
    }

    [PunRPC]
    private void FilmPlaced()
    {
        filmRollIsPlaced = true;
        if (generatorIsActivated)
        {
            isInteractable = true;
        }
    }

    private void OnGeneratorActivated(object[] arg0)
    {
        GetComponent<PhotonView>().RPC("GeneratorActive", PhotonTargets.All);
    }

    [PunRPC]
    private void GeneratorActive()
    {
        generatorIsActivated = true;
        if (filmRollIsPlaced)
        {
            isInteractable = true;
        }
    }

    private void VideoStoppedPlaying(object[] arg0)
    {
        GetComponent<PhotonView>().RPC("VideoStopped", PhotonTargets.All);
    }

    [PunRPC]
    private void VideoStopped()
    {
        // Once the video stops, the crank becomes usable again regardless of the two flags.
        isInteractable = true;
    }

    public void OnInteraction(int playerPhotonId)
    {
        // Only the local flag is cleared here, with no RPC, so other clients keep their own value.
        isInteractable = false;
        EventManager.TriggerEvent("CHESS_PUZZLE_PROJECTOR_CRANK_USED");

        EventManager.TriggerEvent("CHESS_PUZZLE_REWIND_FILM");

        animator.SetTrigger("Play");
        // Invoke finds StopAnimation by its name string, so renaming the method breaks the delayed
        // stop.
        Invoke("StopAnimation", animationDuration);
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.SNAP_SOUND, transform.position);
    }

    private void StopAnimation()
    {
        animator.SetTrigger("Stop");
        EventManager.TriggerEvent("CHESS_PUZZLE_STOP_REWIND");
    }

    public string GetUseIndicator()
    {
        // The crank shows empty indicator text.
        return "";
    }

    public float GetInteractDistance()
    {
        return interactionDistance;
    }

    public void OnPointedAt()
    {
    }

    public void OnPointedAtLeave()
    {
    }

    public bool IsInteractable()
    {
        return isInteractable;
    }
}
