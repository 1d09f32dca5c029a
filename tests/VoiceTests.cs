using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VivoxUnity;
using Xunit;

public class VoiceTests : GameTest
{
    /// <summary>The persistent managers object with Steam and the Vivox controller, run until the login is answered.</summary>
    private static OptionsModel LoggedInVoice(System.Action whileLoggingIn = null)
    {
        var managers = Hub().gameObject;
        managers.AddComponent<SteamManager>();
        managers.AddComponent<VivoxVoiceController>();
        // The first frame lets the components start. The callback runs before the two frames in
        // which the login is answered, so whatever it does happens while the login is still
        // pending.
        EngineLoop.Frame();
        whileLoggingIn?.Invoke();
        EngineLoop.Frames(2);
        var options = ModelManager.instance.GetModel(OptionsModel.ID) as OptionsModel;
        // The first test expects volume 0.7 to give the partner a volume adjustment of 20, and 0.6
        // to give 10.
        options.SetVoiceChatVolume(0.7f);
        return options;
    }

    /// <summary>
    /// Unlike GameTest.InRoom, this creates the room with no partner in Photon. The partner exists
    /// only in the voice channel.
    /// </summary>
    private static void JoinRoom(string name)
    {
        PhotonNetwork.ConnectUsingSettings(GameInfo.GAME_VERSION);
        EngineLoop.Frames(3);
        PhotonNetwork.CreateRoom(name, new RoomOptions { MaxPlayers = 2 }, null);
        EngineLoop.Frames(3);
    }

    /// <summary>
    /// Adds the partner to the Vivox channel named like the room. Two frames pass before the
    /// participant is looked up, so the controller's mute and volume settings are already applied.
    /// </summary>
    private static IParticipant PartnerInChannel(string channel)
    {
        VivoxStandIn.AddRemoteParticipant(channel, "partner");
        EngineLoop.Frames(2);
        return VivoxStandIn.FindParticipant(channel, "partner");
    }

    [Fact]
    public void VoiceLogsInAndOpensTheRoomsChannelWithTheOptionsVolumeAndMicrophone()
    {
        // The room is joined while the login is still being answered: its channel opens once logged in.
        PhotonNetwork.ConnectUsingSettings(GameInfo.GAME_VERSION);
        EngineLoop.Frames(3);
        var options = LoggedInVoice(() => PhotonNetwork.CreateRoom("Crypt", new RoomOptions { MaxPlayers = 2 }, null));
        // The join tried while the login was pending is refused with this error, yet the
        // assertions below show the channel still opens once logged in.
        Assert.Contains("Error: [Vivox Voice Controller]: Cannot join a channel when not logged in.", EngineLoop.Log);
        // Single also checks that exactly one login session exists.
        var session = VivoxStandIn.LoginSessions.Single();
        Assert.Equal(LoginState.LoggedIn, session.State);
        var partner = PartnerInChannel("Crypt");
        Assert.Equal(ConnectionState.Connected, VivoxStandIn.FindChannelSession("Crypt").AudioState);
        // RoomSystem turns push-to-talk off in the room: the partner is always heard.
        EventManager.TriggerEvent(VivoxVoiceEventTypes.DISABLE_PUSH_TO_TALK);
        Assert.False(partner.LocalMute);
        // With push-to-talk off and the options volume at 0.7, the partner's adjustment is 20.
        Assert.Equal(20, partner.LocalVolumeAdjustment);

        // Both the option and the event carry 0.6, which brings the adjustment down to 10.
        options.SetVoiceChatVolume(0.6f);
        EventManager.TriggerEvent(OptionEventTypes.PUSH_TO_TALK_VOLUME_CHANGED, 0.6f);
        Assert.Equal(10, partner.LocalVolumeAdjustment);
        // With two devices present, choosing Headset and raising MICROPHONE_UPDATED makes it
        // Vivox's active input within two frames.
        Microphone.SetDevices("Built-in", "Headset");
        options.SetMicDevice("Headset");
        EventManager.TriggerEvent(OptionEventTypes.MICROPHONE_UPDATED);
        EngineLoop.Frames(2);
        Assert.Equal("Headset", VivoxStandIn.ActiveInputDevice);

        // Leaving the room closes its channel within four frames.
        PhotonNetwork.LeaveRoom();
        EngineLoop.Frames(4);
        Assert.Null(VivoxStandIn.FindChannelSession("Crypt"));

        // Logged out of voice, the next Photon connect logs in again before a room's channel is joined.
        EventManager.TriggerEvent(VivoxVoiceEventTypes.LOGOUT_VOICE);
        EngineLoop.Frames(2);
        Assert.Equal(LoginState.LoggedOut, session.State);
        // Dropping the Photon connection lets JoinRoom connect again, and that connect is what
        // starts the new login.
        PhotonStandIn.LoseConnection();
        JoinRoom("Attic");
        Assert.Equal(ConnectionState.Connected, VivoxStandIn.FindChannelSession("Attic").AudioState);
    }

