/*
 * Coordinates the two-player game scene over Photon: a ready handshake, game start, puzzle event
 * relays, perfect-play tracking, disconnect handling and game over. Each peer marks itself ready
 * in Start and repeats a ready RPC to the other once per second until the other acknowledges.
 * FixedUpdate fires gameAllPlayerReady once both flags are set, which removes the waiting camera.
 * Game over and the perfect-play achievement go out as RPCs to all peers so both apply them. A
 * disconnect shows a notification and returns to the main menu after three seconds.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class GameSceneController : Photon.PunBehaviour
{
    private bool playersReady;
    private bool masterReady;
    private bool clientReady;

    private bool gameStarted;
    private int currentPuzzleIndex;

    public Camera waitingForPlayerCamera;

    private GameOverModel gameModel;

	private void Start()
    {
        EventManager.StartListening("gameGameStarted", StartGame);
        EventManager.StartListening("PUZZLE_EVENT_PLAYER_STEPPED_ON_START_PUZZLE_SLAB", PuzzleStarted);
        EventManager.StartListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", PuzzleEnded);
        EventManager.StartListening("gameExitGame", ExitGame);
        EventManager.StartListening("gameGameOver", GoToGameOver);
        EventManager.StartListening("gameAllPlayerReady", OnPlayersReady);

        // Perfect Play
        EventManager.StartListening("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS", CheckPerfectPlay);
       
        gameModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;

        // The master is ready at once and waits for clientReady; the client is the mirror case.
        // Each side keeps calling its sender every second until the acknowledgement RPC cancels
        // it.
        if (PhotonNetwork.isMasterClient)
        {
            InvokeRepeating("SendClientReadyState", 0, 1);
            masterReady = true;
        } 
        else
        {
            InvokeRepeating("SendMasterReadyState", 0, 1);
            clientReady = true;
        }
	}

    private void OnDestroy()
    {
        EventManager.StopListening("gameGameStarted", StartGame);
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_STEPPED_ON_START_PUZZLE_SLAB", PuzzleStarted);
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", PuzzleEnded);
        EventManager.StopListening("gameExitGame", ExitGame);
        EventManager.StopListening("gameGameOver", GoToGameOver);
        EventManager.StopListening("gameAllPlayerReady", OnPlayersReady);

        EventManager.StopListening("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS", CheckPerfectPlay);
    }

    # region = Perfect Play
    private bool perfectPlay = true;

    private void CheckPerfectPlay(object[] status)
    {
        // Once any status reports false, perfectPlay stays false for the rest of this scene and
        // later events return here.
        if (!perfectPlay) { return; }
        perfectPlay = (bool)status[0];

        // If play was perfect and the game has been finished.
        if ((bool)status[1] && perfectPlay)
        {
            // Sent to all peers so both players get the achievement event.
            photonView.RPC("PerfectPlayUnlocked", PhotonTargets.All);
        }
    }

    [PunRPC]
    private void PerfectPlayUnlocked()
    {
        EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAYTHROUGH");
    }
    # endregion

    private void FixedUpdate()
    {
        // playersReady latches, so gameAllPlayerReady fires only once per scene.
        if (playersReady)
        {
            return;
        }
        else if (masterReady)
        {
            if (clientReady)
            {
                playersReady = true;
                EventManager.TriggerEvent("gameAllPlayerReady");
            }
        }
    }

    void StartGame(object[] arg0)
    {
        Debug.Log("[GameSceneController]: Game Started");
        // Controls and the first roaming track follow half a second after the start event.
        Invoke("StartGameNow", 0.5f);
    }

    private void StartGameNow()
    {
        EventManager.TriggerEvent("soundPlayFirstRoamingTrack");
        EventManager.TriggerEvent("playerTogglePlayerControls", true);
    }

    private void SendClientReadyState()
    {
        photonView.RPC("SendReadyStatusToClient", PhotonTargets.Others);
    }

    private void SendMasterReadyState()
    {
        photonView.RPC("SendReadyStatusToMaster", PhotonTargets.MasterClient);
    }

    /// <summary>
    /// Runs on the client: records that the master is ready and acknowledges, so the master stops
    /// repeating.
    /// </summary>
    [PunRPC]
    private void SendReadyStatusToClient()
    {
        masterReady = true;
        photonView.RPC("ClientReceivedReadyMessage", PhotonTargets.MasterClient);
    }

    /// <summary>
    /// Runs on the master: the mirror of the client case.
    /// </summary>
    [PunRPC]
    private void SendReadyStatusToMaster()
    {
        clientReady = true;
        photonView.RPC("MasterReceivedReadyMessage", PhotonTargets.Others);
    }

    [PunRPC]
    private void ClientReceivedReadyMessage()
    {
        CancelInvoke("SendClientReadyState");
    }

    [PunRPC]
    private void MasterReceivedReadyMessage()
    {
        CancelInvoke("SendMasterReadyState");
    }

    public void PuzzleStarted(object [] puzzle)
    {
        currentPuzzleIndex = (int)puzzle[0];
        // Re-broadcasts the slab event under the new-puzzle name, carrying only the index from the
        // first payload slot.
        EventManager.TriggerEvent("PUZZLE_EVENT_NEW_PUZZLE_STARTED", currentPuzzleIndex);
    }

    void PuzzleEnded(object [] puzzle)
    {
        EventManager.TriggerEvent("PUZZLE_EVENT_PUZZLE_HAS_ENDED", (int)puzzle[0]);

    }
    public override void OnDisconnectedFromPhoton()
    {
        base.OnDisconnectedFromPhoton();
        EventManager.TriggerEvent("NOTIFICATION_DISPLAY_TEXT", NotificationText.DISCONNECTED);
        // The three-second delay leaves the notification on screen before leaving the room.
        Invoke("WaitForExit", 3.0f);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        base.OnPhotonPlayerDisconnected(otherPlayer);
        EventManager.TriggerEvent("NOTIFICATION_DISPLAY_TEXT", NotificationText.PARTNER_DISCONNECTED);
        Invoke("WaitForExit", 3.0f);
    }   

    private void WaitForExit()
    {
        ExitGame(null);
    }

    private void GoToGameOver(object[] state)
    {
        // state[0] is the win flag; the RPC makes every peer store it, save, and load the game
        // over scene.
        photonView.RPC("GameOverRPC", PhotonTargets.All, (bool)state[0]);
    }

    [PunRPC]
    private void GameOverRPC(bool state)
    {
        gameModel.SetWinState(state);
        ModelManager.instance.SaveData();
        LoadingController.LoadScene(LoadingController.Scenes.GAME_OVER);
    }

    /// <summary>
    /// The argument is ignored, so WaitForExit can pass null.
    /// </summary>
    private void ExitGame(object[] arg0)
    {
        PhotonNetwork.LeaveRoom();
        LoadingController.LoadScene(LoadingController.Scenes.MAIN_MENU);
    }

    private void OnPlayersReady(object[] arg0)
    {
        Destroy(waitingForPlayerCamera.gameObject);
    }
}
