// Stands in for Photon PUN: PhotonPlayer, a player in the room (the local one, or one the host joined for the opponent's device).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    private string _nickName = string.Empty;

    internal PhotonPlayer(bool isLocal, int id, string nickName)
    {
        IsLocal = isLocal;
        ID = id;
        _nickName = nickName ?? string.Empty;
        CustomProperties = new Hashtable();
    }

    /// <summary>The actor number in the current room; -1 outside a room.</summary>
    public int ID { get; internal set; }

    public bool IsLocal { get; private set; }

    public string NickName
    {
        get { return _nickName; }
        set { _nickName = value ?? string.Empty; }
    }

    public Hashtable CustomProperties { get; internal set; }

    /// <summary>
    /// Merges the properties into this player's (a null value removes its key). Outside a room
    /// they stay local and go to the room with the player when it joins one.
    /// </summary>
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
        if (IsLocal)
        {
            PhotonStandIn.OnLocalPropertiesSet(propertiesToSet);
        }
        return true;
    }

    public override string ToString()
    {
        return "#" + ID + " '" + NickName + "'";
    }
}
