// Stand-in for the Steam client and back end behind Steamworks.NET: the signed-in user, lobbies, achievements,
// rich presence, overlay calls and avatars, kept in memory. Not part of Steamworks.NET's API: tests and the
// example use its public members to read that state and to play the other side (a friend's lobby and
// invite, a failing call). Everything resets on EngineLoop.Resetting.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Steamworks
{
    public static class SteamStandIn
    {
        // Steam ids are built from universe (public = 1), account type and instance fields.
        private const ulong UserIdBase = (1UL << 56) | (1UL << 52) | (1UL << 32);
        private const ulong LobbyIdBase = (1UL << 56) | (8UL << 52) | (0x20000UL << 32);

        // One call to an overlay dialog: Kind is "InviteDialog", "Store" or "WebPage"; Target is the
        // lobby id, app id or URL.
        public sealed class OverlayCall
        {
            public string Kind { get; internal set; }
            public string Target { get; internal set; }

            public override string ToString() { return Kind + " " + Target; }
        }

        public sealed class Lobby
        {
            internal readonly List<ulong> members = new List<ulong>();

            public ulong Id { get; internal set; }
            public ulong Owner { get; internal set; }
            public ELobbyType Type { get; internal set; }
            public int MaxMembers { get; internal set; }
            public IReadOnlyList<ulong> Members { get { return members; } }
        }

        internal sealed class Image
        {
            public int Width;
            public int Height;
            public byte[] Rgba;
        }

        private sealed class ApiCall
        {
            public bool Done;
            public object Result;
            public Action<object> Waiters;
        }

        internal static readonly Dictionary<string, string> richPresence = new Dictionary<string, string>();
        internal static readonly List<ulong> playedWith = new List<ulong>();
        internal static readonly HashSet<string> achieved = new HashSet<string>();
        internal static readonly Dictionary<int, Image> images = new Dictionary<int, Image>();
        internal static bool failNextLobbyJoin;
        internal static bool failNextLobbyCreate;

        private static readonly HashSet<string> storedAchievements = new HashSet<string>();
        private static readonly List<OverlayCall> overlayCalls = new List<OverlayCall>();
        private static readonly List<Lobby> lobbies = new List<Lobby>();
        private static readonly Dictionary<string, int> avatars = new Dictionary<string, int>();
        private static readonly HashSet<ulong> withoutAvatar = new HashSet<ulong>();
        private static readonly Dictionary<ulong, ApiCall> calls = new Dictionary<ulong, ApiCall>();
        private static readonly List<Action> ready = new List<Action>();
        private static bool initialized;
        private static int generation;
        private static ulong lastLobby;
        private static ulong lastCall;
        private static int lastImage;

        static SteamStandIn()
        {
            SetDefaults();
            EngineLoop.Resetting += Reset;
        }

        // --- Stand-in API: the client and the signed-in user ---

        // Whether a Steam client is there for SteamAPI.Init to find (true unless a test says otherwise).
        public static bool SteamClientRunning { get; set; }

        // The signed-in user's id and name.
        public static ulong LocalSteamId { get; set; }
        public static string PersonaName { get; set; }

        // --- Stand-in API: what the game did ---

        public static IReadOnlyList<OverlayCall> OverlayCalls { get { return overlayCalls; } }
        public static IReadOnlyDictionary<string, string> RichPresence { get { return richPresence; } }
        public static IReadOnlyList<ulong> PlayedWith { get { return playedWith; } }

        // Achievements set locally, and those sent to Steam by StoreStats.
        public static IReadOnlyCollection<string> Achievements { get { return achieved; } }
        public static IReadOnlyCollection<string> StoredAchievements { get { return storedAchievements; } }
        public static int StoreStatsCalls { get; private set; }

        public static IReadOnlyList<Lobby> Lobbies { get { return lobbies; } }

        public static Lobby FindLobby(ulong lobbyId)
        {
            return lobbies.Find(l => l.Id == lobbyId);
        }

        // --- Stand-in API: the other side ---

        // A lobby made by a friend (its owner and only member), e.g. to invite this user to.
        public static ulong CreateFriendLobby(ulong friendId, int maxMembers)
        {
            return AddLobby(friendId, ELobbyType.k_ELobbyTypePrivate, maxMembers).Id;
        }

        // The user accepts friendId's invite to lobbyId in the overlay: GameLobbyJoinRequested_t is posted.
        public static void RaiseLobbyJoinRequested(ulong lobbyId, ulong friendId)
        {
            Callback<GameLobbyJoinRequested_t>.Post(new GameLobbyJoinRequested_t
            {
                m_steamIDLobby = new CSteamID(lobbyId),
                m_steamIDFriend = new CSteamID(friendId)
            });
        }

        // The user has no avatar: GetMediumFriendAvatar answers 0 for them.
        public static void RemoveAvatar(ulong user) { withoutAvatar.Add(user); }

        // The next JoinLobby answers with an error response.
        public static void FailNextLobbyJoin() { failNextLobbyJoin = true; }

        // The next CreateLobby fails (LobbyCreated_t with k_EResultFail and no lobby).
        public static void FailNextLobbyCreate() { failNextLobbyCreate = true; }

        // --- Internals used by the Steamworks stand-in ---

        internal static bool StartClient()
        {
            initialized = SteamClientRunning;
            return initialized;
        }

        internal static void StopClient()
        {
            initialized = false;
        }

        internal static void RequireClient()
        {
            if (!initialized)
            {
                throw new InvalidOperationException("Steamworks is not initialized.");
            }
        }

        // Queues deliver for the next RunCallbacks from the next frame on.
        internal static void Post(Action deliver)
        {
            int posted = generation;
            EngineLoop.Later(() =>
            {
                if (posted == generation)
                {
                    ready.Add(deliver);
                }
            });
        }

        // Delivers what has arrived. A callback that throws does not stop the others; the failures are
        // rethrown afterwards, so the engine reports them from SteamManager.Update.
        internal static void RunCallbacks()
        {
            if (!initialized)
            {
                return;
            }
            var batch = ready.ToArray();
            ready.Clear();
            var failures = new List<Exception>();
            foreach (var deliver in batch)
            {
                try
                {
                    deliver();
                }
                catch (Exception e)
                {
                    failures.Add(e);
                }
            }
            if (failures.Count == 1)
            {
                ExceptionDispatchInfo.Capture(failures[0]).Throw();
            }
            if (failures.Count > 1)
            {
                throw new AggregateException(failures);
            }
        }

        // An asynchronous call whose result is handed to CallResults set on it, on a later frame.
        internal static SteamAPICall_t StartCall(object result)
        {
            ulong handle = ++lastCall;
            var call = new ApiCall();
            calls[handle] = call;
            Post(() =>
            {
                call.Done = true;
                call.Result = result;
                var waiters = call.Waiters;
                call.Waiters = null;
                if (waiters != null)
                {
                    waiters(result);
                }
            });
            return new SteamAPICall_t(handle);
        }

        internal static void AwaitCall(ulong handle, Action<object> waiter)
        {
            ApiCall call;
            if (!calls.TryGetValue(handle, out call))
            {
                return;
            }
            if (call.Done)
            {
                Post(() => waiter(call.Result));
            }
            else
            {
                call.Waiters += waiter;
            }
        }

        internal static Lobby AddLobby(ulong owner, ELobbyType type, int maxMembers)
        {
            var lobby = new Lobby { Id = LobbyIdBase + ++lastLobby, Owner = owner, Type = type, MaxMembers = maxMembers };
            lobby.members.Add(owner);
            lobbies.Add(lobby);
            return lobby;
        }

        // The owner's leaving hands the lobby to the next member; the last one out ends it.
        internal static void RemoveMember(ulong lobbyId, ulong member)
        {
            var lobby = FindLobby(lobbyId);
            if (lobby == null || !lobby.members.Remove(member))
            {
                return;
            }
            if (lobby.members.Count == 0)
            {
                lobbies.Remove(lobby);
            }
            else if (lobby.Owner == member)
            {
                lobby.Owner = lobby.members[0];
            }
        }

        internal static void RecordOverlay(string kind, string target)
        {
            overlayCalls.Add(new OverlayCall { Kind = kind, Target = target });
        }

        internal static void StoreStats()
        {
            StoreStatsCalls++;
            storedAchievements.Clear();
            storedAchievements.UnionWith(achieved);
        }

        // Every user's avatar is a blank (transparent) square of the asked size; one handle per user and size.
        internal static int AvatarImage(ulong user, int size)
        {
            if (withoutAvatar.Contains(user))
            {
                return 0;
            }
            string key = user + "/" + size;
            int handle;
            if (!avatars.TryGetValue(key, out handle))
            {
                handle = ++lastImage;
                images[handle] = new Image { Width = size, Height = size, Rgba = new byte[size * size * 4] };
                avatars[key] = handle;
            }
            return handle;
        }

        private static void Reset()
        {
            generation++;
            richPresence.Clear();
            playedWith.Clear();
            achieved.Clear();
            storedAchievements.Clear();
            images.Clear();
            avatars.Clear();
            withoutAvatar.Clear();
            overlayCalls.Clear();
            lobbies.Clear();
            calls.Clear();
            ready.Clear();
            failNextLobbyJoin = false;
            failNextLobbyCreate = false;
            initialized = false;
            StoreStatsCalls = 0;
            lastLobby = 0;
            lastCall = 0;
            lastImage = 0;
            SetDefaults();
            SteamManager.ResetStandIn();
        }

        // The client is running and signed in as account 1, named after the machine's user.
        private static void SetDefaults()
        {
            SteamClientRunning = true;
            LocalSteamId = UserIdBase + 1;
            PersonaName = Environment.UserName;
        }
    }
}
