/*
 * Runs the eye-symbol puzzle. The master client picks one solution at random from
 * eyePuzzleSolutions, announces it locally and sends its index to the other clients so every
 * client holds the same solution. Starting the puzzle shows the symbol wall and opens the eyes.
 * Symbol presses are taken in pairs: the second press compares both ids with the chosen solution's
 * glyphIndex, and a miss resets the pair and clears perfectPlay. Solving unlocks the linked doors
 * and sends an RPC in which each client grants role and perfect-play achievements.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class EyePuzzleController : BasePuzzleController {
    public EyePuzzleModel[] eyePuzzleSolutions;
    public DoorView[] doorToOpen;
    public GameObject symbolWall;

    /// <summary>
    /// CheckSolution reads this, so a solution must arrive through SetupSolution or
    /// ReceiveSolutionFromMaster before the second press of a pair.
    /// </summary>
    private EyePuzzleModel chosenSolution;
    /// <summary>
    /// True while waiting for the first press of a pair.
    /// </summary>
    private bool firstPick;
    private int firstId;
    private int secondId;
    /// <summary>
    /// Any failed attempt clears this, and nothing here sets it back, so a single miss rules out
    /// the perfect-play achievement.
    /// </summary>
    private bool perfectPlay = true;
    private PlayerInfoModel pModel;

    protected override void RegisterListeners() {
        EventManager.StartListening(EyesEventTypes.EYES_SYMBOL_PRESS, PlayerPressedGlyph);
        EventManager.StartListening("calculatePuzzleSolution", SetSolution);
        pModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
        firstPick = true;
        // The wall stays hidden until StartPuzzle shows it.
        symbolWall.SetActive(false);
    }

    protected override void RemoveListeners() {
        EventManager.StopListening(EyesEventTypes.EYES_SYMBOL_PRESS, PlayerPressedGlyph);
        EventManager.StopListening("calculatePuzzleSolution", SetSolution);
    }

    protected override void StartPuzzle(GameObject playerThatTriggeredIt) {
        symbolWall.SetActive(true);
        EventManager.TriggerEvent(EyesEventTypes.EYES_TOGGLE);
    }

    /// <summary>
    /// Checks the indexes from the symbols and see whether they match the model
    /// </summary>
    protected override void CheckSolution() {
        // Order matters: pressing ids 3 then 1 against a glyphIndex of {1, 3} fails.
        if (firstId == chosenSolution.glyphIndex[0] && secondId == chosenSolution.glyphIndex[1]) {
            //Correct solution
            OnPuzzleSolved();
        } else {
            //Wrong solution
            OnPuzzleFail();
        }
    }

    
    protected override void OnPuzzleSolved() {
        puzzleFinished = true;
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", new object[] { PuzzleTypes.EYES});
        foreach (DoorView d in doorToOpen) {
            if(d != null) {
                EventManager.TriggerEvent("INTERACTION_DOOR_UNLOCK", new object[] { d.photonView.viewID, true });
            }
        }
        // The door events fire on this client only; the RPC then runs EyePuzzleCompleted on every
        // client, this one included.
        GetComponent<PhotonView>().RPC("EyePuzzleCompleted", PhotonTargets.All, new object[] { });
    }

    [PunRPC]
    private void EyePuzzleCompleted() {
        // Each client checks its own player's role, so each player gets the achievement that
        // matches their side.
        if (pModel.GetUserRole() == (int)SpawnPointView.PLAYER_ROLE.ROLE_ONE) {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", new object[] { "EYES_PUZZLE_ROAM" });
        } else {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", new object[] { "EYES_PUZZLE_STUDY" });
        }
        if (perfectPlay) {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", new object[] { "PERFECT_PLAY_EYES_PUZZLE" });
        }
        EventManager.TriggerEvent("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS", new object[] { perfectPlay, false });
    }


    protected override void OnPuzzleFail() {
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_FAILS", new object[] { PuzzleTypes.EYES });
        EventManager.TriggerEvent(EyesEventTypes.EYE_PUZZLE_FAILED);
        // Returning to the first pick makes the next press start a new pair.
        firstPick = true;
        perfectPlay = false;
    }

    private void SetSolution(object[] puzzle) {
        // Only the master client picks, so the random choice happens once and reaches the other
        // clients as an index.
        if ((PuzzleTypes)puzzle[0] == puzzleType && PhotonNetwork.isMasterClient) {
            SetupSolution();
        }
    }

    private void SetupSolution() {
        // Integer Random.Range excludes the upper bound, so index runs from 0 to Length-1; with an
        // empty array the next line throws.
        int index = Random.Range(0, eyePuzzleSolutions.Length);
        chosenSolution = eyePuzzleSolutions[index];
        EventManager.TriggerEvent(EyesEventTypes.EYE_SOLUTION_SET, new object[] { chosenSolution });
        // PhotonTargets.Others skips the master, which has already raised EYE_SOLUTION_SET locally
        // above.
        GetComponent<PhotonView>().RPC("ReceiveSolutionFromMaster", PhotonTargets.Others, new object[] { index });
        Debug.Log("[EyePuzzleController]: Solution Set");
    }

    [PunRPC]
    private void ReceiveSolutionFromMaster(int index) {
        // The index means the same solution only if eyePuzzleSolutions is in the same order on
        // every client.
        chosenSolution = eyePuzzleSolutions[index];
        EventManager.TriggerEvent(EyesEventTypes.EYE_SOLUTION_SET, new object[] { chosenSolution });
    }

    private void PlayerPressedGlyph(object[] index) {
        // Presses after the puzzle is solved are ignored.
        if (puzzleFinished) {
            return;
        }
        if (firstPick) {
            firstId = (int)index[0];
            firstPick = false;
        } else {
            secondId = (int)index[0];
            // firstPick is not reset after a correct answer; puzzleFinished ends the checks.
            CheckSolution();
        }
    }
}
