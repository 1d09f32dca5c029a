// Stand-in for Photon PUN (classic): the in-process game server and the client state behind
// PhotonNetwork and PhotonView. Rooms live in one list with their rules; operations answer on a
// later frame (EngineLoop.Later) with the PUN callbacks, raised by name on every active behaviour
// (EngineLoop.Broadcast). All state is cleared when the engine loop resets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Client calls check the ClientState, switch to an in-between state and leave the server's answer
/// to Later, which drops any answer scheduled before a reset or a lost connection. Failed room
/// operations put back the state saved when they started. Views get ids from per-owner ranges as
/// they register. RPCs and serialized values are either run on the view's components by reflection
/// or recorded in sentToOthers and sentStreams for tests to read. A PhotonHandler object, made on
/// the first Connect and destroyed on reset, calls Tick every frame.
/// </summary>
internal static class PhotonServer
{
    // Views of one owner use the ids owner * MaxViewIds + 1 .. + 999; scene views use 1 .. 999.
    private const int MaxViewIds = 1000;
    private const float SerializeInterval = 0.1f;

    // Error codes handed to the ...Failed callbacks as codeAndMsg[0].
    private const short ErrorNoRandomMatch = 32760;
    private const short ErrorRoomDoesNotExist = 32758;
    private const short ErrorRoomClosed = 32764;
    private const short ErrorRoomFull = 32765;
    private const short ErrorRoomExists = 32766;

    // Server side.
    private static readonly List<Room> rooms = new List<Room>();

    // Client side.
    internal static ClientState state;
    internal static PhotonPlayer localPlayer;
    internal static Room currentRoom;
    internal static bool autoJoinLobby;
    private static ClientState stateBeforeJoin;
    private static bool lobbyPending;
    private static RoomInfo[] lastRoomList;
    private static int failConnects;
    // Bumped on reset and on a lost connection, so answers still pending are dropped.
    private static int session;

    // Views by id, and the objects made by PhotonNetwork.Instantiate with their creator.
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    private static readonly List<KeyValuePair<GameObject, int>> instantiated = new List<KeyValuePair<GameObject, int>>();
    private static int instantiatingOwner = -1;

    // What went to the other clients.
    internal static readonly List<SentRpc> sentToOthers = new List<SentRpc>();
    internal static readonly Dictionary<int, object[]> sentStreams = new Dictionary<int, object[]>();
    private static PhotonHandler handler;
    private static float serializeTimer;

    static PhotonServer()
    {
        EngineLoop.Resetting += Reset;
        Reset();
    }

    private static void Reset()
    {
        session++;
        rooms.Clear();
        state = ClientState.PeerCreated;
        localPlayer = new PhotonPlayer(true, -1, "");
        currentRoom = null;
        autoJoinLobby = true;
        stateBeforeJoin = ClientState.PeerCreated;
        lobbyPending = false;
        lastRoomList = new RoomInfo[0];
        failConnects = 0;
        views.Clear();
        instantiated.Clear();
        instantiatingOwner = -1;
        sentToOthers.Clear();
        sentStreams.Clear();
        if (handler != null)
        {
            UnityEngine.Object.Destroy(handler.gameObject);
        }
        handler = null;
        serializeTimer = 0f;
    }

    #region Scheduling

    // Runs the action on the next frame unless the session ended meanwhile.
    private static void Later(Action action)
    {
        int current = session;
        EngineLoop.Later(() =>
        {
            if (current == session)
            {
                action();
            }
        });
    }

    private static void Broadcast(string method, params object[] args)
    {
        EngineLoop.Broadcast(method, args);
    }

    // codeAndMsg is one object[] argument, so it is wrapped once more for Broadcast.
    private static void BroadcastFailure(string method, short code, string message)
    {
        Broadcast(method, new object[] { new object[] { code, message } });
    }

    #endregion

    #region Connection and lobby

