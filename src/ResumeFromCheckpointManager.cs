/*
 * Runs the checkpoint dropdown for a room. The master client chooses where the session starts; the
 * choice is stored in GameOverModel as index plus one and sent to the others with a buffered RPC.
 * masterClientCheckpoint holds the last index chosen or received, so rebuilding the dropdown on
 * enable or when a player joins restores that selection. Only the master can interact with the
 * dropdown.
 */
using UnityEngine;
using Photon;
using UnityEngine.UI;

public class ResumeFromCheckpointManager : PunBehaviour {

    public Dropdown checkPointSelector;

    ProgressionModel progressModel;
    GameOverModel gameOverModel;
    int masterClientCheckpoint;
    // Setups according to values in models
    private void OnEnable()
    {
        progressModel = ModelManager.instance.GetModel("ProgressionModel") as ProgressionModel;
        gameOverModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        // Reset to checkpoint 1, matching index 0, Play From Start.
        gameOverModel.SetlastReachedCheckpoint(1);
        SetupCheckpointDropdown();
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);
        SetupCheckpointDropdown();
    }
    
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        base.OnPhotonPlayerDisconnected(otherPlayer);

        // Changes interactability based on role
        if (PhotonNetwork.isMasterClient)
        {
            // When the master leaves, Photon hands the role to a remaining player, whose dropdown
            // is unlocked here.
            checkPointSelector.interactable = true;
        }
        else
        {
            checkPointSelector.interactable = false;
        }

    }

    // Updates dropdown & Send updates to master client
    void SetupCheckpointDropdown()
    {

        // Changes interactability based on role
        if (!PhotonNetwork.isMasterClient)
        {
            checkPointSelector.interactable = false;
        }
        else
        {
            checkPointSelector.interactable = true;
        }

        // Clears and sets it up according to model changes
        checkPointSelector.options.Clear();
        checkPointSelector.options.Add(new Dropdown.OptionData { text = "Play From Start" });

        if (progressModel.GetCheckpoint() == 2 && PhotonNetwork.isMasterClient)
        {
            checkPointSelector.options.Add(new Dropdown.OptionData { text = "Resume at Chess" });
        }
        // Non-master clients always get all three entries, so any index the master sends fits. The
        // master only sees what its progress unlocks; for example, progress 3 gives Start, Chess
        // and Spike.
        if (progressModel.GetCheckpoint() == 3 || !PhotonNetwork.isMasterClient)
        {
            checkPointSelector.options.Add(new Dropdown.OptionData { text = "Resume at Chess" });
            checkPointSelector.options.Add(new Dropdown.OptionData { text = "Resume at Spike" });
        }

        checkPointSelector.onValueChanged.RemoveAllListeners();
        checkPointSelector.onValueChanged.AddListener(delegate
        {
            gameOverModel.SetlastReachedCheckpoint(checkPointSelector.value+1);

            // If master client change checkpoint send update via RPC
            if (PhotonNetwork.isMasterClient)
            {
                masterClientCheckpoint = checkPointSelector.value;
                // Buffered, so a player who joins later still receives the choices already sent.
                photonView.RPC("SetCheckPoint", PhotonTargets.OthersBuffered, checkPointSelector.value);

            } 

        });

        checkPointSelector.RefreshShownValue();
        checkPointSelector.value =masterClientCheckpoint;

    }

    [PunRPC]
    public void SetCheckPoint(int checkPoint)                   // Called via RPC to all non master clients
    {
        // Stored so the next rebuild restores this index; for example, receiving 1 selects Resume
        // at Chess and stores checkpoint 2.
        masterClientCheckpoint = checkPoint;
        checkPointSelector.value = checkPoint;
        checkPointSelector.RefreshShownValue();
        gameOverModel.SetlastReachedCheckpoint(checkPoint + 1);
    }
}
