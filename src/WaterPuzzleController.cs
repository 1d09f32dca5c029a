/*
 * Runs the water puzzle logic. The master client picks a random solution and sends its index to
 * the others, and every client then shows that solution's nameplate material. Local valve events
 * keep a list of open colors. When that list matches the needed colors, an RPC runs OnPuzzleSolved
 * on every client, which lowers the water and sends achievements once. Starting the puzzle raises
 * the water and sets the cause of death. Head-in-water events become camera effect events, and
 * drowning ends the game.
 */
using System.Collections.Generic;
using Assets.Scripts.Managers.EventManager;
using Assets.Scripts.Models;
using UnityEngine;
using Assets.Scripts.Managers.Model;

[RequireComponent(typeof(PhotonView))]
public class WaterPuzzleController : BasePuzzleController
{
    public enum VALVE_SOLUTION_COLOR
    {
        ORANGE,
        PURPLE,
        GREEN
    }

    public enum VALVE_COLORS
    {
        RED,
        BLUE,
        YELLOW
    }

    public WaterPuzzleSolutionModel[] solutions;
    public DoorView[] doorsToOpen;
    public float maxUnderwaterTime;

    private WaterPuzzleSolutionModel chosenSolution;
    /// <summary>
    /// Holds the colors that are open now; closing a valve removes one matching entry.
    /// </summary>
    private List<VALVE_COLORS> openValves = new List<VALVE_COLORS>();
    /// <summary>
    /// Holds every turn, open or close, in order, and is compared against the solution only when
    /// the puzzle is solved.
    /// </summary>
    private List<VALVE_COLORS> perfectPlayValves = new List<VALVE_COLORS>();
    private bool perfectPlay = true;
    private PlayerInfoModel pModel;

    protected override void RegisterListeners()
    {
        EventManager.StartListening("calculatePuzzleSolution", SetSolution);
        EventManager.StartListening(WaterEventTypes.VALVE_TURNED, ValveTurned);
        EventManager.StartListening(WaterEventTypes.OPEN_DOORS, OpenDoors);
        EventManager.StartListening(WaterEventTypes.PLAYER_DROWNED, OnPlayerDrowned);
        EventManager.StartListening(WaterEventTypes.PLAYER_HEAD_IN_WATER, OnPlayerHeadInWater);

        pModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
    }

    protected override void RemoveListeners()
    {
        EventManager.StopListening("calculatePuzzleSolution", SetSolution);
        EventManager.StopListening(WaterEventTypes.VALVE_TURNED, ValveTurned);
        EventManager.StopListening(WaterEventTypes.OPEN_DOORS, OpenDoors);
        EventManager.StopListening(WaterEventTypes.PLAYER_DROWNED, OnPlayerDrowned);
        EventManager.StopListening(WaterEventTypes.PLAYER_HEAD_IN_WATER, OnPlayerHeadInWater);
    }

    private void OnPlayerDrowned(object[] arg0)
    {
        EventManager.TriggerEvent("gameGameOver", false);
    }

    protected override void StartPuzzle(GameObject playerThatTriggeredIt)
    {
        EventManager.TriggerEvent(WaterEventTypes.WATER_PUZZLE_STARTED);
        EventManager.TriggerEvent(WaterEventTypes.RAISE_WATER_LEVEL, true);
        // Set at the start so a drowning game over reports this cause.
        GameOverModel model = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        model.SetCauseOfDeath("Drowned");
    }

    protected override void OnPuzzleSolved()
    {
        puzzleFinished = true;
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", PuzzleTypes.WATER);
        EventManager.TriggerEvent(WaterEventTypes.WATER_PUZZLE_COMPLETED);
        EventManager.TriggerEvent(WaterEventTypes.RAISE_WATER_LEVEL, false);

        // Perfect play is judged only on the NAV player's client, which alone sends the achievement
        // RPC, with its verdict, so every client awards once.
        if (pModel.GetUserRole() == (int)SpawnPointView.PLAYER_ROLE.ROLE_TWO)
        {
            // Example: the solution needs RED and BLUE. The history RED, BLUE has the same count,
            // removing each needed color leaves nothing, and the play is perfect. RED, RED also
            // has count 2, but only BLUE is missing from it, so one RED stays and the play is not
            // perfect. Any extra turn, such as closing and reopening a valve, makes the counts
            // differ.
            if (perfectPlayValves.Count == chosenSolution.valvesNeeded.Length)
            {
                for (int i = 0; i < chosenSolution.valvesNeeded.Length; i++)
                {
                    if (perfectPlayValves.Contains(chosenSolution.valvesNeeded[i]))
                    {
                        perfectPlayValves.Remove(chosenSolution.valvesNeeded[i]);
                    }
                }

                if (perfectPlayValves.Count > 0)
                {
                    perfectPlay = false;
                }
            }
            else
            {
                perfectPlay = false;
            }

            // Only the ROLE_TWO client sends its verdict, so each client receives exactly one
            // decision.
            GetComponent<PhotonView>().RPC("WaterPuzzleAchievementsUnlocked", PhotonTargets.All, perfectPlay);
        }
    }

