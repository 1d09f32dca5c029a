using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using VivoxUnity;

/// <summary>
/// Bridges Photon room events and a Vivox login session: logs in at startup, joins a voice channel
/// named after the Photon room, and mutes or unmutes other participants from the push-to-talk and
/// walkie-talkie flags.
/// </summary>
public class VivoxVoiceController : Photon.PunBehaviour
{
    // API Variables
    private const string serverUrl = "https://mt2p.www.vivox.com/api2";
    private const string serverDomain = "mt2p.vivox.com";
    private const string tokenIssuer = "YOUR_TOKEN_ISSUER";
    private const string tokenKey = "YOUR_TOKEN_KEY";

    // Vivox Voice Controller Options
    private OptionsModel audioOptions;

    public enum ChangedProperty
    {
        None,
        Speaking,
        Typing,
        Muted
    }

    public enum MatchStatus
    {
        Open,
        Closed
    }

    public enum ChatCapability
    {
        TextOnly,
        AudioOnly,
        TextAndAudio,
    }

    // used to keep track of currently connected channels
    private VivoxUnity.IReadOnlyDictionary<ChannelId, IChannelSession> ActiveChannels => loginSession?.ChannelSessions;

    /// <summary>
    /// Reads through client and accountId, so it is null until a login has created the session and
    /// a channel is connected with transmission.
    /// </summary>
    public IChannelSession TransmittingSession
    {
        get
        {
            if (client == null){ throw new NullReferenceException("client");}
            // There can only be a single channel with Transmission Focus
            return client.GetLoginSession(accountId).ChannelSessions.FirstOrDefault(x => x.IsTransmittingSession);
        }
        // Setting null does nothing, and assigning false is never done here; focus only moves by
        // marking another channel as transmitting.
        set // set your channel to be transmitting
        {
            if (value != null) { value.IsTransmittingSession = true; }
        }
    }

    // State & Variables
    private VivoxUnity.Client client = new VivoxUnity.Client();

    private AccountId accountId;
    private ILoginSession loginSession;
    private LoginState loginState {get; set;}

    //time before token expires
    private TimeSpan tokenExpiration = TimeSpan.FromSeconds(90);

    // Callbacks for voice state + UI additions
    public delegate void ParticipantValueChangedHandler(string username, ChannelId channel, bool value);

    public event ParticipantValueChangedHandler OnSpeechDetectedEvent;

    public event ParticipantValueChangedHandler OnAudioEnergyChangedEvent;

    public delegate void ParticipantStatusChangedHandler(string username, ChannelId channel, IParticipant participant);

    public event ParticipantStatusChangedHandler OnParticipantAddedEvent;

    public event ParticipantStatusChangedHandler OnParticipantRemovedEvent;

    public delegate void ChannelTextMessageChangedHandler(string sender, IChannelTextMessage channelTextMessage);

    public event ChannelTextMessageChangedHandler OnTextMessageLogReceivedEvent;

    public delegate void SessionArchiveMessageChangedHandler(string sender, ISessionArchiveMessage channelTextMessage);

    public event SessionArchiveMessageChangedHandler OnSessionArchiveMessageReceivedEvent;

    public delegate void LoginStatusChangedHandler();

    public event LoginStatusChangedHandler OnUserLoggedInEvent;
    public event LoginStatusChangedHandler OnUserLoggedOutEvent;

    /// <summary>
    /// A new Uri is built on every read; serverUrl is constant, so each one is equal.
    /// </summary>
    private Uri serverUri => new Uri(serverUrl);

    private const string DEBUG = "[Vivox Voice Controller]: ";

