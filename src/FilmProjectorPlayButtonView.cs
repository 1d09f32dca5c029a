/*
 * Enables the play button after the projector crank is used, and disables it when the generator
 * turns off or the film stops. Interaction raises CHESS_PUZZLE_PLAY_FILM_PRESSED only while
 * enabled. IsInteractable always returns true, so the real gate is isEnabled inside OnInteraction.
 */
using UnityEngine;

public class FilmProjectorPlayButtonView : MonoBehaviour, IInteractable {
	/// <summary>
	/// Starts false, so the button does nothing until the crank event arrives.
	/// </summary>
	bool isEnabled;
	void Start () {
		EventManager.StartListening("CHESS_PUZZLE_PROJECTOR_CRANK_USED", OnProjectorCrankUsed);
		EventManager.StartListening("CHESS_PUZZLE_GENERATOR_TURNED_OFF", OnGeneratorTurnedOff);
		EventManager.StartListening("CHESS_PUZZLE_STOP_FILM_PROJECTOR", VideoStoppedPlaying);
	}

	void OnDestroy()
    {
		EventManager.StopListening("CHESS_PUZZLE_PROJECTOR_CRANK_USED", OnProjectorCrankUsed);
        EventManager.StopListening("CHESS_PUZZLE_GENERATOR_TURNED_OFF", OnGeneratorTurnedOff);
        EventManager.StopListening("CHESS_PUZZLE_STOP_FILM_PROJECTOR", VideoStoppedPlaying);
    }

	void VideoStoppedPlaying(object[] obj) {
		isEnabled = false;
	}

	void OnProjectorCrankUsed(object[] obj) {
		isEnabled = true;
	}

	void OnGeneratorTurnedOff(object[] obj) {
		isEnabled = false;
	}

	public void OnInteraction(int playerPhotonId)
	{
		if(isEnabled) {
			EventManager.TriggerEvent("CHESS_PUZZLE_PLAY_FILM_PRESSED");
		}
	}
	
	public string GetUseIndicator()
	{
		return "Play film";
	}

    public float GetInteractDistance()
    {
        return 3f;
    }

    public void OnPointedAt()
    {
    }

    public void OnPointedAtLeave()
    {
    }

    public bool IsInteractable()
    {
        return true;
    }
}
