/*
 * Finishes the dungeon puzzle when the end is reached. On a ROLE_ONE client, the recorded order of
 * non-white drop-gate pulls is compared with perfectSolution, and then the solve is announced,
 * each listed door is unlocked and an RPC goes to all clients. The RPC unlocks a role-specific
 * achievement on each client, plus the perfect-play achievement and status event when the sender's
 * result is true. Every client records pulls, but only a ROLE_ONE client's list is judged.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonPuzzleController : BasePuzzleController {

    public DoorView[] doorsToOpen;

    bool perfectPlay = true;
    /// <summary>
    /// Non-white switch types, in the order they were pulled on this client.
    /// </summary>
    List<MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE> switchList = new List<MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE> ();
    PlayerInfoModel pModel;

    public MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE[] perfectSolution;

    protected override void RegisterListeners () {
        EventManager.StartListening ("DUNGEON_PUZZLE_END_OF_DUNGEON_REACHED", EndReached);
        EventManager.StartListening ("DUNGEON_PUZZLE_DROP_GATE_SWITCH_PULLED", AddLeverToList);
        // The player model is fetched during registration and is later used to read this client's
        // role.
        pModel = ModelManager.instance.GetModel ("PlayerInfoModel") as PlayerInfoModel;
    }

    protected override void RemoveListeners () {
        EventManager.StopListening ("DUNGEON_PUZZLE_END_OF_DUNGEON_REACHED", EndReached);
        EventManager.StopListening ("DUNGEON_PUZZLE_DROP_GATE_SWITCH_PULLED", AddLeverToList);
    }

    protected override void CheckSolution () { //not used

    }

    protected override void OnPuzzleFail () { //not used

    }

    protected override void OnPuzzleSolved () {

        EventManager.TriggerEvent ("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", PuzzleTypes.DUNGEON);

        // Null entries in doorsToOpen are skipped.
        foreach (DoorView door in doorsToOpen) {
            if (door != null) {
                EventManager.TriggerEvent ("INTERACTION_DOOR_UNLOCK", door.photonView.viewID, true);
            }
        }

        // PhotonTargets.All includes the sender, so the solving client also receives its own
        // achievements through this RPC.
        GetComponent<PhotonView> ().RPC ("DungeonAchievementsUnlocked", PhotonTargets.All, perfectPlay);
    }

    [PunRPC]
    private void DungeonAchievementsUnlocked (bool perfectPlay) {
        // Each receiving client checks its own role: ROLE_ONE gets the roam achievement and any
        // other role gets the study achievement.
        if (pModel.GetUserRole () == (int)SpawnPointView.PLAYER_ROLE.ROLE_ONE) {
            EventManager.TriggerEvent ("ACHIEVEMENT_UNLOCKED", "DUNGEON_PUZZLE_ROAM");
        } else {
            EventManager.TriggerEvent ("ACHIEVEMENT_UNLOCKED", "DUNGEON_PUZZLE_STUDY");
        }

        // perfectPlay is judged only on the client that ran EndReached, which sends it with the RPC.
        if (perfectPlay) {
            EventManager.TriggerEvent ("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_DUNGEON_PUZZLE");
        }

        EventManager.TriggerEvent ("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS", perfectPlay, false);
    }

    protected override void StartPuzzle (GameObject playerThatTriggeredIt) {

    }

    void EndReached (object[] arg0) {

        // Other roles return here, so only a ROLE_ONE client judges the pulls and triggers the
        // solve.
        if (pModel.GetUserRole () != (int)SpawnPointView.PLAYER_ROLE.ROLE_ONE) {
            return;
        }

        // The lengths must match and every position must be equal; for example, a three-step
        // solution with four pulls is imperfect even if the first three match. perfectPlay is
        // never set back to true.
        if (perfectSolution.Length == switchList.Count) {
            for (int i = 0; i < perfectSolution.Length; i++) {
                if (perfectSolution[i] != switchList[i]) {
                    perfectPlay = false;
                }
            }
        } else {
            perfectPlay = false;
        }

        OnPuzzleSolved ();
    }

    void AddLeverToList (object[] switchType) {
        MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE switchTypedUsed = (MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE) switchType[0];
        // White switches are left out, as they are in DungeonLeverController, so they never affect
        // the comparison.
        if (switchTypedUsed == MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE.WHITE) {
            return;
        }
        switchList.Add (switchTypedUsed);
    }
}