    private void Start()
    {
        EventManager.StartListening(VivoxVoiceEventTypes.LOGIN_VOICE, LoginToVivoxVoice);
        EventManager.StartListening(VivoxVoiceEventTypes.LOGOUT_VOICE, LogoutFromVivoxVoice);
        EventManager.StartListening(VivoxVoiceEventTypes.CONNECT_TO_CHANNEL, ConnectToVivoxVoiceChannel);
        EventManager.StartListening(VivoxVoiceEventTypes.DISCONNECT_FROM_CHANNEL, DisconnectFromVivoxVoiceChannel);
        EventManager.StartListening(VivoxVoiceEventTypes.ENABLE_PUSH_TO_TALK, EnablePushToTalk);
        EventManager.StartListening(VivoxVoiceEventTypes.DISABLE_PUSH_TO_TALK, DisablePushToTalk);
        EventManager.StartListening(VivoxVoiceEventTypes.LOCAL_WALKIE_TALKIE_OPEN, LocalWalkieTalkieOpen);
        EventManager.StartListening(VivoxVoiceEventTypes.LOCAL_WALKIE_TALKIE_CLOSED, LocalWalkieTalkieClosed);
        EventManager.StartListening(VivoxVoiceEventTypes.REMOTE_WALKIE_TALKIE_OPEN, RemoteWalkieTalkieOpen);
        EventManager.StartListening(VivoxVoiceEventTypes.REMOTE_WALKIE_TALKIE_CLOSED, RemoteWalkieTalkieClosed);
        
        // Subscribe to mic and volume changes
        EventManager.StartListening("optionsMicrophoneOptionsUpdated", SetMicrophone);
        EventManager.StartListening("optionsPushToTalkVolumeChanged", OnVolumeChanged);

        // Cache options store
        audioOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        /********************************************
         * 
         * Vivox Client Initialization
         * 
         ********************************************/
        // if the client exists, then you should re-initialize it
        client.Uninitialize();
        client.Initialize();  // start a new client
        
        // Login starts before any Photon callback, so OnConnectedToMaster usually finds LoggingIn
        // or LoggedIn and skips the reconnect.
        LoginUser();   //null is passed for displayName

        Debug.Log(serverUri.AbsoluteUri);
    }

    private void OnDestroy()
    {
        EventManager.StopListening(VivoxVoiceEventTypes.LOGIN_VOICE, LoginToVivoxVoice);
        EventManager.StopListening(VivoxVoiceEventTypes.LOGOUT_VOICE, LogoutFromVivoxVoice);
        EventManager.StopListening(VivoxVoiceEventTypes.CONNECT_TO_CHANNEL, ConnectToVivoxVoiceChannel);
        EventManager.StopListening(VivoxVoiceEventTypes.DISCONNECT_FROM_CHANNEL, DisconnectFromVivoxVoiceChannel);
        EventManager.StopListening(VivoxVoiceEventTypes.ENABLE_PUSH_TO_TALK, EnablePushToTalk);
        EventManager.StopListening(VivoxVoiceEventTypes.DISABLE_PUSH_TO_TALK, DisablePushToTalk);
        EventManager.StopListening(VivoxVoiceEventTypes.LOCAL_WALKIE_TALKIE_OPEN, LocalWalkieTalkieOpen);
        EventManager.StopListening(VivoxVoiceEventTypes.LOCAL_WALKIE_TALKIE_CLOSED, LocalWalkieTalkieClosed);
        EventManager.StopListening(VivoxVoiceEventTypes.REMOTE_WALKIE_TALKIE_OPEN, RemoteWalkieTalkieOpen);
        EventManager.StopListening(VivoxVoiceEventTypes.REMOTE_WALKIE_TALKIE_CLOSED, RemoteWalkieTalkieClosed);

        // Unsubscribe to mic and volume
        EventManager.StopListening("optionsMicrophoneOptionsUpdated", SetMicrophone);
        EventManager.StopListening("optionsPushToTalkVolumeChanged", OnVolumeChanged);
    }

    private void OnApplicationQuit()
    {
        VivoxUnity.Client.Cleanup();
        if(client != null)
        {
            client.Uninitialize();
            client = null;
        }
    }

