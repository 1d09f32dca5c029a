/*
 * Lets a level be played alone. It removes a scene camera and spawn controller, then spawns a
 * player either over Photon or locally. The Photon path connects, is joined to the lobby
 * automatically, joins or creates a hidden room with a random name, and instantiates the player
 * once in the room. After spawning, it enables the player's control components, moves the player
 * to playerPosition, and three seconds later raises the game-start and player-controls events.
 */
using UnityEngine;
using Photon;

public class SinglePlayerUtil : PunBehaviour
{

    [Header("Drag this prefab to the game scene and hit play")]
    public GameObject playerPosition;

    public bool connectToPhoton = true;

    private string roomName;


    private void Awake() {
        //just in case you forgot to clean the scene before releasing the game
        Camera mainCamera = FindObjectOfType<Camera>();
        if(mainCamera != null) {
            Destroy(mainCamera.gameObject);
        }

        SpawnController spawnController = FindObjectOfType<SpawnController>();
        if(spawnController != null) {
            Destroy(spawnController.gameObject);
        }
    }

    private void Start()
    {
        // The integer Random.Range excludes its upper bound, giving names from 0 to 99998.
        roomName = Random.Range(0, 99999).ToString();

        if (connectToPhoton)
        {
            // autoJoinLobby makes Photon join the lobby after connecting, which triggers
            // OnJoinedLobby and the room join.
            PhotonNetwork.autoJoinLobby = true;
            if(!PhotonNetwork.connected) {
                // The string is the game version, and Photon only puts clients with the same
                // version together.
                PhotonNetwork.ConnectUsingSettings("SinglePlayerUtil");
            }
        }
        else
        {
            SpawnPlayer(false);
        }
    }

    private void OnGUI()
    {
        if (connectToPhoton)
        {
            GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());
        }
    }

    public override void OnJoinedLobby()
    {
        // IsVisible false keeps the room out of lobby listings.
        PhotonNetwork.JoinOrCreateRoom(roomName, new RoomOptions() { IsVisible = false }, null);
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // If the join fails, it tries to create a room with the same name.
        PhotonNetwork.CreateRoom(roomName, new RoomOptions() { IsVisible = false }, null);
    }

    public override void OnJoinedRoom()
    {
        SpawnPlayer(true);
    }

    private void SpawnPlayer(bool usePhoton)
    {
        GameObject player = null;

        if(usePhoton) {
            // PhotonNetwork.Instantiate loads the "Player" prefab from Resources and creates it
            // for the room, in group 0.
            player = PhotonNetwork.Instantiate("Player", Vector3.zero, Quaternion.identity, 0);
        } else {
            player = Instantiate(Resources.Load("Player"), Vector3.zero, Quaternion.identity) as GameObject;
        }

        // The events fire three seconds after spawning, by which time the components below have
        // been enabled.
        Invoke("OnGameStartedCalls", 3);

        player.GetComponent<MouseControls>().enabled = true;
        player.GetComponent<PlayerInteraction>().enabled = true;
        player.GetComponent<PlayerMovement>().enabled = true;
        player.GetComponent<PlayerController>().enabled = true;
        player.GetComponentInChildren<Camera>().enabled = true;
        player.GetComponentInChildren<AudioListener>().enabled = true;
        player.GetComponentInChildren<PlayerLeftHand>().enabled = true;
        // The player is created at the origin and then moved to the marker.
        player.transform.position = playerPosition.transform.position;
    }

    private void OnGameStartedCalls() {
        EventManager.TriggerEvent("gameGameStarted");
        EventManager.TriggerEvent("playerTogglePlayerControls", true);
    }
}
