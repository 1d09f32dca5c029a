/*
 * Runs the chess puzzle's move counting, checking and rewards on top of the shared puzzle base.
 * Every SET_CHESS_TURN_SIDE event lowers a move counter, and once the counter drops below
 * checkSolutionMovesLeft the board is asked to check itself with the moves left. A wrong answer
 * raises a fail event, clears perfect play and resets the board, which also resets the counter. A
 * correct answer goes out as an RPC to all clients, and each one marks the puzzle finished,
 * unlocks the doors and grants achievements. Starting the puzzle also starts the freeze timer and
 * the camera frost effect.
 */
using TeamUtility.IO;
using UnityEngine;

public class ChessPuzzleController : BasePuzzleController
{
    public int totalChessMoves;
    /// <summary>
    /// Threshold for the counter in OnTurnUpdate; a check runs on every turn event while the
    /// counter is below it.
    /// </summary>
    public int checkSolutionMovesLeft;
    public DoorView[] doorsOpenOnComplete;

    private int chessMovesLeft;
    private PlayerInfoModel pModel;
    /// <summary>
    /// Starts true and is cleared by any failure; nothing here sets it back.
    /// </summary>
    private bool perfectPlay = true;

    protected override void CheckSolution()
    {
        EventManager.TriggerEvent(ChessPuzzleEventTypes.CHESS_CHECK_SOLUTION, new object[] { chessMovesLeft });
    }

    protected override void OnPuzzleFail()
    {
        EventManager.TriggerEvent(ChessPuzzleEventTypes.CHESS_RESET_BOARD);
        perfectPlay = false;
    }

    protected override void OnPuzzleSolved()
    {
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", new object[] { PuzzleTypes.CHESS});

        for(int i=0; i < doorsOpenOnComplete.Length; i++)
        {
            if (doorsOpenOnComplete[i] != null)
            {
                // Null entries are skipped; each unlock event carries the door's Photon view ID
                // and true.
                EventManager.TriggerEvent("INTERACTION_DOOR_UNLOCK", new object[2] {doorsOpenOnComplete[i].photonView.viewID, true});
            }
        }
        // OnSolutionCorrectRPC runs this on every client, so each unlocks its own with its own role.
        ChessPuzzleAchievementsUnlocked();
    }

    protected override void RegisterListeners()
    {
        EventManager.StartListening(ChessPuzzleEventTypes.SET_CHESS_TURN_SIDE, OnTurnUpdate);
        EventManager.StartListening(ChessPuzzleEventTypes.CHESS_SOLUTION_CORRECT, OnSolutionCorrect);
        EventManager.StartListening(ChessPuzzleEventTypes.CHESS_SOLUTION_WRONG, OnSolutionWrong);
        EventManager.StartListening(ChessPuzzleEventTypes.CHESS_RESET_BOARD, OnResetChessPuzzle);
        // Fetched here because the base Start calls RegisterListeners; the role check for
        // achievements reads it.
        pModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
    }

    protected override void RemoveListeners()
    {
        EventManager.StopListening(ChessPuzzleEventTypes.SET_CHESS_TURN_SIDE, OnTurnUpdate);
        EventManager.StopListening(ChessPuzzleEventTypes.CHESS_SOLUTION_CORRECT, OnSolutionCorrect);
        EventManager.StopListening(ChessPuzzleEventTypes.CHESS_SOLUTION_WRONG, OnSolutionWrong);
        EventManager.StopListening(ChessPuzzleEventTypes.CHESS_RESET_BOARD, OnResetChessPuzzle);
    }

    private void OnResetChessPuzzle(object[] arg0)
    {
        // The extra 1 offsets the next line, whose turn event reaches OnTurnUpdate and decrements
        // at once. For example, totalChessMoves 3 gives 4 here, then 3 after the event.
        chessMovesLeft = totalChessMoves + 1;
        EventManager.TriggerEvent(ChessPuzzleEventTypes.SET_CHESS_TURN_SIDE, new object[] { ChessPiece.Side.WHITE });
    }

    protected override void StartPuzzle(GameObject playerThatTriggeredIt)
    {
        // Uses the same offset as a reset. With totalChessMoves 3 and checkSolutionMovesLeft 3,
        // the start leaves 3 and runs no check, the first move leaves 2 and checks with 2 left,
        // and the third move leaves 0, where a correct board wins.
        chessMovesLeft = totalChessMoves + 1;
        EventManager.TriggerEvent(ChessPuzzleEventTypes.SET_CHESS_TURN_SIDE, new object[] { ChessPiece.Side.WHITE });
        EventManager.TriggerEvent("gotStartGameOverTimer", new object[] { puzzleTimeInSeconds,puzzleType});
        // The payload is the triggering player's Photon owner ID and the time limit.
        EventManager.TriggerEvent("playerStartCameraFrostEffect", new object[2] { playerThatTriggeredIt.GetPhotonView().ownerId, puzzleTimeInSeconds});
        GameOverModel gameOverModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        gameOverModel.SetCauseOfDeath("Froze to Death");
    }

    private void OnSolutionWrong(object[] arg0)
    {
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_FAILS", new object[] { PuzzleTypes.CHESS});
        OnPuzzleFail();
    }

    private void OnSolutionCorrect(object[] arg0)
    {
        // PhotonTargets.All includes this client, so the finish logic runs here through the RPC as
        // well.
        GetComponent<PhotonView>().RPC("OnSolutionCorrectRPC", PhotonTargets.All);
    }

    [PunRPC]
    private void ChessPuzzleAchievementsUnlocked()
    {
        // Role one gets the roam achievement, and any other role gets the study one.
        if(pModel.GetUserRole() == (int)SpawnPointView.PLAYER_ROLE.ROLE_ONE) { 
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", new object[] { "CHESS_PUZZLE_ROAM" }); 
        }
        else
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", new object[] { "CHESS_PUZZLE_STUDY" });
        }

        if (perfectPlay) { EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", new object[] { "PERFECT_PLAY_CHESS_PUZZLE" }); }
        EventManager.TriggerEvent("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS", new object[2] { perfectPlay, false });
    }

    [PunRPC]
    private void OnSolutionCorrectRPC()
    {
        puzzleFinished = true;
        puzzleStarted = false;

        OnPuzzleSolved();
    }

    private void OnTurnUpdate(object[] arg0)
    {
        chessMovesLeft--;
        if(chessMovesLeft < checkSolutionMovesLeft) {
            CheckSolution();
        }
    }
}
