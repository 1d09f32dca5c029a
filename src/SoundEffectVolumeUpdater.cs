/*
 * Keeps the AudioSource on this GameObject at the sound effects volume: it reads the volume from
 * the options in Start and then takes it from each volume-changed event.
 */
using UnityEngine;

public class SoundEffectVolumeUpdater : MonoBehaviour {

	private OptionsModel audioSettings;
	private AudioSource audioSource;

	// Use this for initialization
	void Start () {
		EventManager.StartListening("optionsSFXVolumeChanged", UpdateVolume);

		audioSettings = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
		audioSource = GetComponent<AudioSource>();
		// Without an AudioSource both updates are skipped, though the listener stays registered.
		if (audioSource != null)
		{
			audioSource.volume = audioSettings.GetSoundFXVolume();
		}
	}

	private void OnDestroy()
	{
		EventManager.StopListening("optionsSFXVolumeChanged", UpdateVolume);
	}

	private void UpdateVolume(object[] value)
	{
		if(audioSource != null)
		{
			// The event's first argument must be a boxed float, or this cast throws.
			audioSource.volume = (float)value[0];
		}
	}
}
