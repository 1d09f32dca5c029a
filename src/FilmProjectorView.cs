/*
 * Plays the projector's start, running and shutdown sounds and toggles its light in response to
 * the play and stop events. Play starts the start clip and, 2.5 seconds later, swaps in the
 * looping running clip. Stop cancels that pending swap and plays the shutdown clip.
 */
using UnityEngine;

public class FilmProjectorView : MonoBehaviour {
	public Light projectorLight;
	public AudioClip projectorStartSound;
	public AudioClip projectorPlayingSound;
	public AudioClip projectorShutdownSound;
	
	AudioSource audioSource;
	OptionsModel optionsModel;
	bool videoIsPlaying;

	void Start () {
		EventManager.StartListening("CHESS_PUZZLE_STOP_FILM_PROJECTOR", OnFilmScreenStop);
		EventManager.StartListening("CHESS_PUZZLE_PLAY_FILM_PROJECTOR", OnFilmScreenPlay);
		EventManager.StartListening("optionsSFXVolumeChanged", OnSFXVolumeChanged);

		projectorLight.gameObject.SetActive(false);
		audioSource = GetComponent<AudioSource>();
		optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
		audioSource.volume = optionsModel.GetSoundFXVolume();
	}

	void OnDestroy()
    {
        EventManager.StopListening("CHESS_PUZZLE_STOP_FILM_PROJECTOR", OnFilmScreenStop);
        EventManager.StopListening("CHESS_PUZZLE_PLAY_FILM_PROJECTOR", OnFilmScreenPlay);
        EventManager.StopListening("optionsSFXVolumeChanged", OnSFXVolumeChanged);
    }

	void OnFilmScreenPlay(object[] obj) {
		videoIsPlaying = true;
		audioSource.clip = projectorStartSound;
		audioSource.loop = false;
		audioSource.volume = optionsModel.GetSoundFXVolume();
		audioSource.Play();
		// Invoked by name, so OnFilmScreenStop must cancel it or the running loop would start
		// after shutdown.
		Invoke("PlayProjectorPlayingSound", 2.5f);
		projectorLight.gameObject.SetActive(true);
	}

	void OnFilmScreenStop(object[] obj) {
		// Stop events while idle are ignored, so no shutdown sound plays without a prior play.
		if(videoIsPlaying) {
			CancelInvoke("PlayProjectorPlayingSound");
			audioSource.Stop();
			audioSource.clip = projectorShutdownSound;
			audioSource.loop = false;
			audioSource.volume = optionsModel.GetSoundFXVolume();
			audioSource.Play();
			videoIsPlaying = false;
			projectorLight.gameObject.SetActive(false);
		}
	}

	void PlayProjectorPlayingSound() {
		audioSource.Stop();
		audioSource.clip = projectorPlayingSound;
		audioSource.loop = true;
		audioSource.volume = optionsModel.GetSoundFXVolume();
		audioSource.Play();
	}

	void OnSFXVolumeChanged(object[] obj) {
		// The payload is ignored; the volume is re-read from the model.
		audioSource.volume = optionsModel.GetSoundFXVolume();
	}
}
