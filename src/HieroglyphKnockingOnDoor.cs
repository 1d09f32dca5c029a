/*
 * Plays the end sounds of the hieroglyph room. When the puzzle is solved, a looping success clip
 * plays. When its game-over timer starts, a countdown begins so that the failure clip starts early
 * enough to end as the timer runs out. When the water puzzle starts, the sound fades out and the
 * object turns off.
 */
using UnityEngine;

public class HieroglyphKnockingOnDoor : MonoBehaviour
{
    public AudioClip puzzleComplete;
    public AudioClip puzzleFailed;
    public AudioSource audioSource;

    private OptionsModel audioSettings;

    private float time;
    private bool countdown;

    private void Start()
    {
        EventManager.StartListening(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE, PlayAudioSucces);
        EventManager.StartListening("gotStartGameOverTimer", StartCustomTimer);
        EventManager.StartListening("optionsSFXVolumeChanged", UpdateVolume);
        EventManager.StartListening(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB, StopAudio);

        audioSettings = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
    }

    private void OnDestroy()
    {
        EventManager.StopListening(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE, PlayAudioSucces);
        EventManager.StopListening("gotStartGameOverTimer", StartCustomTimer);
        EventManager.StopListening("optionsSFXVolumeChanged", UpdateVolume);
        EventManager.StopListening(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB, StopAudio);
    }

    private void Update()
    {
        // The countdown is set by StartCustomTimer and stopped by a solve or by reaching zero, so
        // the failure clip plays at most once per timer.
        if (countdown)
        {
            time -= Time.deltaTime;

            if (time <= 0)
            {
                countdown = false;
                audioSource.clip = puzzleFailed;
                audioSource.volume = audioSettings.GetSoundFXVolume();
                audioSource.loop = false;
                audioSource.Play();
            }
        }
    }

    private void PlayAudioSucces(object[] puzzleType)
    {
        if ((PuzzleTypes)puzzleType[0] == PuzzleTypes.HIEROGLYPH)
        {
            // Stopping the countdown here keeps the failure clip from cutting in after a solve.
            countdown = false;
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
            audioSource.clip = puzzleComplete;
            audioSource.volume = audioSettings.GetSoundFXVolume();
            audioSource.loop = true;
            audioSource.Play();
        }
    }

    private void StartCustomTimer(object[] data)
    {
        // The timer event carries the seconds in slot 0 and the puzzle type in slot 1, as raised
        // by HieroglyphPuzzleController.
        PuzzleTypes type = (PuzzleTypes)data[1];
        if (type == PuzzleTypes.HIEROGLYPH)
        {
            // Example: a 120-second timer and an 8-second clip give a 112-second countdown. If the
            // clip is longer than the timer, the value is at or below zero and the clip plays on
            // the next frame.
            time = (float)data[0] - puzzleFailed.length;
            countdown = true;
        }
    }

    private void StopAudio(object[] puzzleType)
    {
        if ((PuzzleTypes)puzzleType[0] == PuzzleTypes.WATER)
        {
            // This runs when the water puzzle starts, so the hieroglyph room goes quiet as play
            // moves on.
            StartCoroutine(AudioFading.FadeOut(audioSource, 4));
            // Invoke calls Disable by name 5 seconds later, after the fade started with 4, so
            // renaming Disable breaks this call.
            Invoke("Disable", 5);
        }
    }

    private void Disable()
    {
        gameObject.SetActive(false);
    }

    private void UpdateVolume(object[] volume)
    {
        audioSource.volume = (float)volume[0];
    }
}
