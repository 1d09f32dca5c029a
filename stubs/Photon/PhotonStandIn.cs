// Stand-in helper for Photon PUN (classic), not part of PUN: what tests and the example use to play
// the other client and the server (a partner joining or leaving, rooms made elsewhere, RPCs and
// serialized values from the partner, failed or lost connections) and to read what this client
// sent to the others.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PhotonStandIn
{
    // RPCs this client sent to the other clients, in order.
    public static List<SentRpc> SentToOthers
    {
        get { return PhotonServer.sentToOthers; }
    }

    // A second client joins the current room (raises OnPhotonPlayerConnected).
    public static PhotonPlayer AddRemotePlayer(string nickName)
    {
        return PhotonServer.AddRemotePlayer(nickName);
    }

    // The last other player leaves the current room: the master passes on if it was the master,
    // its network-instantiated objects are destroyed, OnPhotonPlayerDisconnected is raised.
    public static void RemoveRemotePlayer()
    {
        PhotonServer.RemoveRemotePlayer();
    }

    // Puts a room made by other clients on the server; the players are remote, the first is its
    // master (one player "Host" when none are named). Returns it, so tests can close or hide it.
    public static Room AddRoom(string roomName, RoomOptions options, params string[] playerNickNames)
    {
        return PhotonServer.AddRoom(roomName, options, playerNickNames);
    }

    // An RPC from the partner arrives for the view with this id.
    public static void ReceiveRpc(int viewId, string methodName, params object[] args)
    {
        PhotonServer.ReceiveRpc(viewId, methodName, args);
    }

    // The values last written by OnPhotonSerializeView of this view's components, or null.
    public static object[] LastSentStream(int viewId)
    {
        object[] values;
        return PhotonServer.sentStreams.TryGetValue(viewId, out values) ? values : null;
    }

    // Serialized values from the view's owner arrive; the view's observed components read them.
    public static void ReceiveStream(int viewId, params object[] values)
    {
        PhotonServer.ReceiveStream(viewId, values);
    }

    // The next ConnectUsingSettings fails (OnFailedToConnectToPhoton, OnDisconnectedFromPhoton).
    public static void FailNextConnect()
    {
        PhotonServer.FailNextConnect();
    }

    // The connection drops now (out of any room); OnConnectionFail and OnDisconnectedFromPhoton
    // follow on the next frame.
    public static void LoseConnection()
    {
        PhotonServer.LoseConnection();
    }
}

// One RPC sent to the other clients.
public class SentRpc
{
    public SentRpc(int viewId, string methodName, PhotonTargets target, object[] args)
    {
        ViewId = viewId;
        MethodName = methodName;
        Target = target;
        Args = args;
    }

    public int ViewId { get; private set; }
    public string MethodName { get; private set; }
    public PhotonTargets Target { get; private set; }
    public object[] Args { get; private set; }

    public override string ToString()
    {
        return MethodName + "(" + string.Join(", ", Args.Select(a => a == null ? "null" : a.ToString())) + ") to " + Target + " on view " + ViewId;
    }
}
