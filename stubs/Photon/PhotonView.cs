// Stands in for Photon PUN: PhotonView (network identity and owner of a scene object), PhotonTransformView, PhotonStream and PhotonMessageInfo.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Network identity of a scene object. The owner is the player whose client drives it; a view
/// without an owner in the room is driven by the master client, and outside a room by this client.
/// </summary>
public class PhotonView : MonoBehaviour
{
    public int viewID;
    /// <summary>Actor number of the owner; 0 for a scene object nobody owns.</summary>
    public int ownerId;
    /// <summary>The components whose OnPhotonSerializeView the view would stream; data only (the opponent stand-in streams nothing).</summary>
    public List<Component> ObservedComponents;

    /// <summary>The owning player while it is in the local player's room, else null.</summary>
    public PhotonPlayer owner
    {
        get { return PhotonNetwork.room != null ? PhotonNetwork.room.Find(ownerId) : null; }
    }

    public bool isMine
    {
        get
        {
            Room current = PhotonNetwork.room;
            if (current == null)
            {
                return true;
            }
            if (ownerId == PhotonNetwork.player.ID)
            {
                return true;
            }
            return current.Find(ownerId) == null && current.MasterClientId == PhotonNetwork.player.ID;
        }
    }

    public void TransferOwnership(int newOwnerId)
    {
        ownerId = newOwnerId;
    }
}

/// <summary>Streams its object's transform over its PhotonView; in the stand-in, a marker component only.</summary>
public class PhotonTransformView : MonoBehaviour
{
}

/// <summary>The values one OnPhotonSerializeView writes (SendNext) or reads (ReceiveNext), in order.</summary>
public class PhotonStream
{
    private readonly Queue<object> _values = new Queue<object>();

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        if (incomingData != null)
        {
            foreach (object value in incomingData)
            {
                _values.Enqueue(value);
            }
        }
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj)
    {
        if (isWriting)
        {
            _values.Enqueue(obj);
        }
    }

    /// <summary>The next value read, or null when none is left or the stream is for writing.</summary>
    public object ReceiveNext()
    {
        if (isWriting || _values.Count == 0)
        {
            return null;
        }
        return _values.Dequeue();
    }
}

/// <summary>Who sent a streamed update or event, and when.</summary>
public struct PhotonMessageInfo
{
    public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
    {
        this.sender = sender;
        this.timestamp = timestamp;
        photonView = view;
    }

    public PhotonPlayer sender;
    public double timestamp;
    public PhotonView photonView;
}