    [PunRPC]
    private void WaterPuzzleAchievementsUnlocked(bool perfectPlay)
    {
        // ROLE_ONE clients get the roam achievement and all other roles get the study one.
        if (pModel.GetUserRole() == (int)SpawnPointView.PLAYER_ROLE.ROLE_ONE)
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "WATER_PUZZLE_ROAM");
        }
        else
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "WATER_PUZZLE_STUDY");
        }

        if (perfectPlay)
        {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_WATER_PUZZLE");
        }

        EventManager.TriggerEvent("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS", perfectPlay, false);
    }

    private void OpenDoors(object[] arg0)
    {
        foreach (DoorView door in doorsToOpen)
        {
            // Null entries in the inspector array are skipped.
            if (door != null)
            {
                EventManager.TriggerEvent("INTERACTION_DOOR_UNLOCK", door.photonView.viewID, true);
            }
        }
    }

    protected override void OnPuzzleFail()
    {
        // no fail condition
    }

    protected override void CheckSolution()
    {
        // A count mismatch exits early. Example: RED, BLUE and YELLOW open against a solution of
        // RED and YELLOW stops here.
        if (openValves.Count != chosenSolution.valvesNeeded.Length)
        {
            return;
        }

        for (int i = 0; i < chosenSolution.valvesNeeded.Length; i++)
        {
            // Each needed color has to be present; with equal counts, YELLOW, RED matches RED,
            // YELLOW in any order.
            if (!openValves.Contains(chosenSolution.valvesNeeded[i]))
            {
                return;
            }
        }

        // Whichever client reaches the match sends this RPC, and every client, the sender
        // included, then runs OnPuzzleSolved.
        GetComponent<PhotonView>().RPC("PlayerSolvedWaterPuzzle", PhotonTargets.All);
    }

    [PunRPC]
    private void PlayerSolvedWaterPuzzle()
    {
        OnPuzzleSolved();
    }

    private void SetSolution(object[] puzzle)
    {
        if ((PuzzleTypes)puzzle[0] != this.puzzleType)
        {
            return;
        }

        // Only the master picks, and the other clients wait for GetSolutionFromMaster.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        CalculateSolution();
    }

    private void CalculateSolution()
    {
        // The integer Range excludes its upper bound, so pick is 0 to Length-1.
        int pick = UnityEngine.Random.Range(0, solutions.Length);
        chosenSolution = solutions[pick];
        EventManager.TriggerEvent(WaterEventTypes.SET_DOOR_MATERIAL, chosenSolution.namePlateMaterial);

        // Sent to Others because the master has already applied the pick above; sending the index
        // gives every client the same solution.
        GetComponent<PhotonView>().RPC("GetSolutionFromMaster", PhotonTargets.Others, pick);
    }

    [PunRPC]
    private void GetSolutionFromMaster(int solutionIndex)
    {
        chosenSolution = solutions[solutionIndex];
        EventManager.TriggerEvent(WaterEventTypes.SET_DOOR_MATERIAL, chosenSolution.namePlateMaterial);
    }

    private void ValveTurned(object[] indexState)
    {
        // The valve sends the color first and the new open state second.
        bool open = (bool)indexState[1];
        if (open)
        {
            openValves.Add((VALVE_COLORS)indexState[0]);
        }
        else
        {
            openValves.Remove((VALVE_COLORS)indexState[0]);
        }

        perfectPlayValves.Add((VALVE_COLORS)indexState[0]);
        CheckSolution();
    }

    private void OnPlayerHeadInWater(object[] state)
    {
        // state[0] is the underwater flag and state[1] is the player's owner id.
        if ((bool)state[0])
        {
            EventManager.TriggerEvent("playerStartCameraWaterEffect", (int)state[1], maxUnderwaterTime);
            return;
        }

        EventManager.TriggerEvent("playerRemovecameraWaterEffect", (int)state[1]);
    }
}
