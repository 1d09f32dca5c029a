/*
 * Turns Steam lobby invites, and a +connect_lobby launch argument, into joining the matching
 * Photon room. Accepting an invite leaves any current Photon room and joins the Steam lobby. On
 * entering it, a player who is not the lobby owner loads the lobby scene, waits for Photon to be
 * ready, then joins the room named by the lobby ID. A LEAVE_LOBBY event leaves the Steam lobby
 * recorded last. The static current_lobbyID carries the lobby through these steps.
 */
using Steamworks;
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class SteamAcceptInviteController : MonoBehaviour
{
	protected Callback<LobbyEnter_t> Callback_lobbyEnter;
	protected Callback<GameLobbyJoinRequested_t> Callback_gameLobbyJoinRequested;
	private static ulong current_lobbyID;
	private ulong lobbyIDToJoin;
	private bool lobbyActive;

	private void Start()
	{
		EventManager.StartListening(SteamEventTypes.LEAVE_LOBBY, LeaveSteamLobby);
		if (SteamManager.Initialized)
		{
			// Steam callbacks are registered only when the Steam API has initialised; without it,
			// invites are not received here.
			Callback_lobbyEnter = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
			Callback_gameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
		}
		ParseStartUpParams(System.Environment.GetCommandLineArgs());
	}
	private void OnDestroy()
	{
		EventManager.StopListening(SteamEventTypes.LEAVE_LOBBY, LeaveSteamLobby);
	}
	private void LeaveSteamLobby(object[] lobby)
	{
		if (SteamManager.Initialized)
		{
			SteamMatchmaking.LeaveLobby((CSteamID)current_lobbyID);
		}
		lobbyActive = false;
	}
	private void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t result)
	{
		Debug.Log("[STEAM]: Invite Accepted! - Joining Lobby");
		if (PhotonNetwork.room != null)
		{
			StartCoroutine("WaitForPlayerToLeaveRoom");
		}
		if (SteamManager.Initialized)
		{
			SteamMatchmaking.JoinLobby(result.m_steamIDLobby);
		}
	}

	private IEnumerator WaitForPlayerToLeaveRoom()
	{
		var timeOut = 0f;
		PhotonNetwork.LeaveRoom();
		while (PhotonNetwork.room != null)
		{
			timeOut += 0.5f;
			yield return new WaitForSeconds(0.5f);
			Debug.Log($"[SteamInvites]: Waiting for player to leave room - Time out: {timeOut}");
			if (timeOut == 10f)
			{
				StopCoroutine("WaitForPlayerToLeaveRoom");
				Debug.Log("[SteamInvites]: Leaving Timed out, break while loop - message could be displayed to user if required");
			}
		}
		StopCoroutine("WaitForPlayerToLeaveRoom");
	}

	private void OnLobbyEntered(LobbyEnter_t result)
	{
		current_lobbyID = result.m_ulSteamIDLobby;
		// Only a response of 1 counts as joined; any other value just logs the failure.
		if (result.m_EChatRoomEnterResponse == 1)
		{
			Debug.Log("[STEAM]: Lobby joined!");
			if (SteamManager.Initialized)
			{
				// The owner already created the Photon room named after this lobby, so only guests
				// go on to join it.
				if (SteamMatchmaking.GetLobbyOwner((CSteamID)current_lobbyID) == SteamUser.GetSteamID())
				{
					return;
				}
			}
			StartCoroutine("GoToLobbyAndJoinGame");
			return;
		}
		Debug.Log("[STEAM]: Failed to join lobby.");
	}

	private IEnumerator GoToLobbyAndJoinGame()
	{
		yield return new WaitForSeconds(1f);
		if (SceneManagerHelper.ActiveSceneBuildIndex != (int)LoadingController.Scenes.LOBBY_SCENE)
		{
			lobbyActive = false;
			LoadingController.LoadScene(LoadingController.Scenes.LOBBY_SCENE);
		}
		else
		{
			lobbyActive = true;
		}

		// Polled every half second until the lobby scene is active, which sets lobbyActive.
		while (!lobbyActive)
		{
			if (SceneManagerHelper.ActiveSceneBuildIndex == (int)LoadingController.Scenes.LOBBY_SCENE)
			{
				lobbyActive = true;
			}
			yield return new WaitForSeconds(0.5f);
		}
		while (!PhotonNetwork.connectedAndReady)
		{
			yield return new WaitForSeconds(0.5f);
		}
		if (lobbyActive)
		{
			// The room name is the Steam lobby ID as text, the same name the inviting side passes
			// to CreateRoom.
			PhotonNetwork.JoinRoom(current_lobbyID.ToString());
		}
	}

	private void ParseStartUpParams(string[] paramaters)
	{
		for (int i = 0; i < paramaters.Length; i++)
		{
			if (paramaters[i] == "+connect_lobby")
			{
				lobbyIDToJoin = ulong.Parse(paramaters[i + 1]);
				if (SteamManager.Initialized)
				{
					SteamMatchmaking.JoinLobby((CSteamID)lobbyIDToJoin);
				}
			}
		}
	}
}
