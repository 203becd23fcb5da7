// Stand-in for the network library's views, RPCs and streams (no network library here): a view is
// found by its viewID on every client; RPCs call the [PunRPC] methods of its GameObject.
using System;
using System.Collections.Generic;

namespace Photon
{
    public partial class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public partial class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    internal int ownerId;

    public PhotonPlayer owner { get { return ownerId > 0 ? PhotonNetwork.Actor(ownerId) : PhotonNetwork.masterClient; } }
    public bool isMine { get { return ownerId > 0 ? ownerId == PhotonNetwork.player.ID : PhotonNetwork.isMasterClient; } }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.Rpc(this, methodName, target, parameters);
    }
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

[AttributeUsage(AttributeTargets.Method)]
public partial class PunRPC : Attribute
{
}

public partial class PhotonStream
{
    internal readonly List<object> items;
    int read;

    internal PhotonStream(bool write, object[] data)
    {
        isWriting = write;
        items = new List<object>(data ?? new object[0]);
    }

    public bool isWriting { get; private set; }
    public bool isReading { get { return !isWriting; } }

    public void SendNext(object obj)
    {
        // Appends even while the stream is reading, whereas the library logs an error and adds
        // nothing in that case.
        items.Add(obj);
    }

    public object ReceiveNext()
    {
        // Reading past the end gives null here, and a writing stream can be read too; the library
        // logs an error when a writing stream is read.
        return read < items.Count ? items[read++] : null;
    }
}

public partial struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    internal PhotonMessageInfo(PhotonPlayer sender, PhotonView view)
    {
        this.sender = sender;
        photonView = view;
    }
}
