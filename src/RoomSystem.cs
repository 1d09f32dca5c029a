using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Two-player room screen: shows who is in, collects a ready press from each side and, after a
/// countdown, has the master launch the game.
/// </summary>
public class RoomSystem : Photon.PunBehaviour
{
    [Header("Text Elements On Panel")]
    public Text roomName;
    public Text roomStatus;
    public Text playerOne;
    public Text playerTwo;

    [Header("Background image that has to be added")]
    public Image imageWhenOtherPlayerJoins;

    [Header("Player ready Toggles")]
    public Toggle playerOneReady;
    public Toggle playerTwoReady;

    [Header("Kick Player Button")]
    public GameObject kickPlayer;

    public GameObject leaveRoomButton;
    public GameObject readyButton;

    [Header("Time based")]
    public float countdownTime = 10.0f;

    private int numberOfPlayersReady;
    private bool countingDown;
    private float timeLeft;

    //Enable the system
    void OnEnable()
    {
        //Set the different elements on the panel
        if (PhotonNetwork.room.CustomProperties["CustomRoomName"] != null)
        {
            roomName.text = "Room: " + PhotonNetwork.room.CustomProperties["CustomRoomName"];
        }
        else
        {
            roomName.text = "Room: " + PhotonNetwork.room.Name;
        }

        roomStatus.text = "Waiting for other player";
        playerOne.text = "You: " + PhotonNetwork.playerName;
        playerTwo.text = "Partner: ";

        imageWhenOtherPlayerJoins.enabled = false;
        countingDown = false;

        kickPlayer.SetActive(false);

        playerOneReady.isOn = false;
        playerTwoReady.isOn = false;

        numberOfPlayersReady = 0;
        readyButton.GetComponent<Button>().interactable = true;

        EventManager.TriggerEvent("VIVOX_DISABLE_PUSH_TO_TALK");

        //Clients
        if(!PhotonNetwork.isMasterClient)
        {
            //Appropriate changes for them
            playerTwo.text = "Partner: " + PhotonNetwork.otherPlayers[0].NickName;
            // A non-master client joins a room the master already holds; in a two-player room that
            // master is otherPlayers[0], named just above.
            roomStatus.text = "Waiting for all players to be ready";
            imageWhenOtherPlayerJoins.enabled = true;
        }
    }

    //Do this in the update
    private void Update()
    {
        // Each peer runs its own countdown; only the master's reaching zero sends LaunchGame.
        // Floor shows 9.4 s as 9, so the last second reads 0.
        if(countingDown)
        {
            //Count down the time
            timeLeft -= Time.deltaTime;

            //Set the text on the UI
            roomStatus.text = "Game starting in: " + Mathf.Floor(timeLeft).ToString(); 

            //If the time hits 0
            if(timeLeft <= 0.0f)
            {         
                //Just to be sure
                roomStatus.text = "0";
                // Overwrites the "0" set just before in the same frame, so only this text is
                // shown.
                roomStatus.text = "Attempting To Start Game";

                countingDown = false;
                //This is call for an RPC call from the master to all the players, including themselves
                if (PhotonNetwork.isMasterClient)
                {
                    // Sent to All so the master runs LaunchGame itself as well.
                    photonView.RPC("LaunchGame", PhotonTargets.All);
                }
            }
        }
    }

    //If another player joins
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        //We update the UI to let the other players know that the second one connected
        roomStatus.text = "Waiting for all players to be ready";
        playerTwo.text = "Partner: " + newPlayer.NickName;
        kickPlayer.SetActive(true);

        imageWhenOtherPlayerJoins.enabled = true;

        // A newcomer resets the count and toggles, so presses made while alone are dropped and
        // must be repeated.
        numberOfPlayersReady = 0;
        readyButton.GetComponent<Button>().interactable = true;

