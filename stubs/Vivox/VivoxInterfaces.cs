// Stand-in for Vivox's Unity SDK (VivoxUnity): the session, participant, device and dictionary interfaces
// the voice controller uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VivoxUnity
{
    // A keyed collection that enumerates its values and raises events as entries come, go or change.
    public interface IReadOnlyDictionary<TKey, TValue> : IEnumerable<TValue>
    {
        TValue this[TKey key] { get; }
        int Count { get; }

        event EventHandler<KeyEventArg<TKey>> AfterKeyAdded;
        event EventHandler<KeyEventArg<TKey>> BeforeKeyRemoved;
        event EventHandler<ValueEventArg<TKey, TValue>> AfterValueUpdated;
    }

    // One account's login; PropertyChanged reports "State".
    public interface ILoginSession : INotifyPropertyChanged
    {
        LoginState State { get; }
        IReadOnlyDictionary<ChannelId, IChannelSession> ChannelSessions { get; }

        // The subscription lists are accepted and not used.
        IAsyncResult BeginLogin(Uri server, string accessToken, SubscriptionMode subscriptionMode,
            IEnumerable<AccountId> presenceSubscriptions, IEnumerable<AccountId> blockedPresenceSubscriptions,
            IEnumerable<AccountId> allowedPresenceSubscriptions, AsyncCallback callback);
        void EndLogin(IAsyncResult result);
        string GetLoginToken(string key, TimeSpan expiration);
        void Logout();

        IChannelSession GetChannelSession(ChannelId channelId);
        void DeleteChannelSession(ChannelId channelId);
    }

    // This login's session in one channel; PropertyChanged reports "AudioState" and "TextState".
    public interface IChannelSession : INotifyPropertyChanged
    {
        ChannelId Key { get; }
        ChannelId Channel { get; }
        ConnectionState AudioState { get; }
        ConnectionState TextState { get; }
        bool IsTransmittingSession { get; set; }
        IReadOnlyDictionary<string, IParticipant> Participants { get; }

        IAsyncResult BeginConnect(bool connectAudio, bool connectText, TransmitPolicy transmitPolicy, string accessToken,
            AsyncCallback callback);
        void EndConnect(IAsyncResult result);
        string GetConnectToken(string key, TimeSpan expiration);
        void Disconnect();
    }

    // A member of a channel as this session sees it; keyed by account name in Participants.
    public interface IParticipant
    {
        AccountId Account { get; }
        IChannelSession ParentChannelSession { get; }
        bool IsSelf { get; }
        bool SpeechDetected { get; }
        bool LocalMute { get; set; }

        // How loud this participant is heard here, -50 to 50 (0 = unchanged).
        int LocalVolumeAdjustment { get; set; }
    }

    public interface IAudioDevice
    {
        string Name { get; }
    }

    public interface IAudioDevices
    {
        IReadOnlyDictionary<string, IAudioDevice> AvailableDevices { get; }

        IAsyncResult BeginSetActiveDevice(IAudioDevice device, AsyncCallback callback);
        void EndSetActiveDevice(IAsyncResult result);
    }
}
