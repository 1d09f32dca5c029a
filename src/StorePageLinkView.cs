/*
 * Button handlers that open the Steam overlay on two store pages and on a web page.
 */
using Steamworks;
using UnityEngine;

public class StorePageLinkView : MonoBehaviour
{
	// Placeholder store app ids; set to the real ones.
	private const uint WwhtgAppId = 0u;
	private const uint WwhtAppId = 0u;

	public void StorePageWwhtgButton()
	{
		SteamFriends.ActivateGameOverlayToStore(new AppId_t(WwhtgAppId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
	}

	public void StorePageWwhtButton()
	{
		SteamFriends.ActivateGameOverlayToStore(new AppId_t(WwhtAppId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
	}

	public void OpenDiscordPage()
	{
		// The page opens inside the Steam overlay rather than in an outside browser.
		SteamFriends.ActivateGameOverlayToWebPage("https://community.example/invite");
	}
}
