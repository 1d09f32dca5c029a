/*
 * Drives the room setup screen for a two-player session: the master client picks the role split
 * and the starting checkpoint, and the other client receives those choices over Photon RPCs.
 * OnEnable pulls three models from ModelManager, resets the stored checkpoint to 1, locks the
 * controls for non-master clients and builds the checkpoint dropdown. Role toggles and dropdown
 * changes on the master first update its own models, then call SwitchRoles or SetCheckPoint on the
 * others. When a player joins, the master resends its current role and dropdown index, because
 * those RPCs go to PhotonTargets.Others and are not buffered.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

public class GameSetup : PunBehaviour {

    public Text playerOneRole;
    public Text playerTwoRole;
    public Button roleSelectButton;
    public Dropdown checkPointSelectButton;
    
    PlayerInfoModel playerModel;
    ProgressionModel progressModel;
    GameOverModel gameOverModel;

    /// <summary>
    /// Role of the local client; playerOneRole shows it in every branch, Explorer for ROLE_ONE and
    /// Librarian for ROLE_TWO.
    /// </summary>
    SpawnPointView.PLAYER_ROLE playerRole;
    /// <summary>
    /// Dropdown index last picked on the master, resent to anyone who joins later; 0 means Play
    /// From Start.
    /// </summary>
    int chosenCheckpoint;
	private void OnEnable()
	{

        playerModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
        progressModel = ModelManager.instance.GetModel("ProgressionModel") as ProgressionModel;
        gameOverModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        // Checkpoint numbers are the dropdown index plus one, so 1 matches the default Play From
        // Start entry.
        gameOverModel.SetlastReachedCheckpoint(1);

        SetupComponents();
        SetupCheckpointDropdown();
	}


    void SetupComponents()
    {
        // MasterClient can always select roles and checkpoints
        checkPointSelectButton.interactable = PhotonNetwork.isMasterClient;
        roleSelectButton.interactable = PhotonNetwork.isMasterClient;
    }

    void SendRoleToJoiner()
    {
        if(PhotonNetwork.isMasterClient)
        {
            playerModel.SetUserRole((int)playerRole);
            photonView.RPC("SwitchRoles", PhotonTargets.Others, (int)playerRole);
        }
    }

    // -----------------------------------------------
    // CHANGE ROLES
    // -----------------------------------------------

    // Connected to changeRole button
    public void OnRoleChanged()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Flips between the two roles; only the master reaches this, so only the master
            // decides the split.
            playerRole = playerRole == SpawnPointView.PLAYER_ROLE.ROLE_ONE ? SpawnPointView.PLAYER_ROLE.ROLE_TWO : SpawnPointView.PLAYER_ROLE.ROLE_ONE;
            playerModel.SetUserRole((int)playerRole);
            photonView.RPC("SwitchRoles", PhotonTargets.Others, (int)playerRole);

            if (playerRole == SpawnPointView.PLAYER_ROLE.ROLE_ONE)
            {
                playerOneRole.text = "Explorer";
                playerTwoRole.text = "Librarian";
            }
            else if (playerRole == SpawnPointView.PLAYER_ROLE.ROLE_TWO)
            {
                playerOneRole.text = "Librarian";
                playerTwoRole.text = "Explorer";
            }
        }
    }
    // Recived by the joined player
    [PunRPC]
    void SwitchRoles(int role)                                      // Switches roles when called via RPC
    {
        // Maps the value the master sent: 0 sets ROLE_TWO here and 1 sets ROLE_ONE; any other
        // value changes nothing.
        if (role == 0)
        {
            playerRole = SpawnPointView.PLAYER_ROLE.ROLE_TWO;
            playerModel.SetUserRole((int)playerRole);
            playerOneRole.text = "Librarian";
            playerTwoRole.text = "Explorer";
        }
        else if (role == 1)
        {
            playerRole = SpawnPointView.PLAYER_ROLE.ROLE_ONE;
            playerModel.SetUserRole((int)playerRole);
            playerOneRole.text = "Explorer";
            playerTwoRole.text = "Librarian";
        }
    }


    // Setup for checkpoint change
    void SendCheckpointToClient()
    {
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("SetCheckPoint", PhotonTargets.Others, chosenCheckpoint);
        }
    }

    // Setup of dropdown options
    void SetupCheckpointDropdown()
    {
        checkPointSelectButton.options.Clear();
        checkPointSelectButton.options.Add(new Dropdown.OptionData { text = "Play From Start"});

        // Based on user progression check if levels need to be unlocked
        if (progressModel.GetCheckpoint()==2 && PhotonNetwork.isMasterClient)
        {
            checkPointSelectButton.options.Add(new Dropdown.OptionData { text = "Resume at Chess"});
        }
        // A non-master client always gets all three entries, so it can show any index the master
        // sends. The master only sees entries its saved progress unlocks: progress 2 gives Start
        // and Chess, progress 1 gives Start only.
        if(progressModel.GetCheckpoint()==3 || !PhotonNetwork.isMasterClient)
        {
            checkPointSelectButton.options.Add(new Dropdown.OptionData { text = "Resume at Chess"});
            checkPointSelectButton.options.Add(new Dropdown.OptionData { text = "Resume at Spike"});
        }

        // Clearing first keeps repeated setups from stacking listeners that would each send the
        // RPC.
        checkPointSelectButton.onValueChanged.RemoveAllListeners();
        checkPointSelectButton.onValueChanged.AddListener(delegate
        {
            // Example: picking index 2 stores checkpoint 3.
            gameOverModel.SetlastReachedCheckpoint(checkPointSelectButton.value+1);
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("SetCheckPoint", PhotonTargets.Others, checkPointSelectButton.value); 
                chosenCheckpoint = checkPointSelectButton.value;
            }
        });

        checkPointSelectButton.RefreshShownValue();
        checkPointSelectButton.value = 0;                                   // Starting at beginning

    }

    // Recieved
    [PunRPC]
    void SetCheckPoint(int checkpoint)                                      // Called via RPC
    {
        // If this change fires the dropdown listener here, the non-master branch skips the RPC, so
        // nothing is echoed back.
        checkPointSelectButton.value = checkpoint;
        checkPointSelectButton.RefreshShownValue();
        gameOverModel.SetlastReachedCheckpoint(checkpoint + 1);
    }


    // OnPhotonPlayerConnected is only virtual function we need from the parent class
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);
        SetupComponents();
        SendRoleToJoiner();
        SendCheckpointToClient();
    }

    // OnPhotonPlayerDisconnected is only virtual function we need from the parent class
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        base.OnPhotonPlayerDisconnected(otherPlayer);
        // When the master leaves, Photon makes a remaining player master, and this unlocks the
        // controls for that player.
        SetupComponents();
    }
}
