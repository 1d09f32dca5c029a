/*
 * Places the local player once both peers report ready. On gameAllPlayerReady it enables the scene
 * mesh areas and picks the spawn point for the last reached checkpoint and this player's role. The
 * master also solves that checkpoint's puzzles and unlocks its doors on all peers. The spawn pose
 * is stored in the player's custom properties, and the player is then network-instantiated from
 * that pose. Finally it starts either the intro video or the game; when resuming from a checkpoint
 * it also activates this player's walkie-talkie after two seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

[RequireComponent(typeof(PhotonView))]
public class SpawnController : Photon.PunBehaviour
{
	[Header("Spawnpoints through out the game")]
	public SpawnPointModel[] spawnPoints;
	[Header("Doors to Open and Solutions for the checkpoint")]
	public CheckpointModel[] checkpointModel;
	[Header("Mesh Areas to enable on Start up")]
	public DynamicMeshArea[] meshAreas;
	[Header("Walkie Talkies")]
	public WalkieTalkie[] walkietalkies;

	GameObject player;
	private GameOverModel gameOverModel;
    private PlayerInfoModel playerModel;
	private Dictionary<PhotonPlayer, SpawnPointView> playerSpawnPoints;
	public bool playVideoOnSpawn;

	private void Start()
	{
		EventManager.StartListening("gameAllPlayerReady", StartSpawning);
		gameOverModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        playerModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
    }

	private void OnDestroy()
	{
		EventManager.StopListening("gameAllPlayerReady", StartSpawning);
	}

	#region Spawning
	void StartSpawning(object[] arg0)
	{
		EnableMeshAreas();
		SetSpawnPositions();
		InstantiatePlayer();
	}

	private void SetSpawnPositions()
	{
		// The spawn array is ordered by checkpoint number: checkpoint 3 uses spawnPoints[2].
		int cpPassed = gameOverModel.GetLastReachedCheckpoint();
        SpawnPointModel spawnPointModel;

        // Setting playerPos
        spawnPointModel = spawnPoints[cpPassed - 1];

        // No need for the sound and cutscene when player rejoins in a checkpoint
        if (cpPassed > 1)
        {
            // Clearing this makes CheckForVideo trigger gameGameStarted instead of the video.
            playVideoOnSpawn = false;
            EventManager.TriggerEvent("gameStartingFromCheckpoint");
        }

        // Solving the puzzles that needs to be solved at the checkpoint you spawned at
        if (PhotonNetwork.isMasterClient)
        {
            for (int i = 0; i < this.checkpointModel.Length; i++)
            {
                if ((int)this.checkpointModel[i].checkpoint == cpPassed)
                {
                    foreach (PuzzleTypes puzzle in this.checkpointModel[i].puzzlesThatNeedSolution)
                    {
                        EventManager.TriggerEvent("calculatePuzzleSolution", puzzle);
                    }
                }
            }
        }

        // Opening the corresponding doors on start up
        if (PhotonNetwork.isMasterClient)
        {
            // Only the master sends this, and it goes to all peers, so the doors open once on each
            // peer.
            photonView.RPC("OpenDoorsAtCheckpoint", PhotonTargets.All, cpPassed);
        }

        playerSpawnPoints = new Dictionary<PhotonPlayer, SpawnPointView>();

		SpawnPointView spawnPosition;

		// Each entry holds one point per role. If slot 0 matches this user's role it is used,
		// otherwise slot 1; with role 1 and slot 0 set to ROLE_ONE, slot 1 is chosen.
		if ((int)spawnPointModel.spawnPoints[0].playerRole == playerModel.GetUserRole())
		{
			spawnPosition = spawnPointModel.spawnPoints[0];
		}
		else
		{
			spawnPosition = spawnPointModel.spawnPoints[1];
		}
		EventManager.TriggerEvent("DYNAMIC_MESH_FILTER_TOGGLE_MESH_AREAS", spawnPosition.enabledMeshAreas, 0f);
		playerSpawnPoints.Add(PhotonNetwork.player, spawnPosition);

        // Extra information for the other player as this player does not know when the other player is spawning.
        PhotonPlayer user = PhotonNetwork.player;
        // Position and Euler angles go under the key arr; InstantiatePlayer reads them back, so
        // this must run first.
        Hashtable playerProperties = new Hashtable() { { "arr", new Vector3[] { spawnPosition.transform.position, spawnPosition.transform.eulerAngles } } };
        user.SetCustomProperties(playerProperties);
    }

    [PunRPC]
    private void OpenDoorsAtCheckpoint(int checkpointIndex)
    {
        // Only entries whose checkpoint equals the given one are used; doors of earlier
        // checkpoints are not opened here.
        SpawnPointView.CHECKPOINTS checkpoint = (SpawnPointView.CHECKPOINTS)checkpointIndex;
        for (int i = 0; i < checkpointModel.Length; i++)
        {
            if (checkpointModel[i].checkpoint == checkpoint)
            {
                foreach (DoorView door in checkpointModel[i].doorsToOpen)
                {
                    // Empty array slots are logged and skipped rather than stopping the loop.
                    if (door != null)
                    {
                        EventManager.TriggerEvent("INTERACTION_DOOR_UNLOCK", door.photonView.viewID, true);
                    } 
                    else
                    {
                        Debug.Log("[PlayerSpawningController]: Invalid DoorView");
                    }
                }
            }
        }
    }

    private void InstantiatePlayer()
	{
		// Get user extra data
		Vector3[] playerData = (Vector3[])PhotonNetwork.player.CustomProperties["arr"];

		// Instantiate Player
		player = PhotonNetwork.Instantiate("Player", playerData[0], Quaternion.Euler(playerData[1]), 0);
		// Enable Components
		player.GetComponentInChildren<Camera>().enabled = true;
		// Only this locally instantiated copy has its camera, listener, input and hand components
		// switched on here.
		player.GetComponent<MouseControls>().enabled = true;
		player.GetComponent<PlayerInteraction>().enabled = true;
		player.GetComponent<PlayerMovement>().enabled = true;
		player.GetComponent<PlayerController>().enabled = true;
		player.GetComponentInChildren<AudioListener>().enabled = true;
		player.GetComponentInChildren<PlayerLeftHand>().enabled = true;
		// gamePlayersSpawned carries the new player object as its payload.
		EventManager.TriggerEvent("gamePlayersSpawned", player);

		Debug.Log("[PlayerSpawningController]: Player has been succesfully initialized");
		
		// This is the same checkpoint test as in SetSpawnPositions: only a checkpoint resume
		// brings the delayed walkie-talkie activation.
		if(gameOverModel.GetLastReachedCheckpoint() > 1)
        {
			Invoke("ActivateWalkieTalkiesWithDelay", 2.0f);
		}

		CheckForVideo();
    }

	private void ActivateWalkieTalkiesWithDelay()
	{
		// The master uses walkie-talkie 0 and the other peer uses 1, interacting with it as this
		// player's view; the saved voice chat volume is then pushed out.
		walkietalkies[PhotonNetwork.isMasterClient ? 0 : 1].OnInteraction(player.GetPhotonView().photonView.viewID);
		OptionsModel optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
		EventManager.TriggerEvent("optionsPushToTalkVolumeChanged", optionsModel.GetVoiceChatVolume());
    }

	/// <summary>
	/// Check if a video needs to be played before GameStart
	/// </summary>
	private void CheckForVideo()
    {
        if (playVideoOnSpawn)
        {
			EventManager.TriggerEvent("gamePlayVideo");
		}
        else
        {
			EventManager.TriggerEvent("gameGameStarted");
		}   
    }

    /// <summary>
    /// Enable the Mesh Reference for this specific roomScene
    /// </summary>
    void EnableMeshAreas()
    {
		EventManager.TriggerEvent("DYNAMIC_MESH_FILTER_TOGGLE_MESH_AREAS", meshAreas, 0f);
    }
	#endregion
}