    internal static bool Connect()
    {
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings: already connected or connecting (" + state + ").");
            return false;
        }
        EnsureHandler();
        state = ClientState.ConnectingToMasterserver;
        Later(() =>
        {
            if (failConnects > 0)
            {
                failConnects--;
                state = ClientState.Disconnected;
                Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                Broadcast("OnDisconnectedFromPhoton");
                return;
            }
            state = ClientState.ConnectedToMaster;
            Broadcast("OnConnectedToPhoton");
            ArriveOnMaster();
        });
        return true;
    }

    // After connecting or leaving a room: into the lobby, or OnConnectedToMaster.
    private static void ArriveOnMaster()
    {
        if (autoJoinLobby)
        {
            JoinLobby();
        }
        else
        {
            Broadcast("OnConnectedToMaster");
        }
    }

    internal static bool JoinLobby()
    {
        if (state == ClientState.JoinedLobby || (lobbyPending && state == ClientState.ConnectedToMaster))
        {
            return false;
        }
        if (state != ClientState.ConnectedToMaster)
        {
            Debug.LogWarning("JoinLobby needs a connection to the master server (" + state + ").");
            return false;
        }
        lobbyPending = true;
        Later(() =>
        {
            lobbyPending = false;
            if (state != ClientState.ConnectedToMaster)
            {
                return;
            }
            state = ClientState.JoinedLobby;
            lastRoomList = LobbyList();
            Broadcast("OnJoinedLobby");
        });
        return true;
    }

    internal static RoomInfo[] GetRoomList()
    {
        if (state == ClientState.JoinedLobby)
        {
            lastRoomList = LobbyList();
        }
        return (RoomInfo[])lastRoomList.Clone();
    }

    private static RoomInfo[] LobbyList()
    {
        return rooms.Where(r => r.visibleField).Select(r => new RoomInfo(r)).ToArray();
    }

    internal static int CountOfPlayers()
    {
        int remote = rooms.Sum(r => r.players.Count(p => !p.isLocal));
        return PhotonNetwork.connected ? remote + 1 : remote;
    }

    // A dropped connection: the client is out at once, the callbacks come on the next frame.
    internal static void LoseConnection()
    {
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected)
        {
            return;
        }
        bool wasConnecting = state == ClientState.ConnectingToMasterserver;
        session++;
        if (currentRoom != null)
        {
            LeaveCurrentRoom();
        }
        state = ClientState.Disconnected;
        lobbyPending = false;
        Later(() =>
        {
            if (wasConnecting)
            {
                Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            }
            else
            {
                Broadcast("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
            }
            Broadcast("OnDisconnectedFromPhoton");
        });
    }

    internal static void FailNextConnect()
    {
        failConnects++;
    }

    #endregion

    #region Rooms

    private static Room FindRoom(string roomName)
    {
        return rooms.FirstOrDefault(r => r.nameField == roomName);
    }

    // Room operations are made from the master server (with or without the lobby).
    private static bool StartRoomOperation(string operation)
    {
        if (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby)
        {
            Debug.LogWarning(operation + " needs a connection to the master server (" + state + ").");
            return false;
        }
        stateBeforeJoin = state;
        state = ClientState.Joining;
        return true;
    }

    private static void FailRoomOperation(string callback, short code, string message)
    {
        state = stateBeforeJoin;
        BroadcastFailure(callback, code, message);
    }

    internal static bool CreateRoom(string roomName, RoomOptions options)
    {
        if (!StartRoomOperation("CreateRoom"))
        {
            return false;
        }
        if (string.IsNullOrEmpty(roomName))
        {
            roomName = Guid.NewGuid().ToString();
        }
        Room room = new Room(roomName, options);
        Later(() =>
        {
            if (FindRoom(room.nameField) != null)
            {
                FailRoomOperation("OnPhotonCreateRoomFailed", ErrorRoomExists, "A room named '" + room.nameField + "' exists already.");
                return;
            }
            CreateAndEnter(room);
        });
        return true;
    }

    internal static bool JoinRoom(string roomName)
    {
        if (!StartRoomOperation("JoinRoom"))
        {
            return false;
        }
        Later(() => JoinExisting(FindRoom(roomName), roomName));
        return true;
    }

    internal static bool JoinOrCreateRoom(string roomName, RoomOptions options)
    {
        if (!StartRoomOperation("JoinOrCreateRoom"))
        {
            return false;
        }
        Room created = new Room(roomName, options);
        Later(() =>
        {
            Room existing = FindRoom(roomName);
            if (existing == null)
            {
                CreateAndEnter(created);
            }
            else
            {
                JoinExisting(existing, roomName);
            }
        });
        return true;
    }

    internal static bool JoinRandomRoom(Hashtable expectedProperties, byte expectedMaxPlayers)
    {
        if (!StartRoomOperation("JoinRandomRoom"))
        {
            return false;
        }
        Hashtable expected = new Hashtable();
        if (expectedProperties != null)
        {
            foreach (var entry in expectedProperties)
            {
                expected[entry.Key] = entry.Value;
            }
        }
        Later(() =>
        {
            Room match = rooms.FirstOrDefault(r => r.visibleField && r.openField && !r.IsFull
                && (expectedMaxPlayers == 0 || r.maxPlayersField == expectedMaxPlayers)
                && MatchesLobbyProperties(r, expected));
            if (match == null)
            {
                FailRoomOperation("OnPhotonRandomJoinFailed", ErrorNoRandomMatch, "No open room matches.");
                return;
            }
            EnterRoom(match);
            Broadcast("OnJoinedRoom");
        });
        return true;
    }

    // Only properties listed for the lobby can be matched.
    private static bool MatchesLobbyProperties(Room room, Hashtable expected)
    {
        foreach (var entry in expected)
        {
            string key = entry.Key as string;
            if (key == null || !room.lobbyKeys.Contains(key) || !Equals(room.propertiesField[key], entry.Value))
            {
                return false;
            }
        }
        return true;
    }

    private static void CreateAndEnter(Room room)
    {
        rooms.Add(room);
        EnterRoom(room);
        Broadcast("OnCreatedRoom");
        Broadcast("OnJoinedRoom");
    }

    private static void JoinExisting(Room room, string roomName)
    {
        if (room == null)
        {
            FailRoomOperation("OnPhotonJoinRoomFailed", ErrorRoomDoesNotExist, "Room '" + roomName + "' does not exist.");
        }
        else if (!room.openField)
        {
            FailRoomOperation("OnPhotonJoinRoomFailed", ErrorRoomClosed, "Room '" + roomName + "' is closed.");
        }
        else if (room.IsFull)
        {
            FailRoomOperation("OnPhotonJoinRoomFailed", ErrorRoomFull, "Room '" + roomName + "' is full.");
        }
        else
        {
            EnterRoom(room);
            Broadcast("OnJoinedRoom");
        }
    }

    // The local player gets the room's next actor number; the first player is the master.
    private static void EnterRoom(Room room)
    {
        localPlayer.ID = room.nextActorNumber++;
        room.players.Add(localPlayer);
        if (!room.players.Any(p => p.ID == room.masterId))
        {
            room.masterId = localPlayer.ID;
        }
        currentRoom = room;
        state = ClientState.Joined;
    }

    internal static bool LeaveRoom()
    {
        if (state != ClientState.Joined)
        {
            Debug.LogWarning("LeaveRoom: not in a room (" + state + ").");
            return false;
        }
        state = ClientState.Leaving;
        Later(() =>
        {
            LeaveCurrentRoom();
            state = ClientState.ConnectedToMaster;
            Broadcast("OnLeftRoom");
            ArriveOnMaster();
        });
        return true;
    }

    // Takes the local player out; everything network-instantiated goes with the room.
    private static void LeaveCurrentRoom()
    {
        RemovePlayer(currentRoom, localPlayer);
        DestroyInstantiated(null);
        currentRoom = null;
        localPlayer.ID = -1;
    }

    // An empty room closes; a leaving master hands over to the lowest actor number.
    private static void RemovePlayer(Room room, PhotonPlayer player)
    {
        room.players.Remove(player);
        if (room.players.Count == 0)
        {
            rooms.Remove(room);
        }
        else if (room.masterId == player.ID)
        {
            room.masterId = room.players.Min(p => p.ID);
        }
    }

    internal static bool IsMasterClient
    {
        get { return currentRoom != null && currentRoom.masterId == localPlayer.ID; }
    }

    internal static PhotonPlayer[] OtherPlayers()
    {
        if (currentRoom == null)
        {
            return new PhotonPlayer[0];
        }
        return currentRoom.players.Where(p => p != localPlayer).OrderBy(p => p.ID).ToArray();
    }

    #endregion

    #region Remote clients (PhotonStandIn)

    internal static PhotonPlayer AddRemotePlayer(string nickName)
    {
        if (state != ClientState.Joined)
        {
            throw new InvalidOperationException("AddRemotePlayer: the local client is not in a room.");
        }
        if (!currentRoom.openField || currentRoom.IsFull)
        {
            throw new InvalidOperationException("AddRemotePlayer: room '" + currentRoom.nameField + "' is closed or full.");
        }
        PhotonPlayer remote = new PhotonPlayer(false, currentRoom.nextActorNumber++, nickName);
        currentRoom.players.Add(remote);
        Broadcast("OnPhotonPlayerConnected", remote);
        return remote;
    }

    internal static void RemoveRemotePlayer()
    {
        PhotonPlayer remote = LastRemotePlayer("RemoveRemotePlayer");
        RemovePlayer(currentRoom, remote);
        DestroyInstantiated(remote.ID);
        Broadcast("OnPhotonPlayerDisconnected", remote);
    }

    private static PhotonPlayer LastRemotePlayer(string caller)
    {
        PhotonPlayer remote = currentRoom == null ? null : currentRoom.players.LastOrDefault(p => !p.isLocal);
        if (remote == null)
        {
            throw new InvalidOperationException(caller + ": no other player in the current room.");
        }
        return remote;
    }

    // A room made by other clients; the first named player is its master.
    internal static Room AddRoom(string roomName, RoomOptions options, string[] playerNickNames)
    {
        if (FindRoom(roomName) != null)
        {
            throw new InvalidOperationException("AddRoom: a room named '" + roomName + "' exists already.");
        }
        if (playerNickNames == null || playerNickNames.Length == 0)
        {
            playerNickNames = new[] { "Host" };
        }
        Room room = new Room(roomName, options);
        foreach (string nickName in playerNickNames)
        {
            room.players.Add(new PhotonPlayer(false, room.nextActorNumber++, nickName));
        }
        room.masterId = room.players[0].ID;
        rooms.Add(room);
        return room;
    }

    #endregion

    #region Views

    private static bool IsRegistered(PhotonView view)
    {
        PhotonView found;
        return view.id != 0 && views.TryGetValue(view.id, out found) && ReferenceEquals(found, view);
    }

    // A view not yet known gets an id: from its creator's range while PhotonNetwork.Instantiate
    // runs, else from the scene range. A copied id field does not count as registered.
    internal static void EnsureRegistered(PhotonView view)
    {
        if (view == null || IsRegistered(view))
        {
            return;
        }
        AssignId(view, instantiatingOwner >= 0 ? instantiatingOwner : 0);
    }

    private static void AssignId(PhotonView view, int ownerId)
    {
        if (IsRegistered(view))
        {
            views.Remove(view.id);
        }
        int first = ownerId * MaxViewIds;
        for (int n = 1; n < MaxViewIds; n++)
        {
            PhotonView holder;
            if (!views.TryGetValue(first + n, out holder) || holder == null)
            {
                view.id = first + n;
                view.owner = ownerId;
                views[view.id] = view;
                return;
            }
        }
        Debug.LogError("PhotonView: no free view id left for owner " + ownerId + ".");
    }

    internal static void Unregister(PhotonView view)
    {
        if (IsRegistered(view))
        {
            views.Remove(view.id);
        }
    }

    internal static PhotonView FindView(int viewId)
    {
        PhotonView view;
        if (views.TryGetValue(viewId, out view) && view != null)
        {
            return view;
        }
        return null;
    }

    internal static bool IsMine(PhotonView view)
    {
        EnsureRegistered(view);
        if (view.owner == localPlayer.ID)
        {
            return true;
        }
        // Scene views and views of players who left are run by the master client.
        return IsMasterClient && !currentRoom.players.Any(p => p.ID == view.owner);
    }

    internal static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer creator)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab '" + prefabName + "' in Resources.");
            return null;
        }
        // A prefab holds no id of its own.
        foreach (PhotonView view in prefab.GetComponentsInChildren<PhotonView>(true))
        {
            Unregister(view);
        }
        int previous = instantiatingOwner;
        instantiatingOwner = creator.ID;
        GameObject copy;
        try
        {
            copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
            // Views that did not wake during the copy (inactive ones) are given their ids here.
            foreach (PhotonView view in copy.GetComponentsInChildren<PhotonView>(true))
            {
                if (!IsRegistered(view) || view.owner != creator.ID)
                {
                    AssignId(view, creator.ID);
                }
            }
        }
        finally
        {
            instantiatingOwner = previous;
        }
        instantiated.Add(new KeyValuePair<GameObject, int>(copy, creator.ID));
        return copy;
    }

    // Destroys the network-instantiated objects of one creator, or all of them for null.
    private static void DestroyInstantiated(int? creatorId)
    {
        for (int i = instantiated.Count - 1; i >= 0; i--)
        {
            if (creatorId == null || instantiated[i].Value == creatorId.Value)
            {
                if (instantiated[i].Key != null)
                {
                    UnityEngine.Object.Destroy(instantiated[i].Key);
                }
                instantiated.RemoveAt(i);
            }
        }
    }

    #endregion

    #region RPCs

    // All runs here at once; Others/OthersBuffered only go out; MasterClient runs here when this
    // client is the master, else goes out. What goes out is recorded in sentToOthers.
    internal static void Rpc(PhotonView view, string methodName, PhotonTargets target, object[] args)
    {
        if (args == null)
        {
            args = new object[0];
        }
        if (state != ClientState.Joined)
        {
            Debug.LogWarning("RPC " + methodName + " outside a room: run locally only, if at all.");
            if (target == PhotonTargets.All)
            {
                ExecuteRpc(view, methodName, args);
            }
            return;
        }
        bool masterHere = target == PhotonTargets.MasterClient && IsMasterClient;
        if (!masterHere)
        {
            sentToOthers.Add(new SentRpc(view.viewID, methodName, target, (object[])args.Clone()));
        }
        // Only All runs on this client here, next to a MasterClient call made by the master. In
        // PUN, AllBuffered, AllViaServer and AllBufferedViaServer also run on the sending client,
        // but this method only records them in sentToOthers.
        if (target == PhotonTargets.All || masterHere)
        {
            ExecuteRpc(view, methodName, args);
        }
    }

    internal static void ReceiveRpc(int viewId, string methodName, object[] args)
    {
        PhotonView view = FindView(viewId);
        if (view == null)
        {
            Debug.LogWarning("RPC " + methodName + " received for view " + viewId + ", which does not exist here.");
            return;
        }
        ExecuteRpc(view, methodName, args ?? new object[0]);
    }

    // Calls the [PunRPC] method of that name and fitting parameters on every MonoBehaviour of the
    // view's GameObject.
    private static void ExecuteRpc(PhotonView view, string methodName, object[] args)
    {
        int called = 0;
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            MethodInfo method = FindRpcMethod(behaviour.GetType(), methodName, args);
            if (method == null)
            {
                continue;
            }
            called++;
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
        if (called == 0)
        {
            Debug.LogError("PhotonView " + view.viewID + " (" + view.gameObject.name + "): no [PunRPC] method "
                + methodName + " taking " + args.Length + " argument(s).");
        }
    }

    // Most derived declaration first, so an override is called once.
    private static MethodInfo FindRpcMethod(Type type, string methodName, object[] args)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(flags))
            {
                if (method.Name == methodName && Attribute.IsDefined(method, typeof(PunRPC), true) && ParametersFit(method, args))
                {
                    return method;
                }
            }
        }
        return null;
    }

    private static bool ParametersFit(MethodInfo method, object[] args)
    {
        ParameterInfo[] parameters = method.GetParameters();
        // The parameter count must match the argument count exactly. PUN also accepts an RPC
        // method with one extra trailing PhotonMessageInfo parameter and fills it in; such a
        // method is not found here, and the call ends in the "no [PunRPC] method" error.
        if (parameters.Length != args.Length)
        {
            return false;
        }
        for (int i = 0; i < parameters.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    #region Serialization

    private static void EnsureHandler()
    {
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
    }

    // Ten times a second while someone else is in the room, the views this client runs write
    // their observed components; the last values per view are kept in sentStreams.
    internal static void Tick(float deltaTime)
    {
        if (state != ClientState.Joined || currentRoom.players.Count < 2)
        {
            return;
        }
        serializeTimer += deltaTime;
        if (serializeTimer < SerializeInterval)
        {
            return;
        }
        serializeTimer = 0f;
        foreach (PhotonView view in views.Values.ToList())
        {
            if (view == null || !view.gameObject.activeInHierarchy || !view.isMine)
            {
                continue;
            }
            IPunObservable[] observed = Observed(view);
            if (observed.Length == 0)
            {
                continue;
            }
            PhotonStream stream = new PhotonStream(null);
            foreach (IPunObservable component in observed)
            {
                // Each component gets a PhotonMessageInfo made by its parameterless constructor,
                // and this code sets no sender or timestamp on it. In PUN the info carries the
                // sender, the view and the send time.
                component.OnPhotonSerializeView(stream, new PhotonMessageInfo());
            }
            sentStreams[view.viewID] = stream.ToArray();
        }
    }

    internal static void ReceiveStream(int viewId, object[] values)
    {
        PhotonView view = FindView(viewId);
        if (view == null)
        {
            Debug.LogWarning("Serialized values received for view " + viewId + ", which does not exist here.");
            return;
        }
        PhotonStream stream = new PhotonStream(values);
        foreach (IPunObservable component in Observed(view))
        {
            component.OnPhotonSerializeView(stream, new PhotonMessageInfo());
        }
    }

    // Every IPunObservable component on the view's GameObject is observed.
    private static IPunObservable[] Observed(PhotonView view)
    {
        // Every IPunObservable on the GameObject is observed here, whatever the view's own list of
        // observed components and its synchronization setting say. PUN serializes only the
        // components listed in the view's ObservedComponents and skips views whose synchronization
        // is Off.
        return view.GetComponents<UnityEngine.MonoBehaviour>().Where(b => b != null).OfType<IPunObservable>().ToArray();
    }

    #endregion
}

// PUN's hidden per-frame runner: drives the view serialization.
internal sealed class PhotonHandler : UnityEngine.MonoBehaviour
{
    private void Update()
    {
        PhotonServer.Tick(Time.deltaTime);
    }
}
