/*
 * Starts the final hallway storm when the theater puzzle is solved. It enables the snowstorm
 * object and fades in the looping wind clip over three seconds at the current sound-effects
 * volume. Later volume changes from the options go straight to the wind source.
 */
using UnityEngine;

public class FinalHallwayWindController : MonoBehaviour
{
    public AudioSource windSource;
    public AudioClip windClip;
    public GameObject snowstorm;

    private OptionsModel audioSettings;

    private void Start() {
        EventManager.StartListening("optionsSFXVolumeChanged", UpdateVolume);
        EventManager.StartListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", StartWindAudio);
        audioSettings = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
    }

    private void OnDestroy() {
        EventManager.StopListening("optionsSFXVolumeChanged", UpdateVolume);
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", StartWindAudio);
    }

    private void StartWindAudio(object[] puzzleType) {
        // Solving any other puzzle type is ignored.
        if((PuzzleTypes)puzzleType[0] == PuzzleTypes.THEATER) {
            snowstorm.SetActive(true);
            windSource.clip = windClip;
            windSource.volume = audioSettings.GetSoundFXVolume();
            windSource.loop = true;
            StartCoroutine(AudioFading.FadeIn(windSource, 3.0f));
        }
    }

    private void UpdateVolume(object[] volume) {
        windSource.volume = (float)volume[0];
    }
}
