/*
 * On each player entry it plays audioClip on audioSource at the options volume with the chosen
 * loop setting. One clip length later, a non-looping setup stops the sound and deactivates this
 * GameObject, so no further triggers occur.
 */
using UnityEngine;

public class SoundOnTriggerEnter : MonoBehaviour {

	public AudioSource audioSource;
	public AudioClip audioClip;
	public bool shouldLoop;

	private OptionsModel audioSettings;

	void Start()
	{
		audioSettings = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;

		EventManager.StartListening("optionsSFXVolumeChanged", UpdateVolume);
	}

	private void OnDestroy()
	{
		EventManager.StopListening("optionsSFXVolumeChanged", UpdateVolume);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			audioSource.clip = audioClip;
			// The volume is read fresh on each entry; after that, changes arrive through
			// UpdateVolume.
			audioSource.volume = audioSettings.GetSoundFXVolume();
			audioSource.loop = shouldLoop;
			audioSource.Play();

			// StopAudio is scheduled even when looping, but then does nothing, and each entry
			// schedules another call.
			Invoke("StopAudio", audioClip.length);
		}
	}

	private void StopAudio()
	{
		if(!shouldLoop)
        {
			audioSource.Stop();
			gameObject.SetActive(false);
		}
	}

	private void UpdateVolume(object[] volume)
	{
		audioSource.volume = (float) volume[0];
	}
}
