/*
 * Plays the clock sound while the hieroglyph puzzle runs. It starts when a player steps on that
 * puzzle's start slab, stops and deactivates this object when that puzzle ends, and follows
 * changes to the sound-effects volume while it plays. The start volume comes from OptionsModel,
 * which Start fetches before subscribing.
 */
using UnityEngine;

public class HieroglyphClockView : MonoBehaviour
{
    public AudioClip clockAudio;
    public AudioSource clockSource;

    private OptionsModel audioSettings;

    private void Start()
    {
        audioSettings = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        EventManager.StartListening(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB, StartAudio);
        EventManager.StartListening(PuzzleEventTypes.PUZZLE_HAS_ENDED, StopAudio);
        EventManager.StartListening("optionsSFXVolumeChanged", UpdateVolume);
    }

    private void OnDestroy()
    {
        EventManager.StopListening(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB, StartAudio);
        EventManager.StopListening(PuzzleEventTypes.PUZZLE_HAS_ENDED, StopAudio);
        EventManager.StopListening("optionsSFXVolumeChanged", UpdateVolume);
    }

    private void StartAudio(object[] puzzleType)
    {
        // Both puzzle events carry the puzzle type in slot 0, so this clip starts only for the
        // hieroglyph puzzle.
        if ((PuzzleTypes)puzzleType[0] == PuzzleTypes.HIEROGLYPH)
        {
            clockSource.clip = clockAudio;
            clockSource.volume = audioSettings.GetSoundFXVolume();
            clockSource.Play();
        }
    }

    private void StopAudio(object[] puzzleType)
    {
        if ((PuzzleTypes)puzzleType[0] == PuzzleTypes.HIEROGLYPH)
        {
            clockSource.Stop();
            // Deactivating the object keeps the clock silent until it is turned back on.
            gameObject.SetActive(false);
        }
    }

    private void UpdateVolume(object[] volume)
    {
        // The volume event carries the new value as a boxed float in slot 0.
        clockSource.volume = (float)volume[0];
    }
}
