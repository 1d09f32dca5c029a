using System.Collections;
using UnityEngine;
using static LoadingController;

/// <summary>
/// The main purpose of the PhotonConnectionTracker is to track all PhotonServer related connection issues. This is
/// considered as everything that was set via <see cref="PhotonNetwork"/> callbacks and methods, so any connection
/// to: Lobby, Master, connection itself, photon room or joined lobby.
/// 
/// Also the class for now automatically connects to the photon servers if it is started to enable connection for testing purposes.
/// </summary>
public class PhotonConnectionTracker : Photon.PunBehaviour
{
    public static PhotonConnectionTracker instance;

    [Header("In What scenes should the player be returned to Main Menu on DC")]
    public Scenes[] activeScenes;

    [Header("Address pinged to learn whether the internet is there")]
    public string pingAddress = "8.8.8.8";

    private bool connectedToInternet;
    private bool connectedToPhotonMaster;
    private bool connectedToPhotonLobby;
    private bool connectedToPhotonRoom;

    private Scenes currentScene;

    private void Awake()
    {
        // The first instance wins; later copies destroy their own GameObject.
        if (instance == null)
        {
            instance = this;
        }

        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // The instance is registered here and removed in OnDestroy, so destroyed duplicates do not
        // stay on sceneLoaded.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        StartCoroutine(TestInternetConnection());
    }

    private void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// This is a co-routine that constantly checks if a internet connection is there, otherwise
    /// the game wil return to the main menu and not show the create / join game panel.
    /// </summary>
    private IEnumerator TestInternetConnection()
    {
        // Timeout in seconds for a single ping; each new ping starts at zero.
        float timeTaken = 0.0f;
        float maxTime = 5f;

        //Test if we can connect to the server.
        ConnectToPhotonServers();

        while (true)
        {
            // Ping a currently online server.
            Ping testPing = new Ping(pingAddress);

            // In case the time taken exeeds the wait time for the connection to the server, the loop is BROKEN.
            timeTaken = 0.0f;
            while (!testPing.isDone)
            {
                timeTaken += Time.deltaTime;
                if (timeTaken > maxTime)
                {
                    // HERE THE CONNECTION WAS LOST
                    InternetConnectionUpdated(false);
                    // After a timeout, timeTaken is above maxTime, so the success branch below is
                    // skipped.
                    break;
                }

                yield return null;
            }

            // In case that the ping was successfull, and the break was not called.
            if (timeTaken <= maxTime)
            {
                InternetConnectionUpdated(true);
            }

            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// This method is used to update the state of the internet connection boolean.
    /// Moreover it connects the client again to the photon server after the internet
    /// connection was reestablished.
    /// </summary>
    /// <param name="state"></param>
    private void InternetConnectionUpdated(bool state)
    {
        // Only a change of state acts, so a steady connection does not reconnect every five
        // seconds.
        if (state != connectedToInternet)
        {
            // State of the connection changed!, so we connect to the photon server again.
            connectedToInternet = state;
            if (state)
                ConnectToPhotonServers();
        }
    }

    #region Photon Callbacks
    /// <summary>
    /// This method is used to automatically connect to the photon servers via the specified default connection
    /// settings in the photon server settings.
    /// </summary>
    private void ConnectToPhotonServers()
    {
        // When already connected, the flags are set directly, because the connect callbacks will
        // not fire again.
        if(!PhotonNetwork.connected)
        {
            // The string is the game version passed to Photon; clients on different version
            // strings are kept apart.
            PhotonNetwork.ConnectUsingSettings(GameInfo.GAME_VERSION);
        }
        else
        {
            connectedToPhotonMaster = true;
            if (PhotonNetwork.insideLobby)
            {
                connectedToPhotonLobby = true;
            }
            else
            {
                PhotonNetwork.JoinLobby();
            }
        }
    }

    /// <summary>
    /// Used to check if the Client is connected to the PhotonServers.
    /// </summary>
    public override void OnConnectedToPhoton()
    {
        base.OnConnectedToPhoton();
        connectedToPhotonMaster = true;
    }

    /// <summary>
    /// Used to check if the Client is joined the Photon Lobby.
    /// </summary>
    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        connectedToPhotonLobby = true;
    }

    /// <summary>
    /// Used to check if the Client has joined a photon room.
    /// </summary>
    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        connectedToPhotonRoom = true;
    }

