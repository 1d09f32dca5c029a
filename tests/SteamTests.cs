/*
 * Exercises the game's Steam integration by building scene objects by hand, stepping EngineLoop
 * frames, and then checking what SteamStandIn and PhotonStandIn recorded. Every fact starts with
 * Managers, and most run a frame before acting so that the new components start first. The invite
 * facts combine Managers, InvitePanel and ConnectToPhoton. The invite-accepting facts add
 * FriendsLobby, which prepares a hidden room and a lobby scene at build index 5, and the avatar
 * facts use RoomPanel. Assertions cover achievements, rich presence, lobby and room creation,
 * overlay calls, failure messages and which panels are active.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SteamTests : GameTest
{
    /// <summary>The persistent managers object with the Steam parts the first scene holds.</summary>
    private static GameObject Managers()
    {
        // The Steam components are added to the object Hub returns, so they share that object
        // rather than a new one.
        var managers = Hub().gameObject;
        managers.AddComponent<SteamManager>();
        managers.AddComponent<SteamAchievementUnlockerController>();
        managers.AddComponent<SteamAcceptInviteController>();
        return managers;
    }

    private static void ConnectToPhoton()
    {
        PhotonNetwork.ConnectUsingSettings(GameInfo.GAME_VERSION);
        // Three frames give the Photon connection time to progress before a test opens the invite
        // panel or creates a room.
        EngineLoop.Frames(3);
    }

    /// <summary>The menu's invite panel: the panel controller, the (closed) Steam panel with its inviter, the lobby's invite button.</summary>
    private static SteamInviteController InvitePanel(out SteamInviteAFriendPanelController panel)
    {
        // MessageModel is created because the failure paths are checked through
        // MessageModel.instance.GetCurrentMessage.
        new GameObject("Messages").AddComponent<MessageModel>();
        var steamPanel = new GameObject("SteamPanel");
        // The Steam panel starts inactive; the tests expect OpenPanelButton to activate it and any
        // failure to deactivate it again.
        steamPanel.SetActive(false);
        var inviter = steamPanel.AddComponent<SteamInviteController>();
        inviter.inviteAFriendButton = new GameObject("InviteButton").AddComponent<Button>();
        inviter.roomNameInputField = new GameObject("RoomName").AddComponent<InputField>();
        // The panel controller is handed back through the out parameter, and the inviter is the
        // return value.
        panel = new GameObject("InvitePanel").AddComponent<SteamInviteAFriendPanelController>();
        panel.steamPanel = steamPanel;
        panel.inviteButtonLobby = new GameObject("InviteButtonLobby");
        return inviter;
    }

    [Fact]
    public void AnUnlockedAchievementIsSetAndStoredOnce()
    {
        Managers();
        EngineLoop.Frame();

        EventManager.TriggerEvent(AchievementEventTypes.ACHIEVEMENT_UNLOCKED, AchievementTypes.WATER_PUZZLE_ROAM);
        // The same achievement is raised twice, but the asserts expect one stored name and one
        // StoreStats call, so a repeat unlock must not store again.
        EventManager.TriggerEvent(AchievementEventTypes.ACHIEVEMENT_UNLOCKED, AchievementTypes.WATER_PUZZLE_ROAM);

        Assert.Equal(new[] { "WATER_PUZZLE_ROAM" }, SteamStandIn.StoredAchievements.ToArray());
        Assert.Equal(1, SteamStandIn.StoreStatsCalls);
    }

    [Fact]
    public void RichPresenceFollowsTheScene()
    {
        // The persona name is set before the components start so that the first frame can copy it
        // into PhotonNetwork.playerName.
        SteamStandIn.PersonaName = "Ada";
        var managers = Managers();
        managers.AddComponent<SteamUserStatusController>();
        EngineLoop.Frame();
        Assert.Equal("Ada", PhotonNetwork.playerName);

        // Each scene load gets one frame before the status key is read; GAME_OVER keeps the
        // in-game status and LOBBY_SCENE returns to the menu status.
        LoadingController.LoadScene(LoadingController.Scenes.MAIN_MENU);
        EngineLoop.Frame();
        Assert.Equal("Currently browsing the menus", SteamStandIn.RichPresence["status"]);
        LoadingController.LoadScene(LoadingController.Scenes.GAME_SCENE);
        EngineLoop.Frame();
        Assert.Equal("Currently ingame", SteamStandIn.RichPresence["status"]);
        LoadingController.LoadScene(LoadingController.Scenes.GAME_OVER);
        EngineLoop.Frame();
        Assert.Equal("Currently ingame", SteamStandIn.RichPresence["status"]);
        LoadingController.LoadScene(LoadingController.Scenes.LOBBY_SCENE);
        EngineLoop.Frame();
        Assert.Equal("Currently browsing the menus", SteamStandIn.RichPresence["status"]);
    }

    [Fact]
    public void InvitingAFriendMakesAPrivateLobbyAndAHiddenRoomNamedByIt()
    {
        Managers();
        SteamInviteAFriendPanelController panel;
        var inviter = InvitePanel(out panel);
        EngineLoop.Frame();
        ConnectToPhoton();

        panel.OpenPanelButton();
        Assert.True(panel.steamPanel.activeSelf);
        // Opening the panel shows it at once, but no lobby or achievement exists until the frames
        // below have run.
        Assert.Empty(SteamStandIn.Achievements);
        EngineLoop.Frames(3);
        var lobby = SteamStandIn.Lobbies.Single();
        Assert.Equal(ELobbyType.k_ELobbyTypePrivate, lobby.Type);
        Assert.Equal(SteamStandIn.LocalSteamId, lobby.Owner);

        // The trailing space is deliberate: the CustomRoomName assert expects "Crypt", so the name
        // is trimmed before it is stored.
        inviter.roomNameInputField.text = "Crypt ";
        EngineLoop.Frame();
        Assert.True(inviter.inviteAFriendButton.interactable);
        inviter.StartInvitingProcess();
        EngineLoop.Frames(3);

        // The single overlay call names the lobby, and the Photon room takes the lobby id's
        // decimal string as its name and stays hidden from the room list.
        Assert.Equal("InviteDialog " + lobby.Id, SteamStandIn.OverlayCalls.Single().ToString());
        Assert.Equal(lobby.Id.ToString(), PhotonNetwork.room.Name);
        Assert.False(PhotonNetwork.room.IsVisible);
        Assert.Equal("Crypt", PhotonNetwork.room.CustomProperties["CustomRoomName"]);
        Assert.False(panel.steamPanel.activeSelf);
        Assert.False(panel.inviteButtonLobby.activeSelf);
        Assert.Equal(new[] { "INVITE_A_FRIEND" }, SteamStandIn.StoredAchievements.ToArray());
        // Inviting stores INVITE_A_FRIEND and closes both panels while the active scene stays at
        // build index 0.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        // The partner joins the room; starting the game leaves the Steam lobby.
        PhotonStandIn.AddRemotePlayer("Friend");
        Assert.Equal("Friend", PhotonNetwork.otherPlayers.Single().NickName);
        EventManager.TriggerEvent(MatchmakingEventTypes.STARTING_GAME);
        Assert.Empty(SteamStandIn.Lobbies);
    }

    [Fact]
    public void AFailedLobbyOrRoomCreationReopensTheInviteButtonWithAMessage()
    {
        Managers();
        SteamInviteAFriendPanelController panel;
        var inviter = InvitePanel(out panel);
        EngineLoop.Frame();
        ConnectToPhoton();
        // Only the first lobby creation fails, so the second OpenPanelButton below creates a lobby
        // normally.
        SteamStandIn.FailNextLobbyCreate();
        panel.OpenPanelButton();
        EngineLoop.Frames(3);
        Assert.Equal("Failed to connect to steam services", MessageModel.instance.GetCurrentMessage());
        Assert.False(panel.steamPanel.activeSelf);
        Assert.True(panel.inviteButtonLobby.activeSelf);

        panel.OpenPanelButton();
        EngineLoop.Frames(3);
        // A room already named after the new lobby's id is added, so the inviter's attempt to
        // create that room fails.
        PhotonStandIn.AddRoom(SteamStandIn.Lobbies.Single().Id.ToString(), new RoomOptions { MaxPlayers = 2 });

        inviter.roomNameInputField.text = "Crypt";
        inviter.StartInvitingProcess();
        EngineLoop.Frames(3);

        // A failed room creation leaves the player outside any room, shows its own message, and
        // restores the lobby invite button.
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal("Failed to create room", MessageModel.instance.GetCurrentMessage());
        Assert.False(panel.steamPanel.activeSelf);
        Assert.True(panel.inviteButtonLobby.activeSelf);
    }

    [Fact]
    public void WithoutSteamTheInvitePanelReportsTheFailureAndAchievementsOnlyLog()
    {
        // Steam is marked as not running before Managers, so the components see it as unavailable
        // from the start.
        SteamStandIn.SteamClientRunning = false;
        Managers();
        SteamInviteAFriendPanelController panel;
        InvitePanel(out panel);
        EngineLoop.Frame();

        panel.OpenPanelButton();
        EventManager.TriggerEvent(AchievementEventTypes.ACHIEVEMENT_UNLOCKED, AchievementTypes.RED_LEVER_EASTER_EGG);
        EngineLoop.Frames(3);

        Assert.Equal("Failed to connect to steam services", MessageModel.instance.GetCurrentMessage());
        Assert.False(panel.steamPanel.activeSelf);
        Assert.True(panel.inviteButtonLobby.activeSelf);
        Assert.Empty(SteamStandIn.Lobbies);
        // With Steam down, the unlock produces only an error log line, and no lobby or achievement
        // is recorded.
        Assert.Contains("Error: Achievement Unlocked: RED_LEVER_EASTER_EGG", EngineLoop.Log);
        Assert.Empty(SteamStandIn.Achievements);
    }

    /// <summary>A friend's lobby with its hidden room, and the lobby scene holding the invite panel.</summary>
    private static ulong FriendsLobby(ulong friend)
    {
        // The friend's lobby takes the same 2 that the hidden room uses as MaxPlayers, and the
        // room is named by the lobby id's decimal string.
        ulong lobby = SteamStandIn.CreateFriendLobby(friend, 2);
        PhotonStandIn.AddRoom(lobby.ToString(), new RoomOptions { IsVisible = false, MaxPlayers = 2 }, "Friend");
        // Loading build index 5 runs this builder, which gives the freshly loaded scene its own
        // invite panel with both referenced objects.
        SceneManager.RegisterScene(5, "Lobby", () =>
        {
            var panel = new GameObject("InvitePanel").AddComponent<SteamInviteAFriendPanelController>();
            panel.steamPanel = new GameObject("SteamPanel");
            panel.inviteButtonLobby = new GameObject("InviteButtonLobby");
        });
        return lobby;
    }

    [Fact]
    public void AcceptingAnInviteInTheOverlayLoadsTheLobbyThenJoinsTheRoom()
    {
        Managers();
        LoadingController.LoadScene(LoadingController.Scenes.MAIN_MENU);
        EngineLoop.Frame();
        ConnectToPhoton();
        // Adding 7 gives the friend an id that is distinct from the local one.
        ulong friend = SteamStandIn.LocalSteamId + 7;
        ulong lobby = FriendsLobby(friend);

        SteamStandIn.RaiseLobbyJoinRequested(lobby, friend);
        // RunFor(3f) allows time for the whole chain: joining the lobby, loading scene 5 and
        // joining the room named by the lobby id.
        EngineLoop.RunFor(3f);

        Assert.Contains(SteamStandIn.LocalSteamId, SteamStandIn.FindLobby(lobby).Members);
        Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(lobby.ToString(), PhotonNetwork.room.Name);
        // The lobby scene's panel was there to hear the room being joined.
        Assert.False(Object.FindObjectOfType<SteamInviteAFriendPanelController>().inviteButtonLobby.activeSelf);
    }

    [Fact]
    public void AFailedLobbyJoinStaysInTheMenu()
    {
        Managers();
        LoadingController.LoadScene(LoadingController.Scenes.MAIN_MENU);
        EngineLoop.Frame();
        ConnectToPhoton();
        ulong friend = SteamStandIn.LocalSteamId + 7;
        ulong lobby = FriendsLobby(friend);

        // Only the next lobby join fails, so the join request leaves the player outside both the
        // lobby scene and any room.
        SteamStandIn.FailNextLobbyJoin();
        SteamStandIn.RaiseLobbyJoinRequested(lobby, friend);
        EngineLoop.RunFor(3f);

        Assert.Contains("[STEAM]: Failed to join lobby.", EngineLoop.Log);
        // Build index 3 is the scene the test expects the earlier MAIN_MENU load to have left
        // active.
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.False(PhotonNetwork.inRoom);
    }

    /// <summary>The lobby's room panel: both avatar images (hidden until in a room) and the recently-played controller.</summary>
    private static SteamAvatarController RoomPanel()
    {
        var roomPanel = new GameObject("RoomPanel");
        // The PhotonView is added first, on the same object, so avatars.photonView resolves to it
        // and its viewID can route received RPCs.
        roomPanel.AddComponent<PhotonView>();
        var avatars = roomPanel.AddComponent<SteamAvatarController>();
        avatars.playerAvatar = new GameObject("You").AddComponent<RawImage>();
        avatars.otherPlayerAvatar = new GameObject("Partner").AddComponent<RawImage>();
        avatars.avatars = new[] { avatars.playerAvatar.gameObject, avatars.otherPlayerAvatar.gameObject };
        // Both avatar objects start hidden; the tests expect them to appear on entering a room and
        // to hide again after leaving.
        foreach (var avatar in avatars.avatars) avatar.SetActive(false);
        roomPanel.AddComponent<SteamRecentlyPlayedController>();
        return avatars;
    }

    [Fact]
    public void BothAvatarsAreShownAndThePartnerIsRecentlyPlayedWith()
    {
        Managers();
        var avatars = RoomPanel();
        var view = avatars.photonView;
        EngineLoop.Frame();
        ConnectToPhoton();

        PhotonNetwork.CreateRoom("Crypt", new RoomOptions { MaxPlayers = 2 }, null);
        EngineLoop.Frames(2);
        // After two frames in the room, the local avatar is a 64-wide texture, both avatars are
        // shown, and SendPlayerID went to others with the local id as a string.
        Assert.Equal(64, avatars.playerAvatar.texture.width);
        Assert.True(avatars.avatars.All(a => a.activeSelf));
        Assert.Equal(SteamStandIn.LocalSteamId.ToString(), PhotonStandIn.SentToOthers.Single(r => r.MethodName == "SendPlayerID").Args[0]);

        PhotonStandIn.AddRemotePlayer("Friend");
        // A remote player joining triggers sending the local avatar, as PNG bytes equal to a blank
        // 64x64 texture's encoding.
        var mine = (byte[])PhotonStandIn.SentToOthers.Single(r => r.MethodName == "SteamRPC_SendAvatarToPlayer").Args[0];
        Assert.Equal(new Texture2D(64, 64).EncodeToPNG(), mine);
        ulong friend = SteamStandIn.LocalSteamId + 7;
        // The partner's 32x32 PNG is expected to become the other avatar's texture, and the id
        // string sent through SendPlayerID is expected to be recorded as recently played with.
        PhotonStandIn.ReceiveRpc(view.viewID, "SteamRPC_SendAvatarToPlayer", new object[] { new Texture2D(32, 32).EncodeToPNG() });
        PhotonStandIn.ReceiveRpc(view.viewID, "SendPlayerID", friend.ToString());

        Assert.Equal(32, avatars.otherPlayerAvatar.texture.width);
        Assert.Equal(new[] { friend }, SteamStandIn.PlayedWith.ToArray());

        // Leaving the room and running two frames hides both avatars again.
        PhotonNetwork.LeaveRoom();
        EngineLoop.Frames(2);
        Assert.False(avatars.avatars.Any(a => a.activeSelf));
    }

    [Fact]
    public void WithoutASteamAvatarTheRoomStillShowsTheAvatarsAndThePartners()
    {
        Managers();
        // With the local Steam avatar removed, both avatars must still be shown, and the partner's
        // received texture must still be applied.
        SteamStandIn.RemoveAvatar(SteamStandIn.LocalSteamId);
        var avatars = RoomPanel();
        EngineLoop.Frame();
        ConnectToPhoton();

        PhotonNetwork.CreateRoom("Crypt", new RoomOptions { MaxPlayers = 2 }, null);
        EngineLoop.Frames(2);
        Assert.True(avatars.avatars.All(a => a.activeSelf));
        PhotonStandIn.AddRemotePlayer("Friend");
        PhotonStandIn.ReceiveRpc(avatars.photonView.viewID, "SteamRPC_SendAvatarToPlayer", new object[] { new Texture2D(32, 32).EncodeToPNG() });
        Assert.Equal(32, avatars.otherPlayerAvatar.texture.width);
    }

    [Fact]
    public void TheStorePageButtonsOpenTheOverlay()
    {
        Managers();
        var links = new GameObject("StoreLinks").AddComponent<StorePageLinkView>();
        EngineLoop.Frame();

        // Each button adds one overlay call in order, the store page first and then a web page,
        // and neither unlocks an achievement.
        links.StorePageWwhtgButton();
        links.OpenDiscordPage();

        Assert.Equal(new[] { "Store 0", "WebPage https://community.example/invite" }, SteamStandIn.OverlayCalls.Select(c => c.ToString()).ToArray());
        Assert.Empty(SteamStandIn.Achievements);
    }
}
