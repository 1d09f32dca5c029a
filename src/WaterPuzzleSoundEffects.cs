/*
 * Loops the raising sound or the draining sound, swapped on each RAISE_WATER_LEVEL event.
 * OPEN_DOORS fades the sound out over one second and then deactivates the object. The volume
 * follows the sound-effect setting.
 */
using Assets.Scripts.Managers.EventManager;
using Assets.Scripts.Managers.Model;
using Assets.Scripts.Models;
using UnityEngine;

public class WaterPuzzleSoundEffects : MonoBehaviour
{
	public AudioClip waterRaising;
    public AudioClip waterDraining;
    public AudioSource audioSource;

    private OptionsModel audioSettings;

	private void Start()
	{
		EventManager.StartListening(WaterEventTypes.RAISE_WATER_LEVEL, PlayAudio);
		EventManager.StartListening(WaterEventTypes.OPEN_DOORS, StopAudio);
        EventManager.StartListening("optionsSFXVolumeChanged", UpdateVolume);

        audioSettings = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
	}

	private void OnDestroy()
	{
		EventManager.StopListening(WaterEventTypes.RAISE_WATER_LEVEL, PlayAudio);
		EventManager.StopListening(WaterEventTypes.OPEN_DOORS, StopAudio);
        EventManager.StopListening("optionsSFXVolumeChanged", UpdateVolume);
    }

	private void PlayAudio(object[] state)
	{
		if(audioSource.isPlaying)
		{
			// Stops the current loop before the clip changes so the swap takes effect at once.
			audioSource.Stop();
		}
		if((bool)state[0])
		{
            audioSource.clip = waterRaising;
            audioSource.loop = true;
            // The volume is read at each play so a setting changed since the last play is applied.
            audioSource.volume = audioSettings.GetSoundFXVolume();
            audioSource.Play();
        }
        else
        {
            audioSource.clip = waterDraining;
            audioSource.loop = true;
            audioSource.volume = audioSettings.GetSoundFXVolume();
            audioSource.Play();
        }
	}

	private void StopAudio(object[] arg0)
	{
        StartCoroutine(AudioFading.FadeOut(audioSource, 1));
        // The 1.5 s delay lets the 1 s fade finish, since deactivating the object stops its
        // coroutines.
        Invoke("Disable", 1.5f);
    }

    private void Disable()
    {
        gameObject.SetActive(false);
    }

    private void UpdateVolume(object[] volume)
    {
        // The first argument must be a float volume, or the cast throws.
        audioSource.volume = (float)volume[0];
    }
}
