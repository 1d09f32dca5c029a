/*
 * Plays non-spatial sound effects on one shared AudioSource. Each play event replaces the current
 * clip and restarts the source at the options' SFX volume with looping off. SFX volume events set
 * the source's volume directly.
 */
using UnityEngine;

public class OneShot2DAudioController : MonoBehaviour
{
    public AudioSource audioSource;

    private OptionsModel audioOptions;
    
    private void Start()
    {
        EventManager.StartListening(SoundEventTypes.PLAY_2D_AUDIO, Play2DAudio);
        EventManager.StartListening("optionsSFXVolumeChanged", UpdateVolume);

        audioOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        audioSource.volume = audioOptions.GetSoundFXVolume();
    }

    private void OnDestroy()
    {
        EventManager.StopListening(SoundEventTypes.PLAY_2D_AUDIO, Play2DAudio);
        EventManager.StopListening("optionsSFXVolumeChanged", UpdateVolume);
    }

    private void Play2DAudio(object[] audio)
    {
        // A null clip is ignored, leaving whatever is already playing untouched.
        if ((AudioClip) audio[0] == null)
            return;

        audioSource.volume = audioOptions.GetSoundFXVolume();
        audioSource.loop = false;
        audioSource.clip = (AudioClip) audio[0];
        // Play restarts the source with the new clip, so a new effect cuts off the previous one.
        audioSource.Play();
    }

    private void UpdateVolume(object[] volume)
    {
        audioSource.volume = (float) volume[0];
    }
}
