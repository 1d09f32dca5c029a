// Stand-in for Vivox's Unity SDK (VivoxUnity): account and channel ids, the state and policy enums, and the
// event argument types the voice controller names.
using System;

namespace VivoxUnity
{
    public enum LoginState
    {
        LoggedOut,
        LoggingIn,
        LoggedIn,
        LoggingOut
    }

    // State of a channel session's audio or text connection.
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }

    // Whether connecting a channel makes it the one this login transmits into.
    public enum TransmitPolicy
    {
        Yes
    }

    public enum ChannelType
    {
        NonPositional
    }

    public enum SubscriptionMode
    {
        Accept
    }

    // Settings of a positional channel; only passed through here.
    public class Channel3DProperties
    {
    }

    // A user account on the voice service; equal when issuer, name and domain are.
    public class AccountId : IEquatable<AccountId>
    {
        public AccountId(string issuer, string name, string domain, string displayname = null)
        {
            if (string.IsNullOrEmpty(issuer)) throw new ArgumentNullException("issuer");
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (string.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain");
            Issuer = issuer;
            Name = name;
            Domain = domain;
            DisplayName = displayname;
        }

        public string Name { get; private set; }
        internal string Issuer { get; private set; }
        internal string Domain { get; private set; }
        internal string DisplayName { get; private set; }

        public bool Equals(AccountId other)
        {
            return !ReferenceEquals(other, null) && Issuer == other.Issuer && Name == other.Name && Domain == other.Domain;
        }

        public override bool Equals(object obj) { return Equals(obj as AccountId); }
        public override int GetHashCode() { return (Issuer + "/" + Name + "@" + Domain).GetHashCode(); }
        public override string ToString() { return Name + "@" + Domain; }
    }

    // A voice channel; equal when issuer, name, domain and type are.
    public class ChannelId : IEquatable<ChannelId>
    {
        public ChannelId(string issuer, string name, string domain, ChannelType type = ChannelType.NonPositional,
            Channel3DProperties properties = null)
        {
            if (string.IsNullOrEmpty(issuer)) throw new ArgumentNullException("issuer");
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (string.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain");
            Issuer = issuer;
            Name = name;
            Domain = domain;
            Type = type;
            Properties = properties;
        }

        public string Name { get; private set; }
        internal string Issuer { get; private set; }
        internal string Domain { get; private set; }
        internal ChannelType Type { get; private set; }
        internal Channel3DProperties Properties { get; private set; }

        public bool Equals(ChannelId other)
        {
            return !ReferenceEquals(other, null) && Issuer == other.Issuer && Name == other.Name && Domain == other.Domain
                && Type == other.Type;
        }

        public override bool Equals(object obj) { return Equals(obj as ChannelId); }
        public override int GetHashCode() { return (Issuer + "/" + Name + "@" + Domain + "/" + Type).GetHashCode(); }
        public override string ToString() { return Name + "@" + Domain; }
    }

    // Raised for a key added to or removed from an IReadOnlyDictionary.
    public class KeyEventArg<TKey> : EventArgs
    {
        internal KeyEventArg(TKey key)
        {
            Key = key;
        }

        public TKey Key { get; private set; }
    }

    // Raised when a property (PropertyName) of the value under Key changed.
    public class ValueEventArg<TKey, TValue> : EventArgs
    {
        internal ValueEventArg(TKey key, TValue value, string propertyName)
        {
            Key = key;
            Value = value;
            PropertyName = propertyName;
        }

        public TKey Key { get; private set; }
        public TValue Value { get; private set; }
        public string PropertyName { get; private set; }
    }

    // Text and archive messages: only named by the controller's event declarations, never made here.
    public interface IChannelTextMessage
    {
    }

    public interface ISessionArchiveMessage
    {
    }
}
