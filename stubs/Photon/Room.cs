// Stands in for Photon PUN: Room, a room of the in-process Photon stand-in and the players in it.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class Room
{
    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
    private int _nextActorId = 1;

    internal Room(string name, RoomOptions options)
    {
        Name = name;
        options = options ?? new RoomOptions();
        IsVisible = options.IsVisible;
        IsOpen = options.IsOpen;
        MaxPlayers = options.MaxPlayers;
        CustomProperties = new Hashtable();
        CustomProperties.Merge(options.CustomRoomProperties);
    }

    public string Name { get; private set; }

    public int PlayerCount { get { return Players.Count; } }

    public byte MaxPlayers { get; private set; }

    public bool IsOpen { get; private set; }

    public bool IsVisible { get; private set; }

    public Hashtable CustomProperties { get; private set; }

    /// <summary>The actor number of the master client: the creator, or the local player once it joins, then the lowest actor left.</summary>
    public int MasterClientId { get; private set; }

    public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null)
        {
            return false;
        }
        if (expectedValues != null && !CustomProperties.ContainsAll(expectedValues))
        {
            return false;
        }
        CustomProperties.Merge(propertiesToSet);
        return true;
    }

    /// <summary>True when one more player may come in: open and not full.</summary>
    internal bool HasRoomForOneMore
    {
        get { return IsOpen && (MaxPlayers == 0 || Players.Count < MaxPlayers); }
    }

    /// <summary>Takes the player in with the next actor number; the first one in is the master client, then the local player.</summary>
    internal void Add(PhotonPlayer player)
    {
        player.ID = _nextActorId++;
        Players.Add(player);
        if (Players.Count == 1 || player.IsLocal)
        {
            MasterClientId = player.ID;
        }
    }

    internal void Remove(PhotonPlayer player)
    {
        Players.Remove(player);
        if (player.ID == MasterClientId && Players.Count > 0)
        {
            int lowest = Players[0].ID;
            foreach (PhotonPlayer other in Players)
            {
                if (other.ID < lowest)
                {
                    lowest = other.ID;
                }
            }
            MasterClientId = lowest;
        }
    }

    internal PhotonPlayer Find(int actorId)
    {
        foreach (PhotonPlayer other in Players)
        {
            if (other.ID == actorId)
            {
                return other;
            }
        }
        return null;
    }

    public override string ToString()
    {
        return "Room '" + Name + "' " + PlayerCount + "/" + MaxPlayers + (IsOpen ? " open" : " closed") + (IsVisible ? " visible" : " invisible");
    }
}
