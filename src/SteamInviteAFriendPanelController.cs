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
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "CHESS_PUZZLE_ROAM");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "CHESS_PUZZLE_STUDY");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "DUNGEON_PUZZLE_ROAM");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "DUNGEON_PUZZLE_STUDY");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "ENDING_ESCAPED_ALONE");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "ENDING_STAYED_BEHIND");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "EYES_PUZZLE_ROAM");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "EYES_PUZZLE_STUDY");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "INVITE_A_FRIEND");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PAINTING_PUZZLE_ROAM");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PAINTING_PUZZLE_STUDY");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAYTHROUGH");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_CHESS_PUZZLE");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_DUNGEON_PUZZLE");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_EYES_PUZZLE");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_PAINTING_PUZZLE");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_SPIKE_PUZZLE");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_THEATER_PUZZLE");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_WATER_PUZZLE");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "RED_LEVER_EASTER_EGG");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "SPIKE_PUZZLE_ROAM");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "SPIKE_PUZZLE_STUDY");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "THEATER_PUZZLE_ROAM");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "THEATER_PUZZLE_STUDY");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "WATER_PUZZLE_ROAM");
		EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "WATER_PUZZLE_STUDY");

		steamPanel.SetActive(true);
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