    [Fact]
    public void ARefusedLoginIsLoggedAndTheNextPhotonConnectLogsInAgain()
    {
        VivoxStandIn.FailNextLogin();
        LoggedInVoice();
        Assert.Contains(EngineLoop.Log, line => line.StartsWith("Error: [Vivox Voice Controller]: ") && line.Contains("Login failed: refused by the voice service"));

        JoinRoom("Crypt");
        // After the reconnect there is still one login session in all, now logged in.
        Assert.Equal(LoginState.LoggedIn, VivoxStandIn.LoginSessions.Single().State);
        Assert.Equal(ConnectionState.Connected, VivoxStandIn.FindChannelSession("Crypt").AudioState);
    }

    /// <summary>What the game scene holds for the walkie-talkie: the audio managers, the walkie-talkie, the local player
    /// and the partner's player, each left hand with its voice relay.</summary>
    private static PlayerController GameScene(out PhotonView voice, out PhotonView partnerVoice, out WalkieTalkie walkie)
    {
        var audio = new GameObject("Audio");
        audio.AddComponent<OneShotAudioManager>();
        var sounds = audio.AddComponent<SoundEffectTypes>();
        // Each clip has 4410 mono samples at 44100 Hz, a tenth of a second.
        sounds.PICKUP_ITEM = AudioClip.Create("pickup", 4410, 1, 44100, false);
        sounds.WALKIE_TALKIE_TURN_ON = AudioClip.Create("on", 4410, 1, 44100, false);
        sounds.WALKIE_TALKIE_TURN_OFF = AudioClip.Create("off", 4410, 1, 44100, false);
        // The partner's left hand gets its own PhotonView and VoiceController. Its viewID is the
        // target of the RPCs the test receives.
        var partnerHand = new GameObject("PartnerLeftHand");
        partnerVoice = partnerHand.AddComponent<PhotonView>();
        partnerHand.AddComponent<VoiceController>();

        var walkieObject = new GameObject("WalkieTalkie");
        walkieObject.AddComponent<PhotonView>();
        walkie = walkieObject.AddComponent<WalkieTalkie>();
        walkie.walkietalkieLight = walkieObject.AddComponent<Light>();
        walkie.WalkieTalkieObject = new GameObject("Model");

        var player = new GameObject("Player");
        player.AddComponent<PhotonView>();
        var controller = player.AddComponent<PlayerController>();
        controller.playerModel = new GameObject("Model");
        // The player's left hand is a child of the player and holds the PhotonView returned as
        // voice. Outgoing walkie-talkie RPCs carry its viewID.
        var leftHand = new GameObject("LeftHand");
        leftHand.transform.parent = player.transform;
        voice = leftHand.AddComponent<PhotonView>();
        controller.leftHand = leftHand.AddComponent<PlayerLeftHand>();
        leftHand.AddComponent<VoiceController>();
        var eyes = new GameObject("Camera");
        eyes.transform.parent = player.transform;
        player.AddComponent<PlayerInteraction>().camera = eyes.AddComponent<Camera>();
        return controller;
    }

