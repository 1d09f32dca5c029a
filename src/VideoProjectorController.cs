/*
 * Allows film playback only when three conditions hold: a film roll is placed, the generator is
 * on, and nothing is already playing. A play-button press under those conditions raises
 * CHESS_PUZZLE_PLAY_FILM_PROJECTOR. Generator on and off events are relayed by RPC to all clients
 * to set generatorIsOn. Losing power while playing raises the stop event.
 */
using UnityEngine;

public class VideoProjectorController : MonoBehaviour {
	bool filmRollPlaced;
	bool generatorIsOn;
	bool videoIsPlaying;

	void Start () {
		EventManager.StartListening("CHESS_PUZZLE_FILM_ROLL_PLACED", FilmRollPlaced);
		EventManager.StartListening("CHESS_PUZZLE_GENERATOR_TURNED_ON", GeneratorOn);
		EventManager.StartListening("CHESS_PUZZLE_GENERATOR_TURNED_OFF", GeneratorOff);
		EventManager.StartListening("CHESS_PUZZLE_PLAY_FILM_PRESSED", PlayButtonPressed);
		EventManager.StartListening("CHESS_PUZZLE_STOP_FILM_PROJECTOR", VideoStoppedPlaying);
	}

	void OnDestroy() {
		EventManager.StopListening("CHESS_PUZZLE_FILM_ROLL_PLACED", FilmRollPlaced);
		EventManager.StopListening("CHESS_PUZZLE_GENERATOR_TURNED_ON", GeneratorOn);
		EventManager.StopListening("CHESS_PUZZLE_GENERATOR_TURNED_OFF", GeneratorOff);
		EventManager.StopListening("CHESS_PUZZLE_PLAY_FILM_PRESSED", PlayButtonPressed);
		EventManager.StopListening("CHESS_PUZZLE_STOP_FILM_PROJECTOR", VideoStoppedPlaying);
	}

	void PlayButtonPressed(object[] obj) {
		if(generatorIsOn && !videoIsPlaying && filmRollPlaced) {
			EventManager.TriggerEvent("CHESS_PUZZLE_PLAY_FILM_PROJECTOR");
			// Set right after triggering, so repeated presses are ignored until a stop event
			// clears it.
			videoIsPlaying = true;
		}
	}

	void FilmRollPlaced(object[] obj) {
		filmRollPlaced = true;
	}

	void VideoStoppedPlaying(object[] obj) {
		videoIsPlaying = false;
	}

	void GeneratorOff(object[] obj) {
		// Each client relays its local generator event to all clients, so with two clients each
		// one receives the RPC twice.
		GetComponent<PhotonView>().RPC("NetworkGeneratorOff", PhotonTargets.All);
	}

	void GeneratorOn(object[] obj) {
		GetComponent<PhotonView>().RPC("NetworkGeneratorOn", PhotonTargets.All);
	}

	[PunRPC]
	void NetworkGeneratorOn() {
		generatorIsOn = true;
	}

	[PunRPC]
	void NetworkGeneratorOff() {
		if(videoIsPlaying)
			EventManager.TriggerEvent("CHESS_PUZZLE_STOP_FILM_PROJECTOR");
		generatorIsOn = false;
	}
}
