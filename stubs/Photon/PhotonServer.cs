// Stand-in for the network library's cloud server (none here): lobbies and rooms over loopback
// TCP; relays events, keeps the buffered ones for joiners, drops a leaver's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class PhotonServer
{
    class Peer
    {
        public TcpClient tcp;
        public Stream stream;
        public string lobby, nick = "";
        public SRoom room;
        public int actor;
        public Hashtable props = new Hashtable();

        public void Send(params object[] msg)
        {
            try { PhotonCodec.Send(stream, msg); } catch (Exception) { }
        }
    }

    class SRoom
    {
        public string name, lobby;
        public bool visible, open;
        public int max, nextActor = 1;
        public Hashtable props;
        public object[] lobbyKeys;
        public List<Peer> players = new List<Peer>();
        public List<KeyValuePair<int, object[]>> buffer = new List<KeyValuePair<int, object[]>>();
    }

    readonly int port;
    readonly object gate = new object();
    readonly List<Peer> peers = new List<Peer>();
    readonly List<SRoom> rooms = new List<SRoom>();
    TcpListener listener;

    public int Port { get; private set; }

    public PhotonServer(int port) { this.port = port; }

    public void Start()
    {
        // Listens on loopback only, so only clients on this machine can connect, unlike the cloud
        // server, which is reached over the network.
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Stop();
        lock (gate)
        {
            foreach (Peer p in peers.ToArray()) p.tcp.Close();
        }
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient c = listener.AcceptTcpClient();
                c.NoDelay = true;
                var p = new Peer { tcp = c, stream = c.GetStream() };
                lock (gate) peers.Add(p);
                new Thread(() => Serve(p)) { IsBackground = true }.Start();
            }
        }
        catch (Exception) { }
    }

    void Serve(Peer p)
    {
        try
        {
            var r = new BinaryReader(p.stream);
            while (true)
            {
                object[] m = PhotonCodec.Decode(PhotonCodec.Receive(r), id => new PhotonPlayer(id, false));
                lock (gate) Handle(p, m);
            }
        }
        catch (Exception) { }
        lock (gate)
        {
            Leave(p);
            peers.Remove(p);
        }
        p.tcp.Close();
    }

    void Handle(Peer p, object[] m)
    {
        SRoom room = p.room;
        switch ((string)m[0])
        {
            case "hello":
                p.Send("master");
                break;
            case "joinlobby":
                p.lobby = (string)m[1];
                p.Send("lobby", List(p.lobby));
                break;
            case "leavelobby":
                p.lobby = null;
                p.Send("leftlobby");
                break;
            case "create":
                Leave(p);
                if (rooms.Any(x => x.name == (string)m[1]))
                {
                    p.Send("createfail", 32766, "A game with the specified id already exist.");
                    break;
                }
                room = new SRoom { name = (string)m[1], lobby = (string)m[2], visible = (bool)m[3], open = (bool)m[4],
                    max = (int)m[5], props = (Hashtable)m[6] ?? new Hashtable(), lobbyKeys = (object[])m[7] };
                rooms.Add(room);
                Enter(p, room, m[8], m[9], true);
                break;
            case "join":
                Leave(p);
                room = rooms.Find(x => x.name == (string)m[1]);
                if (room == null) p.Send("joinfail", 32758, "Game does not exist");
                else if (!room.open) p.Send("joinfail", 32764, "Game closed");
                else if (room.max > 0 && room.players.Count >= room.max) p.Send("joinfail", 32765, "Game full");
                else Enter(p, room, m[2], m[3], false);
                break;
            case "leave":
                Leave(p);
                p.Send("left");
                break;
            case "nick":
                p.nick = (string)m[1];
                if (room != null) Others(p, "nick", p.actor, p.nick);
                break;
            case "props":
                if (room == null) break;
                Peer t = room.players.Find(x => x.actor == (int)m[1]);
                if (t != null) t.props.Merge((Hashtable)m[2]);
                Others(p, m);
                break;
            case "room":
                if (room == null) break;
                room.visible = (bool)m[1];
                room.open = (bool)m[2];
                room.props.Merge((Hashtable)m[3]);
                Others(p, m);
                Push(room.lobby);
                break;
            case "ev":
                if (room == null) break;
                int target = (int)m[1];
                var ev = new object[] { "ev", p.actor, m[3] };
                int master = room.players.Min(x => x.actor);
                foreach (Peer o in room.players)
                {
                    if (target == 1 || (target == 0 && o != p) || (target == 2 && o.actor == master)) o.Send(ev);
                }
                if ((bool)m[2]) room.buffer.Add(new KeyValuePair<int, object[]>(p.actor, ev));
                break;
        }
    }

    void Enter(Peer p, SRoom room, object nick, object props, bool created)
    {
        p.lobby = null;
        p.room = room;
        p.actor = room.nextActor++;
        p.nick = (string)nick ?? "";
        p.props = (Hashtable)props ?? new Hashtable();
        room.players.Add(p);
        object[] list = room.players.Select(x => (object)new object[] { x.actor, x.nick, x.props }).ToArray();
        p.Send("joined", room.name, room.lobby, room.visible, room.open, room.max, room.props, p.actor, list, created);
        foreach (var b in room.buffer) p.Send(b.Value);
        Others(p, "enter", p.actor, p.nick, p.props);
        Push(room.lobby);
    }

    void Leave(Peer p)
    {
        SRoom room = p.room;
        if (room == null) return;
        p.room = null;
        room.players.Remove(p);
        room.buffer.RemoveAll(b => b.Key == p.actor);
        Others(p, room, "gone", p.actor);
        if (room.players.Count == 0) rooms.Remove(room);
        Push(room.lobby);
    }

    void Others(Peer p, params object[] msg) { Others(p, p.room, msg); }

    void Others(Peer p, SRoom room, params object[] msg)
    {
        foreach (Peer o in room.players)
        {
            if (o != p) o.Send(msg);
        }
    }

    void Push(string lobby)
    {
        object[] list = List(lobby);
        foreach (Peer o in peers)
        {
            if (o.lobby == lobby) o.Send("rooms", list);
        }
    }

    object[] List(string lobby)
    {
        return rooms.Where(x => x.lobby == lobby && x.visible).Select(x =>
        {
            var props = new Hashtable();
            foreach (var kv in x.props)
            {
                if (x.lobbyKeys == null || x.lobbyKeys.Contains(kv.Key)) props[kv.Key] = kv.Value;
            }
            return (object)new object[] { x.name, x.players.Count, x.max, x.open, props };
        }).ToArray();
    }
}
