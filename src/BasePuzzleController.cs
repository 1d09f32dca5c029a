/*
 * Supplies the shared start and timeout logic for puzzles driven by the event bus. Start
 * subscribes to the start-slab and timer-expired events and then calls the subclass's
 * RegisterListeners, and OnDestroy mirrors this with RemoveListeners. A start event begins the
 * puzzle once, and a timer expiry ends the game only while the puzzle is started and not yet
 * finished.
 */
using UnityEngine;

public abstract class BasePuzzleController : MonoBehaviour
{
    public PuzzleTypes puzzleType;
    public float puzzleTimeInSeconds;
    protected bool puzzleStarted;
    protected bool puzzleFinished;
    protected string causeOfDeath;

    private void Start()
    {
        EventManager.StartListening("PUZZLE_EVENT_PLAYER_STEPPED_ON_START_PUZZLE_SLAB", OnPuzzleStartTrigger);
        EventManager.StartListening("gotGameOverTimerExpired", timerExpired);
        RegisterListeners();
    }
    private void OnDestroy()
    {
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_STEPPED_ON_START_PUZZLE_SLAB", OnPuzzleStartTrigger);
        EventManager.StopListening("gotGameOverTimerExpired", timerExpired);
        RemoveListeners();
    }
    protected abstract void RegisterListeners();
    protected abstract void RemoveListeners();
    protected void OnPuzzleStartTrigger(object[] p)
    {
        // The payload is [PuzzleTypes, player GameObject]. Events for other puzzle types are
        // ignored, and the started and finished flags stop a second trigger from restarting the
        // puzzle.
        if ((PuzzleTypes)p[0] != puzzleType) { return; }
        if(!puzzleStarted && !puzzleFinished)
        {
            puzzleStarted = true;
            StartPuzzle((GameObject)p[1]);
        }
    }

    protected abstract void StartPuzzle(GameObject playerThatTriggeredIt);
    protected abstract void OnPuzzleFail();
    protected abstract void OnPuzzleSolved();
    protected abstract void CheckSolution();

    private void timerExpired(object[] args)
    {
        if (puzzleStarted && !puzzleFinished)
        {
            Debug.Log("[BasePuzzleController]: CauseOfDeath: "+causeOfDeath);
            EventManager.TriggerEvent("gameGameOver", new object[2] { false, causeOfDeath});
        }
    }
}
