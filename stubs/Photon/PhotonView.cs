// Stand-in for Photon PUN (classic): PhotonView (network id, owner, RPCs), PhotonTargets, the
// PunRPC attribute, IPunObservable with PhotonStream/PhotonMessageInfo, and the GameObject
// extensions GetPhotonView() and GetActive().
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    // Set by PhotonServer when the view is registered.
    internal int id;
    internal int owner;

    // Scene views register when they wake; views made by PhotonNetwork.Instantiate get the
    // creator's id range.
    private void Awake()
    {
        PhotonServer.EnsureRegistered(this);
    }

    private void OnDestroy()
    {
        PhotonServer.Unregister(this);
    }

    public int viewID
    {
        get
        {
            PhotonServer.EnsureRegistered(this);
            return id;
        }
    }

    // 0 for scene views, else the actor number of the owning player.
    public int ownerId
    {
        get
        {
            PhotonServer.EnsureRegistered(this);
            return owner;
        }
    }

    // Owned by the local player, or a scene view (or a view whose owner left) on the master client.
    public bool isMine
    {
        get { return PhotonServer.IsMine(this); }
    }

    public void TransferOwnership(int newOwnerId)
    {
        PhotonServer.EnsureRegistered(this);
        owner = newOwnerId;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonServer.Rpc(this, methodName, target, parameters);
    }

    public static PhotonView Find(int viewID)
    {
        return PhotonServer.FindView(viewID);
    }
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    OthersBuffered
}

// Marks a method that PhotonView.RPC may call by name.
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

// Carries no data in the stand-in; the only caller ignores it.
public struct PhotonMessageInfo
{
}

// Values written by the owner's OnPhotonSerializeView, read back in order on the other side.
public class PhotonStream
{
    private readonly List<object> values = new List<object>();
    private int readPosition;

    internal PhotonStream(object[] incoming)
    {
        if (incoming != null)
        {
            values.AddRange(incoming);
        }
    }

    public void SendNext(object obj)
    {
        values.Add(obj);
    }

    public object ReceiveNext()
    {
        if (readPosition >= values.Count)
        {
            Debug.LogError("PhotonStream: read past the end of the received values.");
            return null;
        }
        return values[readPosition++];
    }

    internal object[] ToArray()
    {
        return values.ToArray();
    }
}

public static class PhotonGameObjectExtensions
{
    public static PhotonView GetPhotonView(this GameObject go)
    {
        return go.GetComponent<PhotonView>();
    }

    // Whether the object is active in the scene (itself and its parents).
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
