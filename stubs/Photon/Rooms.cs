// Stand-in for Photon PUN (classic): RoomInfo (a lobby list entry, lower-case members), Room (the
// room the client is in, upper-case members), RoomOptions and TypedLobby. The in-process server
// keeps its rooms as Room objects; the lobby list hands out RoomInfo copies.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
    internal string nameField;
    internal bool openField = true;
    internal bool visibleField = true;
    internal int maxPlayersField;
    internal int playerCountField;
    internal Hashtable propertiesField = new Hashtable();

    internal RoomInfo()
    {
    }

    // A lobby snapshot of a room: only the properties listed for the lobby are copied.
    internal RoomInfo(Room source)
    {
        nameField = source.nameField;
        openField = source.openField;
        visibleField = source.visibleField;
        maxPlayersField = source.maxPlayersField;
        playerCountField = source.players.Count;
        foreach (string key in source.lobbyKeys)
        {
            if (source.propertiesField.ContainsKey(key))
            {
                propertiesField[key] = source.propertiesField[key];
            }
        }
    }

    public string name
    {
        get { return nameField; }
    }

    public bool open
    {
        get { return openField; }
    }

    public bool visible
    {
        get { return visibleField; }
    }

    // 0 means no limit.
    public int maxPlayers
    {
        get { return maxPlayersField; }
    }

    public int playerCount
    {
        get { return CountPlayers(); }
    }

    public Hashtable customProperties
    {
        get { return propertiesField; }
    }

    internal virtual int CountPlayers()
    {
        return playerCountField;
    }
}

public class Room : RoomInfo
{
    // Server-side state of the room.
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<string> lobbyKeys = new List<string>();
    internal int masterId;
    internal int nextActorNumber = 1;

    internal Room(string roomName, RoomOptions options)
    {
        nameField = roomName;
        if (options != null)
        {
            visibleField = options.IsVisible;
            maxPlayersField = options.MaxPlayers;
            if (options.CustomRoomProperties != null)
            {
                foreach (var entry in options.CustomRoomProperties)
                {
                    propertiesField[entry.Key] = entry.Value;
                }
            }
            if (options.CustomRoomPropertiesForLobby != null)
            {
                lobbyKeys.AddRange(options.CustomRoomPropertiesForLobby);
            }
        }
    }

    public string Name
    {
        get { return nameField; }
    }

    public bool IsOpen
    {
        get { return openField; }
        set { openField = value; }
    }

    public bool IsVisible
    {
        get { return visibleField; }
        set { visibleField = value; }
    }

    public Hashtable CustomProperties
    {
        get { return propertiesField; }
    }

    internal bool IsFull
    {
        get { return maxPlayersField > 0 && players.Count >= maxPlayersField; }
    }

    internal override int CountPlayers()
    {
        return players.Count;
    }
}

public class RoomOptions
{
    public bool IsVisible { get; set; } = true;
    public byte MaxPlayers { get; set; }
    public Hashtable CustomRoomProperties { get; set; }
    public string[] CustomRoomPropertiesForLobby { get; set; }
}

// Callers only pass null (the default lobby).
public class TypedLobby
{
}
