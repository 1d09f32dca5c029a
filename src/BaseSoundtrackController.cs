/*
 * Plays a puzzle soundtrack on one AudioSource in response to global events. A puzzle-start event
 * carries a PuzzleTypes value; it picks the matching SoundtrackModel, fades that track in and
 * marks the controller active. The matching end event fades the track out and clears the flag.
 * While the controller is active, music-volume changes, pause toggles and volume dampening are
 * applied to the same source; while it is inactive they are ignored. Subclasses add their own
 * subscriptions through RegisterListeners and RemoveListeners, which run last in Start and
 * OnDestroy.
 */
using UnityEngine;

public abstract class BaseSoundtrackController : MonoBehaviour
{
    [Header("Fade speed")]
    public float fadeSpeed = 1f;

    [Header("What tracks will be used in the puzzle")] 
    public SoundtrackModel[] soundtracksOfPuzzles;

    [Header("AudioSource that should play the soundtrack")]
    public AudioSource audioSourceOfPuzzle;

    private OptionsModel audioOptions;
    /// <summary>
    /// Set between a matching start and stop; it gates UpdateVolume, PausePuzzleMusic and
    /// DempenMusicVolume so they leave the source alone otherwise.
    /// </summary>
    private bool isActive;

    void Start()
    {
        EventManager.StartListening("PUZZLE_EVENT_NEW_PUZZLE_STARTED", StartSoundtrack);
        EventManager.StartListening("PUZZLE_EVENT_PUZZLE_HAS_ENDED", StopSoundtrack);
        EventManager.StartListening("optionsMusicVolumeChanged", UpdateVolume);
        EventManager.StartListening(SoundEventTypes.PAUSE_PUZZLE_AUDIO, PausePuzzleMusic);
        EventManager.StartListening(SoundEventTypes.DEMPEN_PUZZLE_MUSIC, DempenMusicVolume);

        RegisterListeners();

        // StartSoundtrack and the restore branch of DempenMusicVolume read the music volume from
        // this model, so it must be present before either event arrives.
        audioOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
    }

    private void OnDestroy()
    {
        EventManager.StopListening("PUZZLE_EVENT_NEW_PUZZLE_STARTED", StartSoundtrack);
        EventManager.StopListening("PUZZLE_EVENT_PUZZLE_HAS_ENDED", StopSoundtrack);
        EventManager.StopListening("optionsMusicVolumeChanged", UpdateVolume);
        EventManager.StopListening(SoundEventTypes.PAUSE_PUZZLE_AUDIO, PausePuzzleMusic);
        EventManager.StopListening(SoundEventTypes.DEMPEN_PUZZLE_MUSIC, DempenMusicVolume);

        RemoveListeners();
    }

    private void StartSoundtrack(object[] puzzleIndex)
    {
        for (int i = 0; i < soundtracksOfPuzzles.Length; i++)
        {
            // Every entry whose puzzleType matches the event's first argument is started. If two
            // entries match, the later one's clip and loop flag are the ones left on the source.
            if (soundtracksOfPuzzles[i].puzzleType == (PuzzleTypes) puzzleIndex[0])
            {
                
                EventManager.TriggerEvent(SoundEventTypes.PUZZLE_SOUNDTRACK_STARTED, soundtracksOfPuzzles[i].puzzleType);

                // Only the first clip of the entry's audioClip array is ever played.
                audioSourceOfPuzzle.clip = soundtracksOfPuzzles[i].audioClip[0];
                audioSourceOfPuzzle.loop = soundtracksOfPuzzles[i].shouldLoop;
                audioSourceOfPuzzle.volume = audioOptions.GetMusicVolume();

                StartCoroutine(AudioFading.FadeIn(audioSourceOfPuzzle, fadeSpeed));

                isActive = true;
            }
        }
    }

    private void StopSoundtrack(object[] puzzleIndex)
    {
        for (int i = 0; i < soundtracksOfPuzzles.Length; i++)
        {
            if (soundtracksOfPuzzles[i].puzzleType == (PuzzleTypes) puzzleIndex[0])
            {
                EventManager.TriggerEvent(SoundEventTypes.PUZZLE_SOUNDTRACK_ENDED, soundtracksOfPuzzles[i].puzzleType);
                StartCoroutine(AudioFading.FadeOut(audioSourceOfPuzzle, fadeSpeed));
                isActive = false;
            }
        }
    }

    private void UpdateVolume(object[] volumeValue)
    {
        if (isActive)
        {
            audioSourceOfPuzzle.volume = (float) volumeValue[0];
        }
    }

    private void PausePuzzleMusic(object[] state)
    {
        if (isActive)
        {
            if ((bool) state[0])
                audioSourceOfPuzzle.Pause();
            else
                audioSourceOfPuzzle.Play();
        }
    }

    private void DempenMusicVolume(object[] values)
    {
        if (isActive)
        {
            // Dampening multiplies the current volume by values[1], so repeated dampen events
            // compound: 0.8 × 0.5 × 0.5 = 0.2. The false branch restores the full options volume
            // instead of undoing one step.
            if ((bool) values[0])
                audioSourceOfPuzzle.volume *= (float) values[1];
            else
            {
                audioSourceOfPuzzle.volume = audioOptions.GetMusicVolume();
            }
        }
    }

    /// <summary>
    /// Runs last in Start; anything a subclass subscribes here must be unsubscribed in
    /// RemoveListeners, which runs last in OnDestroy.
    /// </summary>
    protected abstract void RegisterListeners();

    protected abstract void RemoveListeners();
}
