/*
 * Runs the host side of a friend invite. Each time it is enabled, it asks Steam for a private
 * two-player lobby and records the lobby ID when the call result arrives; failures show a message
 * and close the panel. StartInvitingProcess opens the Steam invite overlay for that lobby and
 * creates a hidden Photon room named by the lobby ID, carrying the typed room name as a custom
 * property. Joining the room, or failing to create it, raises the EventManager events that switch
 * the matchmaking UI.
 */
using Photon;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ExitGames.Client.Photon;

public class SteamInviteController : PunBehaviour
{
	public Button inviteAFriendButton;
	public InputField roomNameInputField;
	private CSteamID m_Lobby;
	private CallResult<LobbyCreated_t> OnLobbyCreatedCallResult;
	private byte maxAmountOfPlayers = 2;
	private int maxAmountOfPlayersRoom = 2;
	private const string customRoomName = "CustomRoomName";
	
	private void OnEnable()
	{
		if (SteamManager.Initialized)
		{
			OnLobbyCreatedCallResult = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
			var apiCall = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePrivate, maxAmountOfPlayersRoom);
			OnLobbyCreatedCallResult.Set(apiCall);
			// Only keyboard-and-mouse players may type a name. Other input configurations get a
			// random one from Room0 to Room9999, since the int overload of Random.Range excludes
			// its upper bound.
			if (TeamUtility.IO.InputManager.GetInputConfiguration(TeamUtility.IO.PlayerID.One).name == "KeyboardAndMouse")
			{
				roomNameInputField.interactable = true;
			}
			else
			{
				roomNameInputField.text = "Room" + UnityEngine.Random.Range(0, 10000).ToString();
				roomNameInputField.interactable = false;
			}
		}
		else
		{
			MessageModel.instance.SetButtonState(true);
			MessageModel.instance.SetCurrentMessage("Failed to connect to steam services");
			EventManager.TriggerEvent(SteamEventTypes.CLOSE_INVITE_PANEL, true);
			EventManager.TriggerEvent("matchmakingMessageStatus", true);
		}
	}

	private void FixedUpdate()
	{
		// The invite button is enabled only while the room name has non-blank text, so the button
		// cannot start with a blank name.
		if (roomNameInputField.text.Trim() != "")
		{
			inviteAFriendButton.interactable = true;
		}
		else
		{
			inviteAFriendButton.interactable = false;
		}
	}

	private void OnLobbyCreated(LobbyCreated_t pCallback, bool bIOFailure) {
		// A failed creation has no lobby to invite to or to name the room by.
		if (bIOFailure || pCallback.m_eResult != EResult.k_EResultOK)
		{
			MessageModel.instance.SetButtonState(true);
			MessageModel.instance.SetCurrentMessage("Failed to connect to steam services");
			EventManager.TriggerEvent(SteamEventTypes.CLOSE_INVITE_PANEL, true);
			EventManager.TriggerEvent("matchmakingMessageStatus", true);
			return;
		}
		m_Lobby = (CSteamID)pCallback.m_ulSteamIDLobby;
		Debug.Log("STEAM: Lobby Created");
	}

	public void StartInvitingProcess()
	{
		MessageModel.instance.SetCurrentMessage("Creating Room");
		MessageModel.instance.SetButtonState(false);
		EventManager.TriggerEvent("matchmakingMessageStatus", true);
		SteamFriends.ActivateGameOverlayInviteDialog(m_Lobby);
		var roomName = roomNameInputField.text.Trim();
		RoomOptions customRoomOptions = new RoomOptions()
		{
			CustomRoomPropertiesForLobby = new string[] { customRoomName },
			CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { customRoomName, roomName } },
			IsVisible = false,
			MaxPlayers = maxAmountOfPlayers
		};
		// Naming the room after the Steam lobby ID lets invitees, who learn that ID from the
		// lobby, join the same room.
		PhotonNetwork.CreateRoom(m_Lobby.ToString(), customRoomOptions, null);
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "INVITE_A_FRIEND");
	}

	public void CancelInviteProcess()
	{
		EventManager.TriggerEvent(SteamEventTypes.LEAVE_LOBBY);
		EventManager.TriggerEvent(SteamEventTypes.CLOSE_INVITE_PANEL, true);
	}

	public override void OnJoinedRoom()
	{
		base.OnJoinedRoom();
		EventManager.TriggerEvent("matchmakingMessageStatus", false);
		EventManager.TriggerEvent(SteamEventTypes.CLOSE_INVITE_PANEL, false);
		EventManager.TriggerEvent("matchmakingRoomStatus", true);
	}

	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		base.OnPhotonCreateRoomFailed(codeAndMsg);
		// The status message is hidden, then shown again with the failure text set in between.
		EventManager.TriggerEvent("matchmakingMessageStatus", false);
		EventManager.TriggerEvent(SteamEventTypes.CLOSE_INVITE_PANEL, true);
		MessageModel.instance.SetButtonState(true);
		MessageModel.instance.SetCurrentMessage("Failed to create room");
		EventManager.TriggerEvent("matchmakingMessageStatus", true);
	}
}
