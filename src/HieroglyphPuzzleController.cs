/*
 * Runs the hieroglyph puzzle over the network. The master picks a random solution index and
 * resends it by RPC every 2 seconds until a non-master client confirms it. Every client then
 * stores the solution and announces it to the painting. Slab place and pickup events update that
 * solution's slots, and once all three are filled an RPC tells every client whether the puzzle is
 * solved or failed. A failure resets slots and slabs and clears perfectPlay. A solve raises the
 * solved events, opens doors after a second on the master, and awards achievements.
 */
using System;
using System.Linq;
using UnityEngine;

public class HieroglyphPuzzleController : BasePuzzleController
{
    public DoorView[] doorsToOpen;
    public HieroglyphSolutionModel[] solutions;

    private HieroglyphSolutionModel currentSolution;

    //Multiplayer implementation
    private int solutionIndex;
    private bool perfectPlay = true;

    private PlayerInfoModel pModel;

    protected override void RegisterListeners()
    {
        EventManager.StartListening("HIEROGLYPH_PUZZLE_HIEROGLYPH_SLAB_PLACED_IN_SLOT", OnSlabPlacedInSlot);
        EventManager.StartListening("INTERACTION_ITEM_PICKEDUP", OnItemPickedUp);
        EventManager.StartListening("calculatePuzzleSolution", SetSolution);

        pModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
    }

    private void SendSolutionToClient()
    {
        GetComponent<PhotonView>().RPC("SendSolutionRPC", PhotonTargets.All, solutionIndex);
    }

    protected override void RemoveListeners()
    {
        EventManager.StopListening("HIEROGLYPH_PUZZLE_HIEROGLYPH_SLAB_PLACED_IN_SLOT", OnSlabPlacedInSlot);
        EventManager.StopListening("INTERACTION_ITEM_PICKEDUP", OnItemPickedUp);
        EventManager.StopListening("calculatePuzzleSolution", SetSolution);
    }

    private void SetSolution(object[] puzzle)
    {
        // The event carries the puzzle type in slot 0, and only this controller's type goes on.
        if ((PuzzleTypes)puzzle[0] == puzzleType)
        {
            if (PhotonNetwork.isMasterClient)
            {
                // Random.Range with ints excludes the upper bound, so 3 solutions give 0, 1 or 2,
                // always a valid index.
                solutionIndex = UnityEngine.Random.Range(0, solutions.Length);
                Debug.Log("SetSolutionAtStart: " + solutionIndex);

                // Resends at once and then every 2 seconds. The first ClientHasSolution from any
                // client cancels it.
                InvokeRepeating("SendSolutionToClient", 0, 2);
            }
            
        }
    }

    private void OnSlabPlacedInSlot(object[] s)
    {
        HieroglyphSlabModel slab = (HieroglyphSlabModel)s[0];

        // Placements made before SendSolutionRPC arrives are ignored.
        if (currentSolution != null)
        {
            currentSolution.PlaceSlabInSlot(slab);
            CheckSolution();
        }
    }

    private void OnItemPickedUp(object[] item)
    {
        // Pickups without a HieroglyphSlabModel give null and are skipped.
        HieroglyphSlabModel slab = ((BasePickup)item[0]).gameObject.GetComponent<HieroglyphSlabModel>();

        if (slab != null)
        {
            if (currentSolution != null)
            {
                currentSolution.RemoveSlabFromSlot(slab);
            }
        }
    }

