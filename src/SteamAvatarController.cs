/*
 * Shows the local player's Steam avatar and the other player's avatar in two UI images. On Start,
 * the medium avatar is read from Steam as raw RGBA into a texture. On joining a room it is shown,
 * and a client that is not master sends it as PNG bytes to the master client. Existing clients
 * send theirs to each player who connects. Received bytes are decoded into the second image, and
 * disconnects clear it.
 */
using Photon;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PhotonView))]
public class SteamAvatarController : PunBehaviour
{
	public RawImage playerAvatar;
	public RawImage otherPlayerAvatar;
	public GameObject[] avatars;
	private byte[] avatarPixels;
	private int avatarNumber;
	private Texture2D myAvatar;
	private Texture2D otherAvatar;
	private Texture2D fetchedAvatar;

	private void Start()
	{
		playerAvatar.texture = new Texture2D(0, 0);
		otherPlayerAvatar.texture = new Texture2D(0, 0);
		fetchedAvatar = GetPlayerAvatar(SteamUser.GetSteamID());
	}

	private void SetPlayerAvatar()
	{
		playerAvatar.texture = fetchedAvatar;
		// Without an avatar from Steam the empty texture stays and none is sent.
		if (myAvatar == null)
		{
			return;
		}
		var data = myAvatar.EncodeToPNG();
		Texture2D avatarCopy = new Texture2D(1, 1);
		avatarCopy.LoadImage(data);
		playerAvatar.texture = avatarCopy;
		if (!PhotonNetwork.isMasterClient)
		{
			photonView.RPC("SteamRPC_SendAvatarToPlayer", PhotonTargets.MasterClient, myAvatar.EncodeToPNG());
		}
	}

	private Texture2D GetPlayerAvatar(CSteamID user)
	{
		avatarNumber = SteamFriends.GetMediumFriendAvatar(user);
		uint width;
		uint height;
		if (SteamUtils.GetImageSize(avatarNumber, out width, out height) && width > 0u && height > 0u)
		{
			// Steam returns 4 bytes per pixel, so a 64 by 64 avatar needs 64*64*4 = 16384 bytes.
			avatarPixels = new byte[(int)(width * height) * 4];
			Texture2D avatar = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
			if (SteamUtils.GetImageRGBA(avatarNumber, avatarPixels, (int)(width * height) * 4))
			{
				avatar.LoadRawTextureData(avatarPixels);
				avatar.Apply();
			}
			myAvatar = avatar;
			return avatar;
		}
		// An unknown or zero-size avatar leaves myAvatar unset, so nothing is sent later.
		return new Texture2D(0, 0);
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		base.OnPhotonPlayerConnected(newPlayer);
		otherPlayerAvatar.texture = new Texture2D(0, 0);
		if (myAvatar != null)
		{
			// This runs on every client already in the room, so each one sends its avatar to the
			// others when someone connects.
			photonView.RPC("SteamRPC_SendAvatarToPlayer", PhotonTargets.Others, myAvatar.EncodeToPNG());
		}
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		base.OnPhotonPlayerDisconnected(otherPlayer);
		otherPlayerAvatar.texture = new Texture2D(0, 0);
		otherAvatar = new Texture2D(0, 0);
	}

	public override void OnJoinedRoom()
	{
		base.OnJoinedRoom();
		SetPlayerAvatar();
		foreach (var avatarObject in avatars)
		{
			avatarObject.SetActive(true);
		}
	}

	public override void OnLeftRoom()
	{
		base.OnLeftRoom();
		foreach (var avatarObject in avatars)
		{
			avatarObject.SetActive(false);
		}
	}

	[PunRPC]
	private void SteamRPC_SendAvatarToPlayer(byte[] avatar)
	{
		otherAvatar = new Texture2D(1, 1);
		otherAvatar.LoadImage(avatar);
		otherPlayerAvatar.texture = otherAvatar;
	}
}