        playerOneReady.isOn = false;
        playerTwoReady.isOn = false;
    }

    //If the other player disconnects from the game room
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        base.OnPhotonPlayerDisconnected(otherPlayer);

        //Set the UI to show the player that he has to wait for the other player to join or ask for it
        playerTwo.text = "Partner: ";
        roomStatus.text = "Waiting for other player";
        // Cancels a running countdown so the game does not start with one player.
        countingDown = false;

        //When another player leaves, disable the image that says "You are not alone anymore"
        imageWhenOtherPlayerJoins.enabled = false;
        kickPlayer.SetActive(false);

        numberOfPlayersReady = 0;
        readyButton.GetComponent<Button>().interactable = true;

        playerOneReady.isOn = false;
        playerTwoReady.isOn = false;
    }

    #region RPC functions

    /// <summary>
    /// Runs on the master when the client presses Ready; playerTwoReady is the partner's toggle in
    /// each player's own view.
    /// </summary>
    [PunRPC]
    public void SyncReadyStateClient()
    {
        //Increment the number of players ready by one
        numberOfPlayersReady++;

        //If the number of players ready are equal to two
        if (numberOfPlayersReady == 2)
        {
            // Reached once this peer has counted its own press and the other's RPC; each peer
            // starts its own timer, and the count restarts at 0.
            countingDown = true;
            numberOfPlayersReady = 0;
            timeLeft = countdownTime;
        }
        //Toggle the ready for all the players
        playerTwoReady.isOn = true;      
    }

    [PunRPC]
    public void SyncReadyStateMaster()
    {
        //Increment the number of players ready by one
        numberOfPlayersReady++;

        //If the number of players ready are equal to two
        if (numberOfPlayersReady == 2)
        {
            countingDown = true;
            numberOfPlayersReady = 0;
            timeLeft = countdownTime;
        }

        //Toggle the ready for all the players
        playerTwoReady.isOn = true;
    }

    [PunRPC]
    public void LaunchGame()
    {
        EventManager.TriggerEvent("lobby_StartingGame");

        if (PhotonNetwork.isMasterClient)
        {
            // Closing and hiding the room keeps others from joining or listing it once loading
            // begins.
            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.room.IsVisible = false;
        }

        LoadingController.LoadSceneWithPhoton(LoadingController.Scenes.GAME_SCENE);
        
        //everyone turns push to talk back on when the game starts
        EventManager.TriggerEvent("VIVOX_ENABLE_PUSH_TO_TALK");
    }

    [PunRPC]
    public void KickPlayer()
    {
        //We get kick, basically we get this RPC and it just disconnects us from the game room
        MessageModel.instance.SetButtonState(true);
        // Runs on the kicked player; it only shows the message and switches panels through events.
        MessageModel.instance.SetCurrentMessage("You have been kicked by the host");

        EventManager.TriggerEvent("matchmakingLobbyStatus", true);
        EventManager.TriggerEvent("matchmakingMessageStatus", true);
        EventManager.TriggerEvent("matchmakingRoomStatus", false);
    }

    #endregion

    #region UTILITY FUNCTIONS

    //When you are ready to begin the game
    public void ReadyPressed()
    {
        //The player has toggled Ready and we check if it's the master or the client
        //Based on what he is, we perform our proper actions
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");

        // Disabled so each player counts one press; it is re-enabled only on enable, join or
        // leave.
        readyButton.GetComponent<Button>().interactable = false;
        // Requires a scene object named exactly "EventSystem"; moves focus off the now disabled
        // ready button.
        GameObject.Find("EventSystem").GetComponent<EventSystem>().SetSelectedGameObject(leaveRoomButton);

        if (!PhotonNetwork.isMasterClient)
        {
            //we do client logic
            //Send this information to the other people in the network, in this case there is only one other person
            photonView.RPC("SyncReadyStateClient", PhotonTargets.Others);
            playerOneReady.isOn = true;

            //Also update our own state locally just incase
            numberOfPlayersReady++;

            //If the number of players ready are equal to two
            if (numberOfPlayersReady == 2)
            {
                countingDown = true;
                numberOfPlayersReady = 0;
                timeLeft = countdownTime;
            }
        }
        else
        {
            //We do master logic
            photonView.RPC("SyncReadyStateMaster", PhotonTargets.Others);
            playerOneReady.isOn = true;

            numberOfPlayersReady++;

            //If the number of players ready are equal to two
            if (numberOfPlayersReady == 2)
            {
                countingDown = true;
                numberOfPlayersReady = 0;
                timeLeft = countdownTime;
            }
        }
    }

    public void KickPlayerButton()
    {
        //Send the kick request
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        // Sent to Others, so only the partner runs KickPlayer.
        photonView.RPC("KickPlayer", PhotonTargets.Others);
    }

    public void LeaveRoom()
    {
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");

        EventManager.TriggerEvent("matchmakingRoomStatus", false);
    }

    #endregion
}