    /// <summary>
    /// This is used to update all the state information in that case connection was lost.
    /// </summary>
    /// <param name="cause"></param>
    public override void OnConnectionFail(DisconnectCause cause)
    {
        base.OnConnectionFail(cause);
        connectedToPhotonMaster = false;
        connectedToPhotonLobby = false;
        connectedToPhotonRoom = false;
    }

    /// <summary>
    /// This is used to update all the state information in that case connection was lost.
    /// Here the further logout procedure is handled.
    /// </summary>
    /// <param name="cause"></param>
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        base.OnFailedToConnectToPhoton(cause);
        connectedToPhotonMaster = false;
        connectedToPhotonLobby = false;
        connectedToPhotonRoom = false;
        // Only this and OnDisconnectedFromPhoton send the player to the menu; OnConnectionFail
        // only clears the flags.
        ConnectionLost();
    }

    /// <summary>
    /// This is used to update all the state information in that case connection was lost.
    /// Here the further logout procedure is handled.
    /// </summary>
    public override void OnDisconnectedFromPhoton()
    {
        base.OnDisconnectedFromPhoton();
        connectedToPhotonMaster = false;
        connectedToPhotonLobby = false;
        connectedToPhotonRoom = false;
        ConnectionLost();
    }

    /// <summary>
    /// Update the current photon room state.
    /// </summary>
    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        connectedToPhotonRoom = false;
    }
    #endregion

    #region Callable Functionality
    /// <summary>
    /// This will return if the user is connected to the internet.
    /// </summary>
    public bool ConnectedToInternet()
    {
        return connectedToInternet;
    }

    /// <summary>
    /// This will return if the user is connected to the photon server.
    /// </summary>
    public bool ConnectedToMaster()
    {
        return connectedToPhotonMaster;
    }

    /// <summary>
    /// This will return if the user is connected to the photon server lobby.
    /// </summary>
    public bool ConnectedToLobby()
    {
        return connectedToPhotonLobby;
    }

    /// <summary>
    /// This will return if the user is currently in a photon room.
    /// </summary>
    public bool ConnectedToRoom()
    {
        return connectedToPhotonRoom;
    }
    #endregion

    /// <summary>
    /// This will store the next scene coming up to be set and it also
    /// checks if the scene loaded is the main menu, so it automatically leaves any photon room.
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="mode"></param>
    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // Assumes the Scenes enum values are build indices.
        currentScene = (Scenes)scene.buildIndex;
        // Entering the main menu while in a room leaves the room.
        if (currentScene == Scenes.MAIN_MENU && connectedToPhotonRoom)
        {
            PhotonNetwork.LeaveRoom(true);
        }

        // With no master connection, a listed scene is left straight after it loads.
        if (!connectedToPhotonMaster)
        {
            ConnectionLost();
        }
    }

    /// <summary>
    /// This will remove any client from being in a photon room because connection is lost and
    /// the scene is automatically changed to the main menu scene (as the connection is false now different
    /// procedure required.
    /// </summary>
    private void ConnectionLost()
    {
        // Only scenes in activeScenes send the player back; in every other scene the disconnect is
        // ignored.
        for (int i = 0; i < activeScenes.Length; i++)
            if (currentScene == activeScenes[i])
            {
                LoadingController.LoadScene(Scenes.MAIN_MENU);
            }
    }

    public void ConnectToServer()
    {
        ConnectToPhotonServers();
    }
}
