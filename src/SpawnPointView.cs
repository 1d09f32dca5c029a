/*
 * Marks a checkpoint trigger and spawn pose for one player role. When a Player-tagged collider
 * enters and this checkpoint is higher than the last reached one, it records the checkpoint in the
 * game over state. It then raises the persistent progression checkpoint if this one is higher, and
 * saves.
 */
using UnityEngine;

[System.Serializable]
public class SpawnPointView : MonoBehaviour
{
    public enum PLAYER_ROLE
    {
        ROLE_ONE = 0,
        ROLE_TWO = 1
    };
    public PLAYER_ROLE playerRole;
    /// <summary>
    /// Values start at 1 so they match GetLastReachedCheckpoint and the spawnPoints index plus one.
    /// </summary>
    public enum CHECKPOINTS
    {
        ONE = 1, 
        TWO = 2, 
        THREE = 3,
        FOUR = 4, 
        FIVE = 5, 
        SIX = 6,
        SEVEN = 7, 
        EIGHT = 8
    };
    public CHECKPOINTS checkpoint;
    public DynamicMeshArea[] enabledMeshAreas;
    ProgressionModel progressModel;
    GameOverModel gameOverModel;

    void Start()
    {
        progressModel = ModelManager.instance.GetModel("ProgressionModel") as ProgressionModel;
        gameOverModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
    }

    void OnTriggerEnter(Collider col)
    {
        // With last reached 2, entering checkpoint 3 records it; re-entering 2 or 1 does nothing.
        if (col.tag == "Player" && gameOverModel.GetLastReachedCheckpoint() < (int)checkpoint)
        {
            gameOverModel.SetlastReachedCheckpoint((int)checkpoint);

            // Checkpoint ONE is recorded without a notification.
            if (checkpoint != CHECKPOINTS.ONE)
            {
                EventManager.TriggerEvent("NOTIFICATION_DISPLAY_TEXT", NotificationText.CHECKPOINT_REACHED);
            }

            // Debuglogging
            Debug.Log(string.Format("[SpawnPoint]: Checkpoint {0} reached", checkpoint));

            if ((int)checkpoint > progressModel.GetCheckpoint())
            {
                progressModel.SetCheckpoint((int)checkpoint);
            }
            else if ((int)checkpoint < progressModel.GetCheckpoint())
            {
                Debug.Log("[SpawnPoint]: Checkpoint already unlocked");
            }
            else
            {
                Debug.Log("[SpawnPoint]: Error saving new checkpoint");
            }

            ModelManager.instance.SaveData();
        }
    }
}
