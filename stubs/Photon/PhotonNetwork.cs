// Stands in for Photon PUN: PhotonNetwork, the client API over an in-process server (connection, lobby, rooms, events, scene loading).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Photon client and its server in one process. Every answer of the server (connected,
/// room created or joined, join failed, room left, event received) comes on a later frame, as
/// the callbacks of every live PunBehaviour.
/// </summary>
public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    /// <summary>Receives every event raised to the local player.</summary>
    public static EventCallback OnEventCall;

    public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;

    /// <summary>When set, connecting ends in the lobby (OnJoinedLobby) instead of on the master server (OnConnectedToMaster).</summary>
    public static bool autoJoinLobby = true;

    /// <summary>Other clients follow the master's LoadLevel; the opponent stand-in has no scenes, so this is data.</summary>
    public static bool automaticallySyncScene;

    private enum ClientState
    {
        Disconnected,
        Connecting,
        Connected
    }

    /// <summary>The rooms on the server, oldest first.</summary>
    internal static readonly List<Room> Rooms = new List<Room>();

    private static ClientState _state;
    private static Room _room;
    private static readonly PhotonPlayer _player = new PhotonPlayer(true, -1, string.Empty);

    public static bool connected
    {
        get { return _state == ClientState.Connected; }
    }

    public static bool insideLobby { get; private set; }

    public static bool inRoom
    {
        get { return _room != null; }
    }

    /// <summary>The room the local player is in, or null.</summary>
    public static Room room
    {
        get { return _room; }
    }

    /// <summary>The local player; it exists from the start, with ID -1 outside a room.</summary>
    public static PhotonPlayer player
    {
        get { return _player; }
    }

    public static string playerName
    {
        get { return _player.NickName; }
        set { _player.NickName = value; }
    }

    /// <summary>The players of the room by actor number; outside a room only the local player.</summary>
    public static PhotonPlayer[] playerList
    {
        get
        {
            if (_room == null)
            {
                return new PhotonPlayer[] { _player };
            }
            List<PhotonPlayer> list = new List<PhotonPlayer>(_room.Players);
            list.Sort((a, b) => a.ID.CompareTo(b.ID));
            return list.ToArray();
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (_state != ClientState.Disconnected)
        {
            Log("ConnectUsingSettings ignored: already " + (_state == ClientState.Connected ? "connected" : "connecting"));
            return false;
        }
        _state = ClientState.Connecting;
        Log("connecting, game version " + gameVersion);
        StandIn.Post(() =>
        {
            if (_state != ClientState.Connecting)
            {
                return;
            }
            _state = ClientState.Connected;
            if (autoJoinLobby)
            {
                insideLobby = true;
                Log("connected, in the lobby");
                PunCallbacks.Send(b => b.OnJoinedLobby());
            }
            else
            {
                Log("connected to master");
                PunCallbacks.Send(b => b.OnConnectedToMaster());
            }
        });
        return true;
    }

    /// <summary>Drops the connection (and the room) now; OnDisconnectedFromPhoton follows on a later frame.</summary>
    public static void Disconnect()
    {
        if (_state == ClientState.Disconnected)
        {
            return;
        }
        _state = ClientState.Disconnected;
        insideLobby = false;
        if (_room != null)
        {
            LeaveCurrentRoom();
        }
        Log("disconnected");
        StandIn.Post(() => PunCallbacks.Send(b => b.OnDisconnectedFromPhoton()));
    }

    public static bool LeaveLobby()
    {
        if (!insideLobby)
        {
            return false;
        }
        StandIn.Post(() =>
        {
            if (!insideLobby)
            {
                return;
            }
            insideLobby = false;
            Log("left the lobby");
            PunCallbacks.Send(b => b.OnLeftLobby());
        });
        return true;
    }

    /// <summary>
    /// Creates the room (a null name gets one from the server) and joins it as its master client:
    /// OnCreatedRoom and OnJoinedRoom, or OnPhotonCreateRoomFailed when the name is taken.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanEnterRoom("CreateRoom"))
        {
            return false;
        }
        string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString("N") : roomName;
        Room created = new Room(name, roomOptions);
        StandIn.Post(() =>
        {
            if (!connected || _room != null)
            {
                return;
            }
            if (FindRoom(name) != null)
            {
                Log("create room '" + name + "' failed: the name is taken");
                PunCallbacks.Send(b => b.OnPhotonCreateRoomFailed(new object[] { (short)32766, "A game with the specified id already exist." }));
                return;
            }
            Rooms.Add(created);
            Enter(created);
            PunCallbacks.Send(b => b.OnCreatedRoom());
            PunCallbacks.Send(b => b.OnJoinedRoom());
        });
        return true;
    }

    /// <summary>Joins the named room if it exists, is open and not full (visible or not); else OnPhotonJoinRoomFailed.</summary>
    public static bool JoinRoom(string roomName)
    {
        if (!CanEnterRoom("JoinRoom"))
        {
            return false;
        }
        StandIn.Post(() =>
        {
            if (!connected || _room != null)
            {
                return;
            }
            Room found = FindRoom(roomName);
            if (found == null || !found.HasRoomForOneMore)
            {
                string reason = found == null ? "Game does not exist" : (found.IsOpen ? "Game full" : "Game closed");
                short code = found == null ? (short)32758 : (found.IsOpen ? (short)32765 : (short)32764);
                Log("join room '" + roomName + "' failed: " + reason);
                PunCallbacks.Send(b => b.OnPhotonJoinRoomFailed(new object[] { code, reason }));
                return;
            }
            Enter(found);
            PunCallbacks.Send(b => b.OnJoinedRoom());
        });
        return true;
    }

    /// <summary>
    /// Joins the oldest visible, open, not full room whose properties hold every expected one
    /// (and whose MaxPlayers is expectedMaxPlayers, unless that is 0); else OnPhotonRandomJoinFailed.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!CanEnterRoom("JoinRandomRoom"))
        {
            return false;
        }
        Hashtable expected = expectedCustomRoomProperties == null ? null : new Hashtable(expectedCustomRoomProperties);
        StandIn.Post(() =>
        {
            if (!connected || _room != null)
            {
                return;
            }
            foreach (Room candidate in Rooms)
            {
                if (candidate.IsVisible && candidate.HasRoomForOneMore
                    && (expectedMaxPlayers == 0 || candidate.MaxPlayers == expectedMaxPlayers)
                    && candidate.CustomProperties.ContainsAll(expected))
                {
                    Enter(candidate);
                    PunCallbacks.Send(b => b.OnJoinedRoom());
                    return;
                }
            }
            Log("join random room failed: no match found");
            PunCallbacks.Send(b => b.OnPhotonRandomJoinFailed(new object[] { (short)32760, "No match found" }));
        });
        return true;
    }

    /// <summary>Leaves the room; OnLeftRoom follows on a later frame. The room closes with it.</summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (_room == null)
        {
            Log("LeaveRoom ignored: not in a room");
            return false;
        }
        Room leaving = _room;
        StandIn.Post(() =>
        {
            if (_room != leaving)
            {
                return;
            }
            LeaveCurrentRoom();
            PunCallbacks.Send(b => b.OnLeftRoom());
        });
        return true;
    }

    /// <summary>
    /// Sends an event to the receivers named (Others by default). The local player gets it on a
    /// later frame through OnEventCall when it is among them (All, or MasterClient while it is the
    /// master); the opponent's device stand-in takes no action on events.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (_room == null)
        {
            Log("RaiseEvent " + eventCode + " ignored: not in a room");
            return false;
        }
        Room sentIn = _room;
        int senderId = _player.ID;
        ReceiverGroup receivers = options != null ? options.Receivers : ReceiverGroup.Others;
        StandIn.Post(() =>
        {
            if (_room != sentIn)
            {
                return;
            }
            bool toLocal = receivers == ReceiverGroup.All
                || (receivers == ReceiverGroup.MasterClient && sentIn.MasterClientId == _player.ID);
            if (toLocal && OnEventCall != null)
            {
                PunCallbacks.Invoke(() => OnEventCall(eventCode, eventContent, senderId));
            }
        });
        return true;
    }

    public static void LoadLevel(string levelName)
    {
        Log("loading level " + levelName);
        SceneManager.LoadScene(levelName);
    }

    public static void LoadLevel(int levelNumber)
    {
        Log("loading level " + levelNumber);
        SceneManager.LoadScene(levelNumber);
    }

    internal static Room FindRoom(string roomName)
    {
        foreach (Room candidate in Rooms)
        {
            if (candidate.Name == roomName)
            {
                return candidate;
            }
        }
        return null;
    }

    internal static void Log(string message)
    {
        if (logLevel != PhotonLogLevel.ErrorsOnly)
        {
            Debug.Log("[Photon] " + message);
        }
    }

    /// <summary>Back to the start: disconnected, no rooms, a local player without name or properties.</summary>
    internal static void ResetState()
    {
        _state = ClientState.Disconnected;
        _room = null;
        Rooms.Clear();
        insideLobby = false;
        logLevel = PhotonLogLevel.ErrorsOnly;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        _player.ID = -1;
        _player.NickName = string.Empty;
        _player.CustomProperties = new Hashtable();
    }

    private static bool CanEnterRoom(string operation)
    {
        if (!connected)
        {
            Debug.LogError("[Photon] " + operation + " failed: not connected");
            return false;
        }
        if (_room != null)
        {
            Debug.LogError("[Photon] " + operation + " failed: already in room '" + _room.Name + "'");
            return false;
        }
        return true;
    }

    private static void Enter(Room target)
    {
        target.Add(_player);
        _room = target;
        insideLobby = false;
        Log("joined " + target + " as #" + _player.ID);
    }

    /// <summary>The local player leaves; the opponent stand-ins in the room go with it, so the room closes.</summary>
    private static void LeaveCurrentRoom()
    {
        Room left = _room;
        left.Remove(_player);
        left.Players.Clear();
        Rooms.Remove(left);
        _room = null;
        _player.ID = -1;
        Log("left " + left.Name);
    }
}