    /// <summary>
    /// Vivox callbacks, including the BeginLogin and BeginConnect completions, are only delivered
    /// from inside RunOnce, so this must run every frame; errors are logged so one bad callback
    /// does not stop later frames.
    /// </summary>
    private void Update()
    {
        try
        {
            VivoxUnity.Client.RunOnce();
        }
        catch (Exception e)
        {
            Debug.LogError(DEBUG + "Error: " + e.Message);
        }
    }   // end of Update()

    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        // Both Photon callbacks share this guard, and the reconnecting handle keeps a second
        // coroutine from starting while one is running.
        if (loginState == LoginState.LoggingIn || loginState == LoginState.LoggedIn){return;}
        if (loginState == LoginState.LoggedOut || loginState == LoginState.LoggingOut)
        {
            if (reconnecting == null) { reconnecting = StartCoroutine(ReconnectToVoice()); }
        }
    }
    public override void OnConnectedToPhoton()
    {
        base.OnConnectedToPhoton();
        if (loginState == LoginState.LoggingIn || loginState == LoginState.LoggedIn){return;}
        if (loginState == LoginState.LoggedOut || loginState == LoginState.LoggingOut)
        {
            if (reconnecting == null) { reconnecting = StartCoroutine(ReconnectToVoice()); }
        }
    }

    private Coroutine reconnecting;
    /// <summary>
    /// Retries until a login reaches a state other than LoggingOut or LoggedOut, then joins the
    /// current room's channel. A failed login restarts the coroutine with no delay or retry limit.
    /// </summary>
    private IEnumerator ReconnectToVoice()
    {
        // wait for the last log out to finish
        while (loginState == LoginState.LoggingOut) { yield return null; }
        LoginUser(); // logs in the user
        // wait for the new login to finish
        while (loginState == LoginState.LoggingIn){yield return null;}
        // if we log out - try again
        if (loginState == LoginState.LoggingOut || loginState == LoginState.LoggedOut)
        {
            // The handle is replaced by the new coroutine rather than cleared, so the Photon
            // callbacks still see a reconnect in progress.
            reconnecting = StartCoroutine(ReconnectToVoice());
            yield break;
        }
        // if we're in the room - connect to the voice channel that matches
        if (PhotonNetwork.inRoom){ConnectToVivoxVoiceChannel(new object[] {PhotonNetwork.room.Name});}
        // Cleared only after a successful pass, which lets the next Photon connect start a fresh
        // reconnect.
        reconnecting = null;
    }

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        // The room name doubles as the Vivox channel name, so every player in a Photon room lands
        // in the same voice channel.
        EventManager.TriggerEvent(VivoxVoiceEventTypes.CONNECT_TO_CHANNEL, new object[]{PhotonNetwork.room.Name});
    }

    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        EventManager.TriggerEvent(VivoxVoiceEventTypes.DISCONNECT_FROM_CHANNEL);
    }

    private void SetMicrophone(object[] arg0)
    {
        var devices = new List<string>();
        devices.AddRange(Microphone.devices);
        
        // Returns early when the saved device is empty or no longer plugged in, leaving Vivox on
        // whatever device it already uses.
        if (audioOptions.GetMicDevice() == "" || audioOptions.GetMicDevice() == string.Empty || !devices.Contains(audioOptions.GetMicDevice()))
            return;
        
        // Matched by name between Unity's Microphone list and Vivox's device list; the first match
        // wins.
        foreach (var device in client.AudioInputDevices.AvailableDevices) {
            if(device.Name == audioOptions.GetMicDevice())
            {
                client.AudioInputDevices.BeginSetActiveDevice(device, (ar) => {
                    if (ar.IsCompleted)
                        client.AudioInputDevices.EndSetActiveDevice(ar);
                });
                break;
            }
        }
    }

    private void OnVolumeChanged(object[] arg0)
    {
        UpdateVoiceState();
    }
    
    private void LoginToVivoxVoice(object[] arg0)
    {
        LoginUser();
    }

    private void LogoutFromVivoxVoice(object[] arg0)
    {
        LogoutUser();
    }

    // [this is here because the opinionated code splits these up]
    private void ConnectToVivoxVoiceChannel(object[] arg0)
    {
        // arg0[0] must be a string channel name; a missing or non-string first argument throws
        // here.
        JoinChannel((string)arg0[0],
            ChannelType.NonPositional,
            ChatCapability.AudioOnly,
            VivoxUnity.TransmitPolicy.Yes);
    }

    private void DisconnectFromVivoxVoiceChannel(object[] arg0)
    {
        DisconnectAllChannels();
    }

    /// <summary>
    /// Push-to-talk starts with everyone else muted until a walkie-talkie event opens the remote
    /// side.
    /// </summary>
    private void EnablePushToTalk (object[] arg0)
    {
        localOpen = false;
        remoteOpen = false;

        UpdateVoiceState();
    }

    /// <summary>
    /// Without push-to-talk the remote side stays open, so others are always heard.
    /// </summary>
    private void DisablePushToTalk (object[] arg0)
    {
        localOpen = false;
        remoteOpen = true;

        UpdateVoiceState();
    }

    private void LocalWalkieTalkieOpen (object[] arg0)
    {
        // local can always transmit if they're be toggled as such
        localOpen = true;

        UpdateVoiceState();
    }

    private void LocalWalkieTalkieClosed (object[] arg0)
    {
        localOpen = false;

        UpdateVoiceState();
    }

    private void RemoteWalkieTalkieOpen (object[] arg0)
    {
        remoteOpen = true;

        UpdateVoiceState();
    }

    private void RemoteWalkieTalkieClosed(object[] arg0)
    {
        remoteOpen = false;

        UpdateVoiceState();
    }

    /// <summary>
    /// Others are heard only when remoteOpen is true and localOpen is false; any other pair mutes
    /// them.
    /// </summary>
    bool localOpen = false, remoteOpen = false;

    private void UpdateVoiceState()
    {
        if (TransmittingSession == null) {
            return;
        }

        if (!localOpen && remoteOpen)
        {
            foreach (var p in TransmittingSession.Participants)
            {
                // Unmute other players, but not self, when remote is only one "talking"
                if (!p.IsSelf) {
                    p.LocalMute = false;
                    // Maps a 0..1 option onto Vivox's adjustment around 0, e.g. 0.5 gives 0
                    // (unchanged), 1.0 gives +50, 0.0 gives -50.
                    p.LocalVolumeAdjustment = (int)(audioOptions.GetVoiceChatVolume()*100) - 50; // Volume difference between local controls and vivox default
                }
            }
        }
        else
        {
            foreach (var p in TransmittingSession.Participants)
            {
                // Mute other players when local or no remote is "talking"
                if (!p.IsSelf) {
                    p.LocalMute = true;
                    // Resets the adjustment so a later unmute applies the current option value
                    // again.
                    p.LocalVolumeAdjustment = 0;
                }
            }
        }
    }

    /********************************************
     * 
     * Voice State Management Functions
     * 
     ********************************************/
    /// <summary>
    /// Logs in a user without a specified display name.
    /// </summary>
    private void LoginUser(string displayName = null)
    {
        string steamID = "";
        if (SteamManager.Initialized) {
            // Each identity call is converted separately; if it yields an empty string a random
            // Guid is used, giving a new Vivox account per login.
            steamID = SteamUser.GetSteamID().ToString() != null && SteamUser.GetSteamID().ToString() != string.Empty ? SteamUser.GetSteamID().ToString() : Guid.NewGuid().ToString();
            // if they don't have a steamID (e.g. steam isn't running) - use GUID instead
            // this is a problem with Steamworks that should never happen in practice
        } else {
            // this is because Steam will be available on a native Windows build (but not in editor) and will not
            //   be available on VR build (b/c it'll be an Oculus)
            // you can use whatever you want instead of Guid, just replace the
            //   accountId with their name or a unique identifier
            // if Steam is NOT available - use a Guid instead
            // i.e., if you're testing in editor - this will run
            steamID = Guid.NewGuid().ToString();
        }
        // A Guid identity changes on every call, so reconnects without Steam log in as a different
        // account.
        accountId = new AccountId(tokenIssuer, steamID, serverDomain, displayName);
        loginSession = client.GetLoginSession(accountId);
        // Subscribed before BeginLogin so the LoggingIn state change is not missed.
        loginSession.PropertyChanged += OnLoginSessionPropertyChanged;
        loginSession.BeginLogin(serverUri, loginSession.GetLoginToken(tokenKey, tokenExpiration), SubscriptionMode.Accept, null, null, null, ar =>
        {
            try
            {
                loginSession.EndLogin(ar);
            }catch (Exception e){
                Debug.LogError(DEBUG + e);
                // On failure the handler is removed and the session counts as logged out, so the
                // next Photon connect or reconnect pass logs in again.
                loginSession.PropertyChanged -= OnLoginSessionPropertyChanged;
                loginState = LoginState.LoggedOut;
            }
        });
    }

    /// <summary>
    /// Logout of voice service
    /// </summary>
    private void LogoutUser()
    {
        // Ignoring begin logout callback for now.
        if ((loginSession != null) &&
            (loginState != LoginState.LoggedOut && loginState != LoginState.LoggingOut))
        {
            // Listeners hear about logout before it starts; the handler stays until LoggedOut, so
            // loginState follows the logout and USER_LOGGED_OUT is raised.
            if(OnUserLoggedOutEvent != null) { OnUserLoggedOutEvent(); }
            
            loginSession.Logout();
        }
    }

    /// <summary>
    /// Join and use the channel name specified
    /// </summary>
    /// <param name="channelName"></param>
    private void JoinChannel(string channelName, ChannelType channelType, ChatCapability chatCapability, TransmitPolicy transmitPolicy = TransmitPolicy.Yes, Channel3DProperties properties = null)
    {
        // if already logged in
        if (loginState == LoginState.LoggedIn)
        {
            // create a channel with the given name
            var channelId = new ChannelId(tokenIssuer, channelName, serverDomain, channelType, properties);
            // use the channel info to subscribe
            var channelSession = loginSession.GetChannelSession(channelId);
            // now that we've subscribed to them, we can listen for events
            channelSession.PropertyChanged += OnChannelPropertyChanged;
            // Handlers are attached before BeginConnect so participants present at connect time
            // raise OnParticipantAdded.
            channelSession.Participants.AfterKeyAdded += OnParticipantAdded;
            channelSession.Participants.BeforeKeyRemoved += OnParticipantRemoved;
            channelSession.Participants.AfterValueUpdated += OnParticipantValueUpdated;

            // now begin to connect to the channel
            channelSession.BeginConnect(
                chatCapability != ChatCapability.TextOnly, // enable incoming audio?
                chatCapability != ChatCapability.AudioOnly, // enable incoming text?
                transmitPolicy,// TransmitPolicy.Yes OR TransmitPolicy.No
                channelSession.GetConnectToken(tokenKey, tokenExpiration), ar =>
                {
                    // endconnect
                    try
                    {
                        channelSession.EndConnect(ar);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(DEBUG + "Could not connect to voice channel: " + e.Message);
                    }
                });

        }
        else // If not logged in, you can't connect to a voice channel
        {
            // A join requested while still logging in is dropped here; the room's channel is
            // joined once the login reaches LoggedIn.
            Debug.LogError(DEBUG + "Cannot join a channel when not logged in.");
        }
    }


    /// <summary>
    /// Disconnect from all the channels
    /// </summary>
    private void DisconnectAllChannels()
    {
        if(ActiveChannels?.Count > 0)
        {
            foreach(var channel in ActiveChannels)
            {
                // Disconnect only requests leaving; handler removal and session deletion happen
                // later in OnChannelPropertyChanged or OnParticipantRemoved.
                channel?.Disconnect();
                //Channel has indicated that they would like to leave, but we should wait for the API to indicate that they've been removed.
            }
        }
    }
    /********************************************
     * 
     * Event Properties Changed
     * 
     ********************************************/
    private void OnLoginSessionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only State changes matter; loginState mirrors the session state and drives the reconnect
        // logic.
        if (e.PropertyName != "State") return;
        ILoginSession loginSession = (ILoginSession)sender;
        loginState = loginSession.State;
        switch (loginState)
        {
            case LoginState.LoggedOut:
                Debug.Log(DEBUG + "Logged out");
                // Unsubscribing here means each new login must subscribe again, which LoginUser
                // does.
                loginSession.PropertyChanged -= OnLoginSessionPropertyChanged;
                EventManager.TriggerEvent(VivoxVoiceEventTypes.USER_LOGGED_OUT);
                break;
            case LoginState.LoggingIn:
                Debug.Log(DEBUG + "Logging in");
                break;
            case LoginState.LoggedIn:
                Debug.Log(DEBUG + "Connected to voice server and logged in.");
                if(OnUserLoggedInEvent != null) { OnUserLoggedInEvent(); }
                EventManager.TriggerEvent(VivoxVoiceEventTypes.USER_LOGGED_IN);
                // A room joined while logging in gets its channel now; a reconnect joins it on its
                // own pass.
                if (reconnecting == null && PhotonNetwork.inRoom){ConnectToVivoxVoiceChannel(new object[] {PhotonNetwork.room.Name});}
                break;
            case LoginState.LoggingOut:
                Debug.Log(DEBUG + "Logging out");
                break;
        }
    }

    // is fired when the audio/text state of a channel changes
    //  used to detect when channels are disconnect from audio/text - clean up variables
    private void OnChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // these should never be null unless something has gone super wrong
        ValidateArgs(new object[] {sender, e});

        IChannelSession channelSession = (IChannelSession)sender;

        if (e.PropertyName == "AudioState" && channelSession.AudioState == ConnectionState.Disconnected)
        {
            Debug.Log(DEBUG + "Audio disconnected from: " + channelSession.Key.Name);
            foreach (IParticipant participant in channelSession.Participants)
            {
                // Clears speaking indicators for everyone, since no SpeechDetected false arrives
                // after audio drops.
                OnSpeechDetectedEvent?.Invoke(participant.Account.Name, channelSession.Channel, false);
            }
        }

        if(e.PropertyName == "AudioState" || e.PropertyName == "TextState")
        {
            // The session is deleted only once both audio and text are down, so a text-only drop
            // keeps it.
            if(channelSession.AudioState == ConnectionState.Disconnected &&
               channelSession.TextState == ConnectionState.Disconnected)
            {
                Debug.Log(DEBUG + "Unsubscribing from: " + channelSession.Key.Name);

                channelSession.PropertyChanged -= OnChannelPropertyChanged;
                channelSession.Participants.AfterKeyAdded -= OnParticipantAdded;
                channelSession.Participants.BeforeKeyRemoved -= OnParticipantRemoved;
                channelSession.Participants.AfterValueUpdated -= OnParticipantValueUpdated;

                // Can run after OnParticipantRemoved has already deleted the same session for the
                // local user.
                client.GetLoginSession(accountId).DeleteChannelSession(channelSession.Channel); 
            }
        }
    }

    // fired anytime one of the subscriptions detects a change in participant state
    //  used to delegate (some) voice state calls to the PlayerCommunicationUI
    //  might want to move this into its own controller
    private void OnParticipantValueUpdated(object sender, ValueEventArg<string, IParticipant> valueEvent)
    {
        // these should never be null unless something has gone super wrong
        ValidateArgs(new object[] {sender, valueEvent});

        IParticipant participant = ((VivoxUnity.IReadOnlyDictionary<string, IParticipant>)sender)[valueEvent.Key];
        
        string username = valueEvent.Value.Account.Name;
        ChannelId channel = valueEvent.Value.ParentChannelSession.Key;
        
        // Every other participant property change is ignored.
        switch (valueEvent.PropertyName)
        {
            // this is the only property we're listening to
            case "SpeechDetected":
                Debug.Log(DEBUG + string.Format("OnSpeechDetectedEvent: {0} in {1}.", username, channel));
                OnSpeechDetectedEvent?.Invoke(username, channel, valueEvent.Value.SpeechDetected);
                break;
        }
    }
    // fired anytime a participant is removed from a channel
    //  checks to see if that participant is the local user
    //  that way it can do cleanup involved with being removed from a diff users' channel
    // useful docs: https://developer.vivox.com/unity_library_reference#IParticipant-anchor
    private void OnParticipantRemoved(object sender, KeyEventArg<string> participantNameEvent)
    {
        // these should never be null unless something has gone super wrong
        ValidateArgs(new object[] {sender, participantNameEvent});

        IParticipant participant = ((VivoxUnity.IReadOnlyDictionary<string, IParticipant>)sender)[participantNameEvent.Key];

        string username = participant.Account.Name;
        ChannelId channel = participant.ParentChannelSession.Key;

        // stores the channelSession locally to try and get around a weird bug
        //  when you leave, you don't get properties posted like SpeechDetection or AudioState
        //  this combined with the below logic means no more connection while not in the room
        IChannelSession channelSession = participant.ParentChannelSession;

        // Removal of the local user means this client left the channel, so its handlers are
        // dropped and the session deleted here.
        if (participant.IsSelf)
        {
            Debug.Log(DEBUG + "Unsubscribing from: " + channelSession.Key.Name);

            // unsubscribe from the channel updates
            channelSession.PropertyChanged -= OnChannelPropertyChanged;
            channelSession.Participants.AfterKeyAdded -= OnParticipantAdded;
            channelSession.Participants.BeforeKeyRemoved -= OnParticipantRemoved;
            channelSession.Participants.AfterValueUpdated -= OnParticipantValueUpdated;

            // delete the channel
            client.GetLoginSession(accountId).DeleteChannelSession(channelSession.Channel);
        }

        // update the UI as necessary for everyone
        OnParticipantRemovedEvent?.Invoke(username, channel, participant);
    }
    // fired anytime you're added to a channel
    // useful docs: https://developer.vivox.com/unity_library_reference#IParticipant-anchor
    private void OnParticipantAdded(object sender, KeyEventArg<string> participantNameEvent)
    {
        // these should never be null unless something has gone super wrong
        ValidateArgs(new object[] {sender, participantNameEvent});

        IParticipant participant = ((VivoxUnity.IReadOnlyDictionary<string, IParticipant>)sender)[participantNameEvent.Key];

        string username = participant.Account.Name;
        ChannelId channel = participant.ParentChannelSession.Key;
        IChannelSession channelSession = participant.ParentChannelSession;

        OnParticipantAddedEvent?.Invoke(username, channel, participant);
    }

    /// <summary>
    /// Validates the objects are not null
    /// </summary>
    private static void ValidateArgs(object[] objs)
    {
        foreach (var obj in objs)
        {
            if (obj == null) {throw new ArgumentNullException(DEBUG + nameof(objs), "Specify a non-null/non-empty argument.");}
        }
    }
}
