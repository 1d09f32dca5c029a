/*
 * Opens and closes the Steam invite panel in response to EventManager events, setting the invite
 * button's visibility from the event's first argument. Starting a game or leaving a Photon room
 * raises LEAVE_LOBBY so the Steam lobby is left. Joining a room hides the invite button.
 */
using Photon;
using UnityEngine;

public class SteamInviteAFriendPanelController : PunBehaviour
{
	public GameObject steamPanel;
	public GameObject inviteButtonLobby;
	private void Start()
	{
		EventManager.StartListening(SteamEventTypes.OPEN_INVITE_PANEL, OpenPanel);
		EventManager.StartListening(SteamEventTypes.CLOSE_INVITE_PANEL, ClosePanel);
		EventManager.StartListening("lobby_StartingGame", GameIsStarting);
	}
	private void OnDestroy()
	{
		EventManager.StopListening(SteamEventTypes.OPEN_INVITE_PANEL, OpenPanel);
		EventManager.StopListening(SteamEventTypes.CLOSE_INVITE_PANEL, ClosePanel);
		EventManager.StopListening("lobby_StartingGame", GameIsStarting);
	}
	private void OpenPanel(object[] buttonState)
	{
		steamPanel.SetActive(true);
		// The first argument must be a bool, as OpenPanelButton and the invite controller send;
		// anything else fails the cast.
		inviteButtonLobby.SetActive((bool)buttonState[0]);
	}

	private void ClosePanel(object[] buttonState)
	{
		steamPanel.SetActive(false);
		inviteButtonLobby.SetActive((bool)buttonState[0]);
	}

	private void GameIsStarting(object[] arg0)
	{
		EventManager.TriggerEvent(SteamEventTypes.LEAVE_LOBBY);
	}

	public void OpenPanelButton()
	{
		EventManager.TriggerEvent(SteamEventTypes.OPEN_INVITE_PANEL, true);
	}

	public override void OnLeftRoom()
	{
		base.OnLeftRoom();
		inviteButtonLobby.SetActive(true);
		EventManager.TriggerEvent(SteamEventTypes.LEAVE_LOBBY);
	}

	public override void OnJoinedRoom()
	{
		base.OnJoinedRoom();
		inviteButtonLobby.SetActive(false);
	}
}
