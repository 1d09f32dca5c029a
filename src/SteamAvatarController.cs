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
	private byte[] Image;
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
		Texture2D texture2D = new Texture2D(1, 1);
		texture2D.LoadImage(data);
		playerAvatar.texture = texture2D;
		if (!PhotonNetwork.isMasterClient)
		{
			photonView.RPC("SteamRPC_SendAvatarToPlayer", PhotonTargets.MasterClient, myAvatar.EncodeToPNG());
		}
	}

	private Texture2D GetPlayerAvatar(CSteamID user)
	{
		avatarNumber = SteamFriends.GetMediumFriendAvatar(user);
		uint num;
		uint num2;
		if (SteamUtils.GetImageSize(avatarNumber, out num, out num2) && num > 0u && num2 > 0u)
		{
			Image = new byte[(int)(num * num2) * 4];
			Texture2D texture2D = new Texture2D((int)num, (int)num2, TextureFormat.RGBA32, false, true);
			if (SteamUtils.GetImageRGBA(avatarNumber, Image, (int)(num * num2) * 4))
			{
				texture2D.LoadRawTextureData(Image);
				texture2D.Apply();
			}
			myAvatar = texture2D;
			return texture2D;
		}
		return new Texture2D(0, 0);
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		base.OnPhotonPlayerConnected(newPlayer);
		otherPlayerAvatar.texture = new Texture2D(0, 0);
		if (myAvatar != null)
		{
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
		foreach (var gameObject in avatars)
		{
			gameObject.SetActive(true);
		}
	}

	public override void OnLeftRoom()
	{
		base.OnLeftRoom();
		foreach (var gameObject in avatars)
		{
			gameObject.SetActive(false);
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
