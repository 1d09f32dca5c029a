/*
 * Runs the spike puzzle. The master picks a random solution and sends it by RPC, and each client
 * shows it on the book renderers. A plate in the solution frees the path up to its row. Any other
 * plate raises spikes and fails the puzzle, which picks a new solution, restores every obstacle
 * row and clears perfectPlay. The owner of the player who stepped wrong then freezes that player
 * and teleports it back after resetPlayerDelay. When the spike puzzle is solved, every client
 * awards its achievements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class SpikePuzzleController : BasePuzzleController
{
    public Transform playerResetPoint;
    public float resetPlayerDelay = 1;

    public SpikeSolutionModel[] solutions;

    public NavMeshObstacle[] navMeshObstacleRows;

    public MeshRenderer[] openBook;


    //Multiplayer implementation
    private SpikeSolutionModel chosenSolution;
    private PhotonView photonView;
    private bool perfectPlay = true;

    private PlayerInfoModel pModel;

    protected override void CheckSolution()
    {

    }

    protected override void OnPuzzleFail()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // After a failure the master rolls again, and the result may be the same solution.
            photonView.RPC("SendChosenSpikeSolutionRPC", PhotonTargets.All, UnityEngine.Random.Range(0, solutions.Length));
        }
        foreach (NavMeshObstacle obstacle in navMeshObstacleRows)
        {
            obstacle.gameObject.SetActive(true);
        }
        perfectPlay = false;
    }

    protected override void OnPuzzleSolved()
    {
    }

    protected override void RegisterListeners()
    {
        photonView = GetComponent<PhotonView>();
        EventManager.StartListening(SpikeEventTypes.PLAYER_STEPPED_ON_SPIKE_PRESSURE_PLATE, OnPlayerSteppedOnPressurePlate);
        EventManager.StartListening(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE, PuzzleCompleted);

        pModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
    }

    protected override void RemoveListeners()
    {
        EventManager.StopListening(SpikeEventTypes.PLAYER_STEPPED_ON_SPIKE_PRESSURE_PLATE, OnPlayerSteppedOnPressurePlate);
        EventManager.StopListening(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE, PuzzleCompleted);
    }

    private void PuzzleCompleted(object[] arg0)
    {
        if ((PuzzleTypes)arg0[0] == PuzzleTypes.SPIKES)
        {
            // Sent to all clients so each one checks its own player's role.
            photonView.RPC("SpikeAchievementsUnlocked", PhotonTargets.All);
        }
    }

    [PunRPC]
    private void SpikeAchievementsUnlocked()
    {
        if (pModel.GetUserRole() == (int)SpawnPointView.PLAYER_ROLE.ROLE_ONE)
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "SPIKE_PUZZLE_ROAM");
        }
        else
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "SPIKE_PUZZLE_STUDY");
        }

        //Check Perfect Play
        if (perfectPlay)
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_SPIKE_PUZZLE");
        }
        EventManager.TriggerEvent(PuzzleEventTypes.PUZZLE_PERFECT_PLAY_STATUS, perfectPlay, false);
    }

    protected override void StartPuzzle(GameObject playerThatTriggeredIt)
    {
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("SendChosenSpikeSolutionRPC", PhotonTargets.All, UnityEngine.Random.Range(0, solutions.Length));
        }
    }

    [PunRPC]
    private void SendChosenSpikeSolutionRPC(int solutionIndex)
    {
        chosenSolution = solutions[solutionIndex];

        foreach (MeshRenderer book in openBook)
        {
            book.material = chosenSolution.openBookMaterial;
        }
    }

    private void OnPlayerSteppedOnPressurePlate(object[] arg0)
    {
        // Slot 0 holds the plate's view ID and slot 1 the player's view ID.
        SpikePressurePlateSlotView view = PhotonView.Find((int)arg0[0]).GetComponent<SpikePressurePlateSlotView>();
        // The plate is checked against every entry of the sequence, in any order.
        for (int i = 0; i < chosenSolution.solutionSequence.Length; i++)
        {
            if (chosenSolution.solutionSequence[i].slotID == view.slotID)
            {
                // Example: slotID 23 gives row 2, so rows 0 to 2 are turned off and rows 3 and up
                // stay on.
                int row = (int)Mathf.Floor(view.slotID / 10);
                for (int j = 0; j < navMeshObstacleRows.Length; j++)
                {
                    navMeshObstacleRows[j].gameObject.SetActive(j > row);
                }
                return;
            }
        }

        view.RaiseSpikes();
        OnPuzzleFail();

        GameObject player = PhotonView.Find((int)arg0[1]).gameObject;
        // Only the client that owns the player freezes and teleports it, so this runs once per
        // player.
        if (!player.GetComponent<PhotonView>().isMine)
        {
            return;
        }
        EventManager.TriggerEvent("playerTogglePlayerMovement", false);
        StartCoroutine(ResetPlayer(player));
    }

    private IEnumerator ResetPlayer(GameObject player)
    {
        // Movement stays off for resetPlayerDelay seconds before the teleport to playerResetPoint.
        yield return new WaitForSeconds(resetPlayerDelay);

        //Enable Movement
        EventManager.TriggerEvent("playerTogglePlayerMovement", true);
        EventManager.TriggerEvent("playerTeleportPlayer", player.GetComponent<PhotonView>().viewID, playerResetPoint);
    }
}
