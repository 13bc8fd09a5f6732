// Stands in for Photon PUN: the small option and setting types (PhotonLogLevel, ReceiverGroup, RoomOptions, TypedLobby, RaiseEventOptions).
using ExitGames.Client.Photon;

/// <summary>How much the Photon stand-in logs: Informational and Full print each operation.</summary>
public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}

/// <summary>Who receives a raised event.</summary>
public enum ReceiverGroup
{
    Others,
    All,
    MasterClient
}

public class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    /// <summary>0 means no limit.</summary>
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

/// <summary>A lobby to create rooms in; null means the default lobby, the only one the stand-in has.</summary>
public class TypedLobby
{
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers = ReceiverGroup.Others;
}