    [Fact]
    public void InTheGameThePartnerIsHeardOnlyWhileHoldingPushToTalkOnTheWalkieTalkie()
    {
        LoggedInVoice();
        JoinRoom("Crypt");
        var partner = PartnerInChannel("Crypt");
        PhotonView voice, partnerVoice;
        WalkieTalkie walkie;
        var player = GameScene(out voice, out partnerVoice, out walkie);
        var notices = new List<object>();
        // Records the first argument of each DISPLAY_TEXT event, so the pickup hint can be
        // checked.
        EventManager.StartListening(NotificationEventTypes.DISPLAY_TEXT, args => notices.Add(args[0]));
        // RoomSystem.LaunchGame turns push-to-talk on for the game.
        EventManager.TriggerEvent(VivoxVoiceEventTypes.ENABLE_PUSH_TO_TALK);
        // One frame after enabling push-to-talk, the partner is muted.
        EngineLoop.Frame();
        Assert.True(partner.LocalMute);

        // The partner picks up their walkie-talkie and holds Push-To-Talk on it.
        EventManager.TriggerEvent(PlayerEventTypes.WALKIE_TALKIE_PICKUP, partnerVoice.viewID, false, 2);
        // The partner's open RPC unmutes them at adjustment 20, and their close RPC mutes them
        // again.
        PhotonStandIn.ReceiveRpc(partnerVoice.viewID, "OnWalkieTalkieOpenRPC");
        Assert.False(partner.LocalMute);
        Assert.Equal(20, partner.LocalVolumeAdjustment);
        PhotonStandIn.ReceiveRpc(partnerVoice.viewID, "OnWalkieTalkieCloseRPC");
        Assert.True(partner.LocalMute);

        // Before this player's own pickup their Push-To-Talk tells the partner nothing.
        EngineLoop.PressKey(KeyCode.V);
        EngineLoop.Frame();
        Assert.DoesNotContain(PhotonStandIn.SentToOthers, r => r.MethodName == "OnWalkieTalkieOpenRPC");
        EngineLoop.ReleaseKey(KeyCode.V);
        EngineLoop.Frame();
        Assert.Equal(new[] { voice.viewID }, PhotonStandIn.SentToOthers.Where(r => r.MethodName == "OnWalkieTalkieCloseRPC").Select(r => r.ViewId));

        // The interaction passes the player's viewID. The walkie-talkie becomes the left hand's
        // pickup, and exactly one hint is shown.
        walkie.OnInteraction(player.GetComponent<PhotonView>().viewID);
        Assert.Same(walkie, player.leftHand.GetPickup());
        Assert.Equal("Push V to talk", notices.Single());
        // Now pressing V shows the model and sends exactly one open RPC, carrying this player's
        // voice viewID.
        EngineLoop.PressKey(KeyCode.V);
        EngineLoop.Frame();
        Assert.True(walkie.WalkieTalkieObject.activeSelf);
        Assert.Equal(voice.viewID, PhotonStandIn.SentToOthers.Single(r => r.MethodName == "OnWalkieTalkieOpenRPC").ViewId);
        // While this player talks the partner stays muted, even holding their own button.
        PhotonStandIn.ReceiveRpc(partnerVoice.viewID, "OnWalkieTalkieOpenRPC");
        Assert.True(partner.LocalMute);
        EngineLoop.ReleaseKey(KeyCode.V);
        EngineLoop.Frame();
        Assert.False(walkie.WalkieTalkieObject.activeSelf);
        Assert.False(partner.LocalMute);
        PhotonStandIn.ReceiveRpc(partnerVoice.viewID, "OnWalkieTalkieCloseRPC");
        Assert.True(partner.LocalMute);

        // GameOverSceneController opens voice again.
        EventManager.TriggerEvent(VivoxVoiceEventTypes.DISABLE_PUSH_TO_TALK);
        Assert.False(partner.LocalMute);
    }
}
