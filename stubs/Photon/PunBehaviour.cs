// Stands in for Photon PUN: Photon.MonoBehaviour (photonView), Photon.PunBehaviour (the Photon callbacks, all virtual) and the dispatch of those callbacks.
using System;

namespace Photon
{
    /// <summary>A MonoBehaviour that reaches the PhotonView on its object.</summary>
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }

    /// <summary>
    /// Receives the Photon callbacks: every live PunBehaviour (on an active object in the scenes,
    /// not destroyed) gets each one, on the frame the server's answer arrives.
    /// </summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnLeftLobby()
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }
    }
}

/// <summary>Sends a Photon callback to every live PunBehaviour.</summary>
internal static class PunCallbacks
{
    internal static void Send(Action<Photon.PunBehaviour> callback)
    {
        foreach (Photon.PunBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
        {
            if (behaviour != null)
            {
                Invoke(() => callback(behaviour));
            }
        }
    }

    /// <summary>Runs one receiver; an exception is logged, as Unity does, and the others still run.</summary>
    internal static void Invoke(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }
}
