using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobby screen. It joins rooms picked from the server list and asks for a password first when the
/// room has one.
/// </summary>
public class LobbySystem : Photon.PunBehaviour
{
    public Text playerCount;                         // Shows users online
    public GameObject joiningRoomPanel;              // Panel shown when trying to see if user is allowed to join room
    public GameObject joinPanel;                     // Panel shown when user has joined room

    string correctPassword;                          // Saves password so it can be checked when user tries to join a room
    string roomToJoin;

    private void Start()
    {
        // Leaves any room still joined from an earlier session when the lobby opens.
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom(true);
        }
    }

    // Code to join rooms
    private void OnEnable()
    {
        EventManager.StartListening(MatchmakingEventTypes.JOIN_ROOM, JoinSelectedRoom);
        EventManager.StartListening(MatchmakingEventTypes.CHECK_PASSWORD, CheckPassword);
        // Runs at once, then every 5 seconds until OnDisable cancels it.
        InvokeRepeating("UpdatePlayerCount", 0.0f, 5.0f);                                                 // Starts repeatingly updateing user count
    }
    private void OnDisable()
    {
        EventManager.StopListening(MatchmakingEventTypes.JOIN_ROOM, JoinSelectedRoom);
        EventManager.StopListening(MatchmakingEventTypes.CHECK_PASSWORD, CheckPassword);
        CancelInvoke("UpdatePlayerCount");
    }
    void UpdatePlayerCount()
    {
        playerCount.text = "Players online: " + PhotonNetwork.countOfPlayers;
    }

    // Opening joiningRoomPanel
    void OpenJoinPanel(object[] arg0)
    {
        joiningRoomPanel.SetActive(true);
    }

    void JoinSelectedRoom(object[] args)                                        // Called when a serverListItem is selected
    {
        RoomInfo[] roomList = PhotonNetwork.GetRoomList();                      // Gets a list of all rooms from photon server
        string roomname = (string)args[0];
        // Rooms are matched by name in Photon's cached list. If none matches, nothing happens.
        for (int i = 0; i < roomList.Length; i++)                               // Loops through all rooms until it finds the associated to the selected serverList item
        {
            if (roomList[i].name == roomname)
            {
                // Only an empty string in the "password" room property counts as no password. Any
                // other value, including a missing one, opens the password panel.
                if ((string)roomList[i].customProperties["password"] == "")    // If no password is required -> Open join panel & Join selected room
                {
                    joinPanel.SetActive(true);
                    PhotonNetwork.JoinRoom(roomname);
                }
                else
                {
                    EventManager.TriggerEvent(MatchmakingEventTypes.INPUT_PASSWORD_STATUS, new object[] { true });      // Opens password panel
                    // Kept until the player submits text through CHECK_PASSWORD, which joins
                    // roomToJoin on an exact string match.
                    correctPassword = (string)roomList[i].customProperties["password"];                                 // Saves The rooms password in a variable
                    roomToJoin = roomname;
                }
            }
        }
    }
    void CheckPassword(object[] password)                                       // This function recives the password the user is typing in the input field
    {
        // Exact, case-sensitive comparison with the password stored by JoinSelectedRoom.
        if (correctPassword == (string)password[0])                             // If typed password is correct open join panel & Join selected room
        {
            EventManager.TriggerEvent(MatchmakingEventTypes.INPUT_PASSWORD_STATUS, new object[] { false });
            joinPanel.SetActive(true);
            PhotonNetwork.JoinRoom(roomToJoin);
        }
        else                                                                    // If not send messages to show it is wrong
        {
            EventManager.TriggerEvent(MatchmakingEventTypes.PASSWORD_INCORRECT);
        }
    }

    // Connected to buttons in panel
    public void CreateRoom()
    {
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        EventManager.TriggerEvent(MatchmakingEventTypes.ROOM_CREATION_STATUS, new object[] { true });
    }

    public void JoinRandomRoom()
    {
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        EventManager.TriggerEvent(MatchmakingEventTypes.JOIN_RANDOM_STATUS, new object[] { true });
    }
    public void RefreshServerList()
    {
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        EventManager.TriggerEvent(MatchmakingEventTypes.REFRESH_SERVER_LIST);
    }
    public void GoToMainMenu()
    {
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        LoadingController.LoadScene(LoadingController.Scenes.MAIN_MENU);
    }

    // On succesful room join
    public override void OnJoinedRoom()
    {
        // The room panel is only opened through ROOM_STATUS when joiningRoomPanel is not showing.
        if (!joiningRoomPanel.GetActive())
        {
            base.OnJoinedRoom();
            EventManager.TriggerEvent(MatchmakingEventTypes.ROOM_STATUS, new object[] { true });
        }
    }
}
