/*
 * Tracks whether the drop-gate switches are pulled in exactly the order in perfectSequence and
 * stores the result in the shared progression model's perfect-play flag. White switches are
 * ignored, and each other pull advances an index and is compared against the sequence. Once a
 * mismatch or an extra pull clears the flag, tracking stops for good. The RPC sets the flag to
 * true on whichever client receives it.
 */
using UnityEngine;

public class DungeonLeverController : Photon.PunBehaviour {

    /// <summary>
    /// Starting at -1 makes the first counted pull compare against index 0.
    /// </summary>
    private int currentMoveIndex = -1;
    public MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE[] perfectSequence;
    private bool perfectSequenceActive = true;

    ProgressionModel progressionModel;

    void Start () {
        EventManager.StartListening ("DUNGEON_PUZZLE_DROP_GATE_SWITCH_PULLED", OnDungeonGateSwitchPulled);
        progressionModel = ModelManager.instance.GetModel ("ProgressionModel") as ProgressionModel;
    }

    private void OnDestroy () {
        EventManager.StopListening ("DUNGEON_PUZZLE_DROP_GATE_SWITCH_PULLED", OnDungeonGateSwitchPulled);
    }

    [PunRPC]
    private void UnlockPerfectPlayDungeonPuzzleRPC () {
        progressionModel.perfectPlayDungeonPuzzle = true;
    }

    void OnDungeonGateSwitchPulled (object[] arg0) {
        if (perfectSequenceActive == false) {
            return;
        }

        MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE switchType = (MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE) arg0[0];
        if (switchType == MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE.WHITE) {
            return;
        }

        currentMoveIndex++;
        // Pulling more non-white switches than the sequence holds counts as imperfect.
        if (currentMoveIndex >= perfectSequence.Length) {
            progressionModel.perfectPlayDungeonPuzzle = false;
        } else if (perfectSequence[currentMoveIndex] != switchType) {
            progressionModel.perfectPlayDungeonPuzzle = false;
        }

        // Copying the model's flag back stops all later checks once it is false, including when
        // the model was already false before this pull.
        perfectSequenceActive = progressionModel.perfectPlayDungeonPuzzle;
    }
}
