/*
 * Runs the vote to retry from a checkpoint. Each client can vote once, each vote is broadcast to
 * all clients, and when the count reaches two every client reloads the game scene. The cause of
 * death is shown from the GameOverState model.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(PhotonView))]
public class RetryFromCheckpointView : MonoBehaviour
{
    public GameObject retryButton;
    public Text retryText;
    public Text causeOfDeathText;

    private EventSystem eventSystem;
    private GameOverModel gameModel;

    private int retryAmount;
    private bool hasVoted;
    
    private void OnEnable()
    {
        // Needs a GameObject named EventSystem in the scene.
        eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
        gameModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        
        eventSystem.SetSelectedGameObject(retryButton);
        causeOfDeathText.text = gameModel.GetCauseOfDeath();
    }

    public void ResumeFromCheckpoint()
    {
        if (!hasVoted)
        {
            // hasVoted is set before the RPC, so repeat presses on this client send nothing.
            hasVoted = true;
            GetComponent<PhotonView>().RPC("UpdateRetryFromCheckpoint", PhotonTargets.All);            
        }
    }

    [PunRPC]
    private void UpdateRetryFromCheckpoint()
    {
        retryAmount++;
        retryText.text = "Retry from Checkpoint (" + retryAmount + "/2)";
        
        // Every client counts every vote, so each one reaches two and loads the scene itself.
        if (retryAmount == 2)
        {
            EventManager.TriggerEvent("VIVOX_ENABLE_PUSH_TO_TALK");
            LoadingController.LoadScene(LoadingController.Scenes.GAME_SCENE);
        }
    }
}
