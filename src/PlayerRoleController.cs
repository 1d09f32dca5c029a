/*
 * Keeps the two role labels and the shared role choice in step between the master client and the
 * other player. The master holds masterRole (0 or 1), stores it in PlayerInfoModel, shows it and
 * sends it with a buffered RPC, so a player who joins later still receives it. The receiving
 * client stores the other value as its own role. On every client, playerOneText shows the local
 * role, Explorer for 0 and Librarian for 1, and playerTwoText shows the other role.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

/* Should parent receive network call from master client and set it's roles accordingly */
public class PlayerRoleController : PunBehaviour {

    public Text playerOneText;
    public Text playerTwoText;

    public Button roleChangeButton;

    PlayerInfoModel playerModel;
    /// <summary>
    /// Defaults to 0, so until toggled the master is the Explorer.
    /// </summary>
    int masterRole;

    private void OnEnable()
    {
        playerModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
        UpdateRoleSelector();
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);
        UpdateRoleSelector();
    }

    // Based on network settings, change role if user is master client
    void UpdateRoleSelector()
    {
        if(PhotonNetwork.isMasterClient)
        {
            // Only the master may toggle; other clients see the button disabled.
            roleChangeButton.interactable = true;
            playerModel.SetUserRole(masterRole);

            if (masterRole == 0)
            {
                playerOneText.text = "Explorer";
                playerTwoText.text = "Librarian";
            }
            else if (masterRole == 1)
            {
                playerOneText.text = "Librarian";
                playerTwoText.text = "Explorer";
            }
            photonView.RPC("SwitchRole", PhotonTargets.OthersBuffered, masterRole);
        }
        else
        {
            roleChangeButton.interactable = false;
        }
    }

    // Called from Connected button press
    public void OnRoleChanged()
    {
        if (PhotonNetwork.isMasterClient)
        {
            masterRole = masterRole == 0 ? 1 : 0;
            playerModel.SetUserRole(masterRole);
            photonView.RPC("SwitchRole", PhotonTargets.OthersBuffered, masterRole);

            if (masterRole == 0)
            {
                playerOneText.text = "Explorer";
                playerTwoText.text = "Librarian";
            }
            else if (masterRole == 1)
            {
                playerOneText.text = "Librarian";
                playerTwoText.text = "Explorer";
            }
        }
    }

    [PunRPC]                                            // Recives instructions from master client
    public void SwitchRole(int role)                            
    {
        // Example: the master sends 0, so this client stores 1 and shows Librarian for itself.
        if(role == 0)
        {
            playerModel.SetUserRole(1);
            playerOneText.text = "Librarian";
            playerTwoText.text = "Explorer";
        }
        else if(role == 1)
        {
            playerModel.SetUserRole(0);
            playerOneText.text = "Explorer";
            playerTwoText.text = "Librarian";
        }
    }
}
