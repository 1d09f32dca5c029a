// Stand-in for the Vivox voice service behind VivoxUnity: its channels and who is in them, kept in memory,
// and the queue of answers that Client.RunOnce hands out. Not part of Vivox's API: tests and the example
// use its public members to read the voice state and to play the other side (a remote participant coming,
// going or speaking, a failing login). Everything resets on EngineLoop.Resetting.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VivoxUnity
{
    public static class VivoxStandIn
    {
        // A channel on the service: remote members (by account name) and this machine's sessions in it.
        private sealed class ServiceChannel
        {
            public readonly List<string> remotes = new List<string>();
            public readonly List<ChannelSession> sessions = new List<ChannelSession>();
        }

        internal static readonly List<Client> clients = new List<Client>();
        private static readonly Dictionary<string, ServiceChannel> channels = new Dictionary<string, ServiceChannel>();
        private static readonly List<Action> ready = new List<Action>();
        private static string loginFailure;
        private static int generation;

        static VivoxStandIn()
        {
            EngineLoop.Resetting += Reset;
        }

        // --- Stand-in API: what the game did ---

        // Name of the microphone made active through AudioInputDevices (null until one is).
        public static string ActiveInputDevice { get; internal set; }

        // Every login session of every client on this machine.
        public static IReadOnlyList<ILoginSession> LoginSessions
        {
            get { return clients.SelectMany(c => c.LoginSessions).Cast<ILoginSession>().ToList(); }
        }

        // This machine's session in the named channel (any state), or null.
        public static IChannelSession FindChannelSession(string channelName)
        {
            return clients.SelectMany(c => c.LoginSessions).SelectMany(l => l.Channels)
                .FirstOrDefault(s => s.Channel.Name == channelName);
        }

        // A participant as this machine's session in the named channel sees it, or null.
        public static IParticipant FindParticipant(string channelName, string accountName)
        {
            var session = FindChannelSession(channelName) as ChannelSession;
            return session == null ? null : session.FindParticipant(accountName);
        }

        // --- Stand-in API: the other side ---

        // The next login is refused by the service.
        public static void FailNextLogin()
        {
            loginFailure = "refused by the voice service";
        }

        // Another user joins the named channel; sessions in it see the participant on a later frame.
        public static void AddRemoteParticipant(string channelName, string accountName)
        {
            var channel = Channel(channelName);
            if (channel.remotes.Contains(accountName)) return;
            channel.remotes.Add(accountName);
            foreach (var session in channel.sessions)
            {
                session.Login.Client.Post(() => session.AddParticipant(RemoteAccount(session, accountName)));
            }
        }

        // --- Internals used by the VivoxUnity stand-in ---

        internal static string TakeLoginFailure()
        {
            string failure = loginFailure;
            loginFailure = null;
            return failure;
        }

        // Queues action for Client.RunOnce from the next frame on.
        internal static void Post(Action action)
        {
            int posted = generation;
            EngineLoop.Later(() =>
            {
                if (posted == generation) ready.Add(action);
            });
        }

        internal static void RunReady()
        {
            while (ready.Count > 0)
            {
                var action = ready[0];
                ready.RemoveAt(0);
                action();
            }
        }

        // The session has joined: it sees itself and everyone already there, and they see it.
        internal static void Join(ChannelSession session)
        {
            var channel = Channel(session.Channel.Name);
            session.AddParticipant(session.Login.Account);
            foreach (var remote in channel.remotes)
            {
                session.AddParticipant(RemoteAccount(session, remote));
            }
            foreach (var other in channel.sessions)
            {
                session.AddParticipant(other.Login.Account);
                var account = session.Login.Account;
                other.Login.Client.Post(() => other.AddParticipant(account));
            }
            channel.sessions.Add(session);
        }

        internal static void Leave(ChannelSession session)
        {
            var channel = Channel(session.Channel.Name);
            if (!channel.sessions.Remove(session)) return;
            foreach (var other in channel.sessions)
            {
                string name = session.Login.Account.Name;
                other.Login.Client.Post(() => other.RemoveParticipant(name));
            }
        }

        private static ServiceChannel Channel(string name)
        {
            ServiceChannel channel;
            if (!channels.TryGetValue(name, out channel))
            {
                channel = new ServiceChannel();
                channels[name] = channel;
            }
            return channel;
        }

        private static AccountId RemoteAccount(ChannelSession session, string name)
        {
            return new AccountId(session.Channel.Issuer, name, session.Channel.Domain);
        }

        private static void Reset()
        {
            generation++;
            clients.Clear();
            channels.Clear();
            ready.Clear();
            loginFailure = null;
            ActiveInputDevice = null;
        }
    }
}
