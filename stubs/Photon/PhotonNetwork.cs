// Stand-in for Photon PUN (classic): the PhotonNetwork client API, ClientState, DisconnectCause,
// SceneManagerHelper and the SupportLogging component. The work is done by the in-process server
// in PhotonServer.cs; results arrive on a later frame as PUN callbacks.
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    // Join the lobby by itself after connecting and after leaving a room.
    public static bool autoJoinLobby
    {
        get { return PhotonServer.autoJoinLobby; }
        set { PhotonServer.autoJoinLobby = value; }
    }

    public static PhotonPlayer player
    {
        get { return PhotonServer.localPlayer; }
    }

    public static string playerName
    {
        get { return PhotonServer.localPlayer.NickName; }
        set { PhotonServer.localPlayer.NickName = value; }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return PhotonServer.OtherPlayers(); }
    }

    public static bool isMasterClient
    {
        get { return PhotonServer.IsMasterClient; }
    }

    // The room the client is in (still set while leaving), else null.
    public static Room room
    {
        get { return PhotonServer.currentRoom; }
    }

    public static ClientState connectionStateDetailed
    {
        get { return PhotonServer.state; }
    }

    // Connected to the master or a room, whether or not an operation is under way.
    public static bool connected
    {
        get
        {
            ClientState s = PhotonServer.state;
            return s != ClientState.PeerCreated && s != ClientState.ConnectingToMasterserver && s != ClientState.Disconnected;
        }
    }

    // Connected and not joining or leaving a room.
    public static bool connectedAndReady
    {
        get
        {
            ClientState s = PhotonServer.state;
            return connected && s != ClientState.Joining && s != ClientState.Leaving;
        }
    }

    public static bool insideLobby
    {
        get { return PhotonServer.state == ClientState.JoinedLobby; }
    }

    public static bool inRoom
    {
        get { return PhotonServer.state == ClientState.Joined; }
    }

    // Players on the server: this client when connected plus everyone in the server's rooms.
    public static int countOfPlayers
    {
        get { return PhotonServer.CountOfPlayers(); }
    }

    // Milliseconds of the server clock; the in-process server runs on the engine's clock.
    public static int ServerTimestamp
    {
        get { return (int)(Time.realtimeSinceStartup * 1000f); }
    }

    // The server clock is the engine's own, so there is nothing to fetch.
    public static void FetchServerTimestamp()
    {
    }

    // The game version is not checked: all clients of the stand-in share one server.
    public static bool ConnectUsingSettings(string gameVersion)
    {
        return PhotonServer.Connect();
    }

    public static bool JoinLobby()
    {
        return PhotonServer.JoinLobby();
    }

    // The rooms listed in the lobby (visible rooms, lobby properties only); outside the lobby the
    // last list seen there.
    public static RoomInfo[] GetRoomList()
    {
        return PhotonServer.GetRoomList();
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return PhotonServer.CreateRoom(roomName, roomOptions);
    }

    public static bool JoinRoom(string roomName)
    {
        return PhotonServer.JoinRoom(roomName);
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return PhotonServer.JoinOrCreateRoom(roomName, roomOptions);
    }

    // Joins the first open, visible room with a free slot whose lobby properties equal the expected
    // ones (and whose maximum equals expectedMaxPlayers unless that is 0).
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        return PhotonServer.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers);
    }

    // With no player time-to-live, leaving as inactive is the same as leaving.
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        return PhotonServer.LeaveRoom();
    }

    // Loads Resources/<prefabName>; its PhotonViews get ids owned by the local player.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (PhotonServer.state != ClientState.Joined)
        {
            Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") needs the client to be in a room.");
            return null;
        }
        return PhotonServer.Instantiate(prefabName, position, rotation, PhotonServer.localPlayer);
    }

    // Loads the scene on this client.
    public static void LoadLevel(int levelNumber)
    {
        SceneManager.LoadScene(levelNumber);
    }
}

public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
    Disconnected
}

public enum DisconnectCause
{
    ExceptionOnConnect,
    DisconnectByServerTimeout
}

public static class SceneManagerHelper
{
    public static int ActiveSceneBuildIndex
    {
        get { return SceneManager.GetActiveScene().buildIndex; }
    }
}

// PUN's support logger component; it only holds its setting here.
public class SupportLogging : UnityEngine.MonoBehaviour
{
    public bool LogTrafficStats;
}
