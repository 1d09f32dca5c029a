/*
 * Runs the generator for every client. Barometer completion and the generator turning off both
 * re-enable the crank and play the humming loop. Using the crank sends ToggleGeneratorRPC(true) to
 * all clients, and each client raises CHESS_PUZZLE_GENERATOR_TURNED_ON locally. That handler sets
 * snow intensity 10 for the local player, plays the warm-up clip followed by the running loop, and
 * unlocks the listed doors.
 */
using UnityEngine;

public class GeneratorController : Photon.MonoBehaviour {
	public float minSecondsGeneratorTurnsOff;
	public float maxSecondsGeneratorTurnsOff;
	public DoorView[] doorsOpenedOnPowerTurnedOn;
	public AudioClip generatorHummingLoop;
	public AudioClip generatorOnLoop;
	public AudioClip generatorWarmingUpSound;

	AudioSource audioSource;
	OptionsModel optionsModel;
    private void Start() {
        EventManager.StartListening("CHESS_PUZZLE_GENERATOR_BAROMETER_COMPLETED", OnBarometerCompleted);
        EventManager.StartListening("CHESS_PUZZLE_GENERATOR_TURNED_OFF", OnGeneratorTurnedOff);
        EventManager.StartListening("CHESS_PUZZLE_GENERATOR_CRANK_USED", OnGeneratorCrankUsed);
        EventManager.StartListening("CHESS_PUZZLE_GENERATOR_TURNED_ON", OnGeneratorTurnedOn);
        EventManager.StartListening("optionsSFXVolumeChanged", OnSfxVolumeChanged);

        audioSource = GetComponent<AudioSource>();
		optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        audioSource.volume = optionsModel.GetSoundFXVolume();
    }

	void OnDestroy()
    {
        EventManager.StopListening("CHESS_PUZZLE_GENERATOR_BAROMETER_COMPLETED", OnBarometerCompleted);
        EventManager.StopListening("CHESS_PUZZLE_GENERATOR_TURNED_OFF", OnGeneratorTurnedOff);
        EventManager.StopListening("CHESS_PUZZLE_GENERATOR_CRANK_USED", OnGeneratorCrankUsed);
        EventManager.StopListening("CHESS_PUZZLE_GENERATOR_TURNED_ON", OnGeneratorTurnedOn);
        EventManager.StopListening("optionsSFXVolumeChanged", OnSfxVolumeChanged);
    }

    private void OnSfxVolumeChanged(object[] obj)
    {
        this.audioSource.volume = optionsModel.GetSoundFXVolume();
    }

	[PunRPC]
	void ToggleGeneratorRPC(bool isOn) {
		if(isOn)
			EventManager.TriggerEvent("CHESS_PUZZLE_GENERATOR_TURNED_ON");
		else
			EventManager.TriggerEvent("CHESS_PUZZLE_GENERATOR_TURNED_OFF");
	}

	void OnGeneratorTurnedOn(object[] obj) {
		// The payload is intensity 10 and the local player's ID.
		EventManager.TriggerEvent("CHESS_PUZZLE_SET_SNOW_PARTICLE_INTENSITY", new object[]{10f, PhotonNetwork.player.ID});
		Debug.Log("Generator turned on.");

		PlayGeneratorTurnedOnSounds();

		for(int i = 0; i < doorsOpenedOnPowerTurnedOn.Length; ++i) {
			// Doors are identified by their PhotonView viewID.
			EventManager.TriggerEvent("INTERACTION_DOOR_UNLOCK", new object[]{doorsOpenedOnPowerTurnedOn[i].gameObject.GetComponent<PhotonView>().viewID, true});
		}
	}

	void OnGeneratorCrankUsed(object[] obj) {
		// PhotonTargets.All includes the sender, so the local turned-on event also arrives through
		// the RPC rather than directly.
		photonView.RPC("ToggleGeneratorRPC", PhotonTargets.All, true);

		OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.GENERATOR_LEVER_USE, transform.position);
	}

	void OnBarometerCompleted(object[] obj) {
		EventManager.TriggerEvent("CHESS_PUZZLE_GENERATOR_CRANK_TOGGLE", new object[]{true});

		PlayHummingLoop();
	}
	void OnGeneratorTurnedOff(object[] obj) {
		// Same as barometer completion: the crank becomes usable again to restart power.
		EventManager.TriggerEvent("CHESS_PUZZLE_GENERATOR_CRANK_TOGGLE", new object[]{true});

		PlayHummingLoop();
	}

	void PlayHummingLoop() {
		audioSource.clip = generatorHummingLoop;
		audioSource.loop = true;
		audioSource.Play();
	}

	void PlayGeneratorTurnedOnSounds() {
		audioSource.clip = generatorWarmingUpSound;
		audioSource.loop = false;
		audioSource.Play();
		// Switches to the running loop after the warm-up clip's length; the string must match
		// PlayerGeneratorOnLoop exactly.
		Invoke("PlayerGeneratorOnLoop", generatorWarmingUpSound.length);
	}

	void PlayerGeneratorOnLoop() {
		audioSource.clip = generatorOnLoop;
		audioSource.loop = true;
		audioSource.Play();
	}
}