    private void OpenDoorsOnPuzzleSolved()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Only the master raises the unlock, so each door gets one request.
            foreach (DoorView door in doorsToOpen)
            {
                EventManager.TriggerEvent("INTERACTION_DOOR_UNLOCK", door.photonView.viewID, true);
            }
        }
    }

    /// <summary>
    /// Called after every placement. Nothing happens until all three slots are filled, and the
    /// result goes to all clients by RPC.
    /// </summary>
    protected override void CheckSolution()
    {
        //check if all slots are taken
        if (currentSolution.AllSlotsAreTaken())
        {
            if (currentSolution.SolutionIsCorrect())
            {
                GetComponent<PhotonView>().RPC("HieroglyphPuzzleSolved", PhotonTargets.All);
            }
            else
            {
                GetComponent<PhotonView>().RPC("HieroglyphPuzzleFailed", PhotonTargets.All);
            }
        }
    }

    [PunRPC]
    private void HieroglyphPuzzleSolved()
    {
        OnPuzzleSolved();
    }

    [PunRPC]
    private void HieroglyphPuzzleFailed()
    {
        OnPuzzleFail();
    }

    //reset the puzzle
    protected override void OnPuzzleFail()
    {
        // Clears the placed slabs first. The reset event then sends slabs and slot views back to
        // empty.
        currentSolution.ResetSlots();
        EventManager.TriggerEvent("HIEROGLYPH_PUZZLE_RESET_HIEROGLYPH_SLABS");
        EventManager.TriggerEvent(PuzzleEventTypes.PLAYER_FAILS, PuzzleTypes.HIEROGLYPH);
        perfectPlay = false;
    }

    protected override void OnPuzzleSolved()
    {
        // Solved and not started, as the base controller's flags.
        puzzleFinished = true;
        puzzleStarted = false;
        EventManager.TriggerEvent(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE, PuzzleTypes.HIEROGLYPH);
        EventManager.TriggerEvent("HIEROGLYPH_PUZZLE_STOP_CLUSTER_LIGHT_OUT");
        //open doors
        Invoke("OpenDoorsOnPuzzleSolved", 1f);

        // This is called inside an RPC on every client, so each one runs the achievement check once.
        HieroglyphAchievemtsUnlocked();
    }

    /// <summary>
    /// Marked as an RPC but called directly from OnPuzzleSolved, which already runs on every
    /// client.
    /// </summary>
    [PunRPC]
    private void HieroglyphAchievemtsUnlocked()
    {
        //Achievement check
        if (pModel.GetUserRole() == (int)SpawnPointView.PLAYER_ROLE.ROLE_ONE)
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PAINTING_PUZZLE_ROAM");
        }
        else
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PAINTING_PUZZLE_STUDY");
        }

        //Check Perfect Play
        if (perfectPlay)
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_PAINTING_PUZZLE");
        }
        EventManager.TriggerEvent(PuzzleEventTypes.PUZZLE_PERFECT_PLAY_STATUS, perfectPlay, false);
    }

    protected override void StartPuzzle(GameObject playerThatTriggeredIt)
    {
        // Only the master sends the start RPC, so the timer, cluster event and door slam run once
        // on each client.
        if (PhotonNetwork.isMasterClient)
        {
            GetComponent<PhotonView>().RPC("SendChosenSolutionRPCHieroglyph", PhotonTargets.All);
        }
        // Runs on every client where StartPuzzle is called, and saves the cause of death at once.
        GameOverModel model = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        model.SetCauseOfDeath("Darkness took over");
        ModelManager.instance.SaveData();
    }

    [PunRPC]
    private void SendChosenSolutionRPCHieroglyph()
    {
        EventManager.TriggerEvent("gotStartGameOverTimer", puzzleTimeInSeconds, puzzleType);
        EventManager.TriggerEvent("HIEROGLYPH_PUZZLE_START_TIMER_FOR_CLUSTER");
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.DOOR_SLAM_SOUND, transform.position);
    }

    [PunRPC]
    private void SendSolutionRPC(int solutionIndex)
    {
        currentSolution = solutions[solutionIndex];
        Debug.Log("solutionIndex: " + solutionIndex);
        // Listeners such as MultiImagePaintingView take the painting from this solution.
        EventManager.TriggerEvent("HIEROGLYPH_PUZZLE_SET_HIEROGLYPH_SOLUTION", currentSolution);

        // The master set the index itself, so only other clients confirm, which stops the resend
        // loop.
        if (!PhotonNetwork.isMasterClient)
        {
            GetComponent<PhotonView>().RPC("ClientHasSolution", PhotonTargets.MasterClient);
        }
    }

    [PunRPC]
    public void ClientHasSolution()
    {
        CancelInvoke("SendSolutionToClient");

    }
}
