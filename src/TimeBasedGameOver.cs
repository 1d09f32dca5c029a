/*
 * Runs a shared countdown that ends in gotGameOverTimerExpired. Events start, stop, pause, resume,
 * shift and speed up the timer. Only the master subtracts time, and OnPhotonSerializeView streams
 * timeLeft from the master to the other client. Both peers check for expiry in Update, so each
 * raises the expiry event locally once its value reaches zero.
 */
using UnityEngine;

public class TimeBasedGameOver : Photon.MonoBehaviour, IPunObservable
{
	#region public variables
	public float timeLeft;
	#endregion
	#region private variables
	bool timerStarted;
	float pausedTime;
	float timeStep;
    /// <summary>
    /// Multiplier on elapsed time; each increase event adds 0.3, so after two it is 1.6 and 10 real
    /// seconds remove 16.
    /// </summary>
    float timerSpeed = 1f;
	#endregion

	#region Initialization
	/// <summary>
	/// Start all the EventListeners
	/// </summary>
	private void Start()
	{
		EventManager.StartListening("gotStartGameOverTimer", StartGameOverTimer);
		EventManager.StartListening("gotStopGameOverTimer", StopGameOverTimer);
		EventManager.StartListening("gotResumeGameOverTimer", ResumeGameOverTimer);
		EventManager.StartListening("gotPauseGameOverTimer", PauseGameOverTimer);
		EventManager.StartListening("gotChangeGameOverTimer", ChangeGameOverTimer);
        EventManager.StartListening("gotIncreaseGameOverTimer", IncreaseGameOverTimer);
        EventManager.StartListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", OnPuzzleSolved);
    }

	/// <summary>
	/// Remove all the listeners when the gameobject is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		EventManager.StopListening("gotStartGameOverTimer", StartGameOverTimer);
		EventManager.StopListening("gotStopGameOverTimer", StopGameOverTimer);
		EventManager.StopListening("gotResumeGameOverTimer", ResumeGameOverTimer);
		EventManager.StopListening("gotPauseGameOverTimer", PauseGameOverTimer);
		EventManager.StopListening("gotChangeGameOverTimer", ChangeGameOverTimer);
        EventManager.StopListening("gotIncreaseGameOverTimer", IncreaseGameOverTimer);
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", OnPuzzleSolved);
    }
	#endregion

	#region GameLoop
    private void OnPuzzleSolved(object[] puzzleType)
    {
        StopGameOverTimer(null);
    }

	/// <summary>
	/// Check if the timer is running and lower the time.
	/// </summary>
    void Update()
    {     
        if (timerStarted && PhotonNetwork.isMasterClient)
        {
            timeLeft -= Time.deltaTime * timerSpeed;
        }

        // Stopping first clears timerStarted, so expiry fires once per run.
        if (timerStarted && timeLeft <= 0)
        {
            StopGameOverTimer(null);
            Debug.Log("Game over in update");
            EventManager.TriggerEvent("gotGameOverTimerExpired");
        }
    }
	#endregion

	#region Synchronization
	/// <summary>
	/// Sync the timer with the other client
	/// </summary>
	/// <param name="stream"></param>
	/// <param name="info"></param>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (PhotonNetwork.isMasterClient)
        {
            stream.SendNext(timeLeft);
        }
        else
        {
            // The master writes and the client reads on each serialization, so the client skips
            // its own decrement and its value follows the master's.
            timeLeft = (float)stream.ReceiveNext();
        }
    }
	#endregion

	#region Extra Functions
	/// <summary>
	/// Format the time so it's more readable
	/// </summary>
	/// <param name="time"></param>
	/// <returns>string of the time</returns>
	public string FormatGameOverTime(float time)
    {
        // For 125.7 seconds, min is 2 and sec floors 5.7 to 5, giving 2:05.
        int min = Mathf.FloorToInt(time / 60);
        int sec = Mathf.FloorToInt(time - (min * 60));
        return string.Format("{0:0}:{1:00}", min, sec);
    }
	#endregion

	#region Events
	private void StartGameOverTimer(object[] time)
    {
        // The payload is unboxed to float, so a boxed int or double throws InvalidCastException.
        timeLeft = (float)time[0];
        timerStarted = true;
    }

    private void StopGameOverTimer(object[] time)
    {
        timeLeft = 0;
        pausedTime = 0;
        timerStarted = false;
    }

    private void ChangeGameOverTimer(object[] time)
    {
        // Adds a signed amount; a negative value shortens the remaining time.
        timeLeft += (float)time[0];
    }

    private void ResumeGameOverTimer(object[] time)
    {
        // Restores the value saved by the last pause. After a stop that value is 0, so the next
        // Update expires the timer at once.
        timeLeft = pausedTime;
        timerStarted = true;
    }

    private void PauseGameOverTimer(object[] time)
    {
        pausedTime = timeLeft;
        timerStarted = false;
    }

    private void IncreaseGameOverTimer(object[] time)
    {
        timerSpeed += 0.3f;
    }
	#endregion
}
