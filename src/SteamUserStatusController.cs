/*
 * Uses the Steam persona name as the Photon player name and, on every scene load, sets the Steam
 * rich presence status.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SteamUserStatusController : MonoBehaviour
{
	private void Start()
	{
		PhotonNetwork.playerName = SteamFriends.GetPersonaName();
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}
	private void OnSceneLoaded(Scene scene, LoadSceneMode loadMode)
	{
		// Only the game and game-over scenes count as in game.
		if(scene.buildIndex != (int)LoadingController.Scenes.GAME_SCENE && scene.buildIndex != (int)LoadingController.Scenes.GAME_OVER)
		{
			SteamFriends.SetRichPresence("status", "Currently browsing the menus");
		}
		else
		{
			SteamFriends.SetRichPresence("status", "Currently ingame");
		}
		
	}
}
