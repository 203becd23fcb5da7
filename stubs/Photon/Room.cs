// Stand-in for the network library's players, rooms and lobbies (no network library here).
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class PhotonPlayer
{
    internal string nick = "";

    internal PhotonPlayer(int id, bool isLocal)
    {
        ID = id;
        IsLocal = isLocal;
    }

    public int ID { get; internal set; }
    public bool IsLocal { get; private set; }
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();
    public bool IsMasterClient { get { return PhotonNetwork.masterClient == this; } }

    public string NickName
    {
        get { return nick; }
        set
        {
            // A remote player's name can be changed here locally, while the library refuses that
            // with an error and also ignores an empty name.
            nick = value ?? "";
            if (IsLocal) PhotonNetwork.Send("nick", nick);
        }
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        CustomProperties.Merge(propertiesToSet);
        if (PhotonNetwork.inRoom) PhotonNetwork.Send("props", ID, propertiesToSet);
    }

    public override string ToString()
    {
        return "#" + ID + " '" + nick + "'";
    }
}

public partial class RoomInfo
{
    internal string name;
    internal bool visible, open;
    internal int count, max;
    internal Hashtable props = new Hashtable();

    public string Name { get { return name; } }
    public bool IsVisible { get { return visible; } }
    public bool IsOpen { get { return open; } }
    public int PlayerCount { get { return count; } }
    public int MaxPlayers { get { return max; } }
    public Hashtable CustomProperties { get { return props; } }
}

public partial class Room : RoomInfo
{
    public new bool IsVisible
    {
        get { return visible; }
        set { if (visible != value) { visible = value; Changed(null); } }
    }

    public new bool IsOpen
    {
        get { return open; }
        set { if (open != value) { open = value; Changed(null); } }
    }

    void Changed(Hashtable delta)
    {
        PhotonNetwork.Send("room", visible, open, delta);
    }
}

public partial class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    public int MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public enum LobbyType { Default, SqlLobby, AsyncRandomLobby }

public partial class TypedLobby
{
    public string Name;
    public LobbyType Type;

    public TypedLobby() : this("", LobbyType.Default) { }

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }
}
