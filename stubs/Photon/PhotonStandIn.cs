// Stands in for Photon PUN: PhotonStandIn, the host's and the tests' handle on the in-process Photon server (the opponent's device, reset).
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Plays the opponent's device in the room. The opponent carries the properties its device set
/// before joining (the game reads "weaponID", "level", "countryID" and, optionally, "avatar"),
/// sets its own "IsPlayerReady" to whatever the local player sets there, and sends nothing else.
/// </summary>
public static class PhotonStandIn
{
    /// <summary>The player property the game sets when its match scene is ready.</summary>
    public const string ReadyKey = "IsPlayerReady";

    /// <summary>
    /// Joins the opponent into the room the local player is in. It arrives on a later frame
    /// (OnPhotonPlayerConnected on every live PunBehaviour). Null when the local player is in no
    /// room, or the room is closed or full.
    /// </summary>
    public static PhotonPlayer JoinOpponent(string nickName, Hashtable properties)
    {
        Room target = PhotonNetwork.room;
        if (target == null || !target.HasRoomForOneMore)
        {
            Debug.LogWarning("[Photon] the opponent cannot join: " + (target == null ? "the local player is in no room" : target.ToString()));
            return null;
        }
        PhotonPlayer opponent = new PhotonPlayer(false, -1, nickName);
        opponent.CustomProperties.Merge(properties);
        StandIn.Post(() =>
        {
            if (PhotonNetwork.room != target || !target.HasRoomForOneMore)
            {
                return;
            }
            target.Add(opponent);
            PhotonNetwork.Log("opponent " + opponent + " joined " + target.Name);
            PunCallbacks.Send(b => b.OnPhotonPlayerConnected(opponent));
        });
        return opponent;
    }

    /// <summary>
    /// The opponent's device creates a room and waits in it as its master client, for the local
    /// player's JoinRoom or JoinRandomRoom; it sends no match events, so it hands the master client
    /// over to the local player that joins. Gives the opponent, or null when the name is taken.
    /// </summary>
    public static PhotonPlayer OpenRoom(string roomName, RoomOptions options, string nickName, Hashtable properties)
    {
        if (PhotonNetwork.FindRoom(roomName) != null)
        {
            return null;
        }
        Room created = new Room(roomName, options);
        PhotonPlayer opponent = new PhotonPlayer(false, -1, nickName);
        opponent.CustomProperties.Merge(properties);
        created.Add(opponent);
        PhotonNetwork.Rooms.Add(created);
        PhotonNetwork.Log("opponent " + opponent + " opened " + created);
        return opponent;
    }

    /// <summary>Back to the start: disconnected, no rooms, the local player without name or properties.</summary>
    public static void Reset()
    {
        PhotonNetwork.ResetState();
    }

    /// <summary>The local player set properties: the opponents in its room mirror its ready flag on a later frame.</summary>
    internal static void OnLocalPropertiesSet(Hashtable properties)
    {
        Room target = PhotonNetwork.room;
        if (target == null || !properties.ContainsKey(ReadyKey))
        {
            return;
        }
        object ready = properties[ReadyKey];
        StandIn.Post(() =>
        {
            if (PhotonNetwork.room != target)
            {
                return;
            }
            foreach (PhotonPlayer other in target.Players)
            {
                if (!other.IsLocal)
                {
                    Hashtable mirrored = new Hashtable();
                    mirrored.Add(ReadyKey, ready);
                    other.CustomProperties.Merge(mirrored);
                    PhotonNetwork.Log("opponent " + other + " set " + ReadyKey + " = " + ready);
                }
            }
        });
    }
}
