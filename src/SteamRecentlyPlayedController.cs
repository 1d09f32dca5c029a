/*
 * On joining a Photon room, sends the local Steam ID to the other players, buffered so later
 * joiners also get it. Each receiver records that user in Steam as recently played with.
 */
using Steamworks;
using Photon;
using System;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class SteamRecentlyPlayedController : PunBehaviour
{
	public override void OnJoinedRoom()
	{
		base.OnJoinedRoom();
		SetRecentPlayer();
	}
	private void SetRecentPlayer()
	{
		if (SteamManager.Initialized)
		{
			CSteamID id = SteamUser.GetSteamID();
			photonView.RPC("SendPlayerID", PhotonTargets.OthersBuffered, id.ToString());
		}
	}

	[PunRPC]
	public void SendPlayerID(string playerID)
	{
		SteamFriends.SetPlayedWith(new CSteamID(Convert.ToUInt64(playerID)));
	}
}
