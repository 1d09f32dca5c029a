using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of every test: a fresh engine, a fresh save folder, and no script exception left unseen.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>The hub every scene holds: a managers object with the EventManager.</summary>
    protected static EventManager Hub()
    {
        return new GameObject("Managers").AddComponent<EventManager>();
    }

    /// <summary>This client in a two-player room, as the master (the partner joins it) or as the joining client.</summary>
    protected static void InRoom(bool master)
    {
        PhotonNetwork.ConnectUsingSettings(GameInfo.GAME_VERSION);
        EngineLoop.Frames(3);
        if (master)
        {
            PhotonNetwork.CreateRoom("Castle", new RoomOptions { MaxPlayers = 2 }, null);
            EngineLoop.Frames(3);
            PhotonStandIn.AddRemotePlayer("Partner");
        }
        else
        {
            PhotonStandIn.AddRoom("Castle", new RoomOptions { MaxPlayers = 2 }, "Host");
            PhotonNetwork.JoinRoom("Castle");
            EngineLoop.Frames(3);
        }
    }

    public virtual void Dispose()
    {
        Exception e = EngineLoop.Exceptions.Count > 0 ? EngineLoop.Exceptions[0] : null;
        EngineLoop.Reset();
        if (e != null) throw new Exception("A script threw: " + e.Message, e);
    }
}
