// Stand-in for Vivox's Unity SDK (VivoxUnity): the login session, channel session and participant objects.
// State changes made by the caller are raised at once; the service's answers (login done, channel joined or
// left, participants coming and going) come on a later frame through Client.RunOnce. On completion the
// caller's callback runs first, then the state changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VivoxUnity
{
    /// <summary>
    /// Keeps a login's channel sessions by ChannelId, each made on the first GetChannelSession, and
    /// each channel's participants by account name, with a Participant reporting its changes back
    /// through its channel's ParticipantUpdated. BeginLogin and BeginConnect check the token at
    /// once but apply the verdict in a closure handed to Client.Post, so uninitialising the client
    /// before the next RunOnce discards it. The Drop methods write the state fields directly
    /// instead of going through the setters, which is why they raise no PropertyChanged.
    /// </summary>
    internal sealed class LoginSession : ILoginSession
    {
        private readonly VivoxDictionary<ChannelId, IChannelSession> channelSessions =
            new VivoxDictionary<ChannelId, IChannelSession>();
        private LoginState state;

        public LoginSession(Client client, AccountId account)
        {
            Client = client;
            Account = account;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Client Client { get; private set; }
        public AccountId Account { get; private set; }
        public IReadOnlyDictionary<ChannelId, IChannelSession> ChannelSessions { get { return channelSessions; } }

        public LoginState State
        {
            get { return state; }
            private set
            {
                if (state == value) return;
                state = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("State"));
            }
        }

        public string GetLoginToken(string key, TimeSpan expiration)
        {
            return VivoxToken.Make(key, "login", Account.ToString(), null, expiration);
        }

        public IAsyncResult BeginLogin(Uri server, string accessToken, SubscriptionMode subscriptionMode,
            IEnumerable<AccountId> presenceSubscriptions, IEnumerable<AccountId> blockedPresenceSubscriptions,
            IEnumerable<AccountId> allowedPresenceSubscriptions, AsyncCallback callback)
        {
            if (server == null) throw new ArgumentNullException("server");
            if (state != LoginState.LoggedOut)
            {
                throw new InvalidOperationException("The session is " + state + ", not LoggedOut.");
            }
            string refusal = VivoxStandIn.TakeLoginFailure()
                ?? VivoxToken.Check(accessToken, "login", Account.ToString(), null);
            var result = new VivoxAsyncResult(callback);
            State = LoginState.LoggingIn;
            Client.Post(() =>
            {
                if (state != LoginState.LoggingIn)
                {
                    result.Complete(new InvalidOperationException("Login was cancelled."));
                    return;
                }
                if (refusal != null)
                {
                    result.Complete(new InvalidOperationException("Login failed: " + refusal));
                    State = LoginState.LoggedOut;
                    return;
                }
                result.Complete(null);
                State = LoginState.LoggedIn;
            });
            return result;
        }

        public void EndLogin(IAsyncResult result)
        {
            VivoxAsyncResult.Of(result).End();
        }

        // Leaves every channel, then the service logs the account out on a later frame.
        public void Logout()
        {
            if (state == LoginState.LoggedOut || state == LoginState.LoggingOut)
            {
                return;
            }
            State = LoginState.LoggingOut;
            foreach (var channel in channelSessions)
            {
                channel.Disconnect();
            }
            Client.Post(() => State = LoginState.LoggedOut);
        }

        public IChannelSession GetChannelSession(ChannelId channelId)
        {
            if (channelId == null) throw new ArgumentNullException("channelId");
            IChannelSession session;
            if (!channelSessions.TryGetValue(channelId, out session))
            {
                session = new ChannelSession(this, channelId);
                channelSessions.Add(channelId, session);
            }
            return session;
        }

        // Removes the session (leaving the channel first if still in it); unknown ids are ignored.
        public void DeleteChannelSession(ChannelId channelId)
        {
            IChannelSession session;
            if (channelId == null || !channelSessions.TryGetValue(channelId, out session))
            {
                return;
            }
            session.Disconnect();
            channelSessions.Remove(channelId);
        }

        internal IEnumerable<ChannelSession> Channels
        {
            get
            {
                foreach (var channel in channelSessions)
                {
                    yield return (ChannelSession)channel;
                }
            }
        }

        // Client.Uninitialize: gone at once, without events.
        internal void Drop()
        {
            foreach (var channel in Channels)
            {
                channel.Drop();
            }
            state = LoginState.LoggedOut;
        }
    }

    internal sealed class ChannelSession : IChannelSession
    {
        private readonly VivoxDictionary<string, IParticipant> participants = new VivoxDictionary<string, IParticipant>();
        private ConnectionState audioState;
        private ConnectionState textState;
        private bool transmitting;

        public ChannelSession(LoginSession login, ChannelId channel)
        {
            Login = login;
            Channel = channel;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public LoginSession Login { get; private set; }
        public ChannelId Key { get { return Channel; } }
        public ChannelId Channel { get; private set; }
        public IReadOnlyDictionary<string, IParticipant> Participants { get { return participants; } }

        public ConnectionState AudioState
        {
            get { return audioState; }
            private set
            {
                if (audioState == value) return;
                audioState = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AudioState"));
            }
        }

        public ConnectionState TextState
        {
            get { return textState; }
            private set
            {
                if (textState == value) return;
                textState = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TextState"));
            }
        }

        // Only one channel of a login transmits: setting one takes it from the others.
        public bool IsTransmittingSession
        {
            get { return transmitting; }
            set
            {
                if (value)
                {
                    foreach (var other in Login.Channels)
                    {
                        other.transmitting = false;
                    }
                }
                transmitting = value;
            }
        }

        internal bool InChannel
        {
            get { return audioState == ConnectionState.Connected || textState == ConnectionState.Connected; }
        }

        public string GetConnectToken(string key, TimeSpan expiration)
        {
            return VivoxToken.Make(key, "join", Login.Account.ToString(), Channel.ToString(), expiration);
        }

        public IAsyncResult BeginConnect(bool connectAudio, bool connectText, TransmitPolicy transmitPolicy, string accessToken,
            AsyncCallback callback)
        {
            if (Login.State != LoginState.LoggedIn)
            {
                throw new InvalidOperationException("Cannot connect a channel while the login is " + Login.State + ".");
            }
            if (audioState != ConnectionState.Disconnected || textState != ConnectionState.Disconnected)
            {
                throw new InvalidOperationException("The channel session is already connecting or connected.");
            }
            if (!connectAudio && !connectText)
            {
                throw new ArgumentException("Connect audio, text or both.");
            }
            string refusal = VivoxToken.Check(accessToken, "join", Login.Account.ToString(), Channel.ToString());
            var result = new VivoxAsyncResult(callback);
            if (transmitPolicy == TransmitPolicy.Yes)
            {
                IsTransmittingSession = true;
            }
            if (connectAudio) AudioState = ConnectionState.Connecting;
            if (connectText) TextState = ConnectionState.Connecting;
            Login.Client.Post(() =>
            {
                if (audioState != ConnectionState.Connecting && textState != ConnectionState.Connecting)
                {
                    result.Complete(new InvalidOperationException("Connecting was cancelled."));
                    return;
                }
                if (refusal != null)
                {
                    result.Complete(new InvalidOperationException("Could not join " + Channel.Name + ": " + refusal));
                    AudioState = ConnectionState.Disconnected;
                    TextState = ConnectionState.Disconnected;
                    return;
                }
                result.Complete(null);
                if (connectAudio) AudioState = ConnectionState.Connected;
                if (connectText) TextState = ConnectionState.Connected;
                VivoxStandIn.Join(this);
            });
            return result;
        }

        public void EndConnect(IAsyncResult result)
        {
            VivoxAsyncResult.Of(result).End();
        }

        // Asks to leave; the participants go and the states reach Disconnected on a later frame.
        public void Disconnect()
        {
            bool connecting = audioState == ConnectionState.Connecting || textState == ConnectionState.Connecting;
            if (!InChannel && !connecting)
            {
                return;
            }
            if (audioState != ConnectionState.Disconnected) AudioState = ConnectionState.Disconnecting;
            if (textState != ConnectionState.Disconnected) TextState = ConnectionState.Disconnecting;
            Login.Client.Post(() =>
            {
                VivoxStandIn.Leave(this);
                foreach (var participant in participants)
                {
                    if (!participant.IsSelf) participants.Remove(participant.Account.Name);
                }
                foreach (var participant in participants)
                {
                    participants.Remove(participant.Account.Name);
                }
                AudioState = ConnectionState.Disconnected;
                TextState = ConnectionState.Disconnected;
            });
        }

        internal void AddParticipant(AccountId account)
        {
            participants.Add(account.Name, new Participant(this, account, account.Equals(Login.Account)));
        }

        internal void RemoveParticipant(string name)
        {
            participants.Remove(name);
        }

        internal Participant FindParticipant(string name)
        {
            IParticipant participant;
            return participants.TryGetValue(name, out participant) ? (Participant)participant : null;
        }

        internal void ParticipantUpdated(string name, string propertyName)
        {
            participants.Updated(name, propertyName);
        }

        // Client.Uninitialize: gone at once, without events.
        internal void Drop()
        {
            if (InChannel)
            {
                VivoxStandIn.Leave(this);
            }
            audioState = ConnectionState.Disconnected;
            textState = ConnectionState.Disconnected;
            transmitting = false;
        }
    }

    internal sealed class Participant : IParticipant
    {
        private readonly ChannelSession channel;
        private bool localMute;
        private int localVolumeAdjustment;

        public Participant(ChannelSession channel, AccountId account, bool isSelf)
        {
            this.channel = channel;
            Account = account;
            IsSelf = isSelf;
        }

        public AccountId Account { get; private set; }
        public IChannelSession ParentChannelSession { get { return channel; } }
        public bool IsSelf { get; private set; }

        // No audio reaches the stand-in, so nobody is heard speaking.
        public bool SpeechDetected { get; private set; }

        public bool LocalMute
        {
            get { return localMute; }
            set
            {
                if (localMute == value) return;
                localMute = value;
                channel.ParticipantUpdated(Account.Name, "LocalMute");
            }
        }

        public int LocalVolumeAdjustment
        {
            get { return localVolumeAdjustment; }
            set
            {
                if (value < -50 || value > 50)
                {
                    throw new ArgumentOutOfRangeException("value", value, "LocalVolumeAdjustment must be between -50 and 50.");
                }
                if (localVolumeAdjustment == value) return;
                localVolumeAdjustment = value;
                channel.ParticipantUpdated(Account.Name, "LocalVolumeAdjustment");
            }
        }
    }
}
