/*
 * Plays the record clip for the current theater scene whenever a player uses the player. The first
 * use on a client also sends an RPC that marks the puzzle as started on every client and fires the
 * puzzle-start event with the THEATER type. Scene-start events swap the loaded clip by index.
 */
using Assets.Scripts.Managers.EventManager;
using Assets.Scripts.Managers.Model;
using Assets.Scripts.Models;
using UnityEngine;

[RequireComponent(typeof(AudioSource), typeof(PhotonView))]
public class TheaterRecordPlayerView : Photon.PunBehaviour, IInteractable
{
    public float interactionDistance = 2f;
    public AudioClip[] audioClipsInOrder;
    public string useIndicator;

    private AudioSource audioSource;
    private OptionsModel optionModel;
    private bool theaterPuzzleStarted;

    private void Start()
    {
        EventManager.StartListening("THEATER_PUZZLE_START_THEATER_SCENE", OnSceneChanged);
        audioSource = GetComponent<AudioSource>();
        optionModel = (OptionsModel)ModelManager.instance.GetModel("OptionsModel");

        // Loads the first clip so that a use before any scene event still has something to play.
        if (audioClipsInOrder.Length > 0)
        {
            audioSource.clip = audioClipsInOrder[0];
        }
    }

    private void OnDestroy()
    {
        EventManager.StopListening("THEATER_PUZZLE_START_THEATER_SCENE", OnSceneChanged);
    }

    private void OnSceneChanged(object[] arg0)
    {
        int currentScene = (int)arg0[0];
        // A scene index past the last clip keeps whichever clip was loaded before, for example
        // index 3 with 3 clips.
        if(currentScene > (audioClipsInOrder.Length - 1))
        {
            return;
        }

        audioSource.clip = audioClipsInOrder[currentScene];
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

    public void OnInteraction(int playerPhotonId)
    {
        // The volume is read from the options at each play, so a settings change applies on the
        // next use.
        audioSource.volume = optionModel.GetSoundFXVolume();
        audioSource.Play();

        // The start RPC sets this flag on every client; two players using it before the RPC arrives
        // can still each send it.
        if (!theaterPuzzleStarted)
        {
            // The flag is set locally before the RPC so repeat uses on this client don't send it
            // again.
            theaterPuzzleStarted = true;
            photonView.RPC("StartTheaterPuzzleRPC", PhotonTargets.All);
        }
    }

    [PunRPC]
    private void StartTheaterPuzzleRPC()
    {
        theaterPuzzleStarted = true;
        // The triggering-player argument is a newly made empty GameObject, not a player object.
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_STEPPED_ON_START_PUZZLE_SLAB", PuzzleTypes.THEATER, new GameObject());
    }

    public void OnPointedAt()
    { }

    public void OnPointedAtLeave()
    { }
}
