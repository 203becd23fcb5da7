// Stand-in for the network library's client (no network library here): talks to PhotonServer
// over loopback TCP; what arrives is handled on the main thread once a frame by PhotonRunner.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class PhotonNetwork
{
    class Conn
    {
        public TcpClient tcp;
        public Stream stream;
    }

    const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static Conn conn;
    static readonly ConcurrentQueue<KeyValuePair<Conn, byte[]>> inbox = new ConcurrentQueue<KeyValuePair<Conn, byte[]>>();
    internal static PhotonRunner runner;
    static bool ready, lostConnection;
    static RoomInfo[] roomList = new RoomInfo[0];
    static readonly Dictionary<int, PhotonPlayer> actors = new Dictionary<int, PhotonPlayer>();
    static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    static readonly List<KeyValuePair<int, GameObject>> spawned = new List<KeyValuePair<int, GameObject>>();
    static readonly List<object[]> pending = new List<object[]>();
    static int lastViewId;
    static float nextSerialize;

    public static string ServerAddress = Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "127.0.0.1:5055";
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1, true);
    public static Room room { get; private set; }
    public static TypedLobby lobby { get; private set; } = new TypedLobby();
    public static bool insideLobby { get; private set; }
    public static bool inRoom { get { return room != null; } }
    public static bool connected { get { return conn != null; } }
    public static bool connectedAndReady { get { return conn != null && ready; } }
    public static PhotonPlayer[] playerList { get { return players.ToArray(); } }
    public static PhotonPlayer[] otherPlayers { get { return players.Where(p => p != player).ToArray(); } }
    public static PhotonPlayer masterClient { get { return players.Count > 0 ? players[0] : null; } }
    public static bool isMasterClient { get { return room != null && masterClient == player; } }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        Runner();
        if (conn != null) return false;
        try
        {
            string[] a = ServerAddress.Split(':');
            var tcp = new TcpClient { NoDelay = true };
            tcp.Connect(a[0], int.Parse(a[1]));
            var c = new Conn { tcp = tcp, stream = tcp.GetStream() };
            conn = c;
            new Thread(() => Read(c)) { IsBackground = true }.Start();
            Send("hello", gameVersion);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Cannot connect to " + ServerAddress + ": " + e.Message);
            lostConnection = true;
            return false;
        }
    }

    public static void Disconnect()
    {
        if (conn == null) return;
        Drop();
        lostConnection = true;
    }

    /// <summary>
    /// ResetForTests is not a PhotonNetwork call of the library. It drops the connection without
    /// raising OnDisconnectedFromPhoton, empties the inbox, and gives a fresh local player and
    /// default lobby.
    /// </summary>
    public static void ResetForTests()
    {
        Drop();
        lostConnection = false;
        KeyValuePair<Conn, byte[]> e;
        while (inbox.TryDequeue(out e)) { }
        player = new PhotonPlayer(-1, true);
        lobby = new TypedLobby();
        nextSerialize = 0;
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!Runner()) return false;
        lobby = typedLobby ?? new TypedLobby();
        Send("joinlobby", Key(lobby));
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!insideLobby) return false;
        insideLobby = false;
        roomList = new RoomInfo[0];
        Send("leavelobby");
        return true;
    }

    public static RoomInfo[] GetRoomList()
    {
        return roomList;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!Runner() || room != null) return false;
        RoomOptions o = roomOptions ?? new RoomOptions();
        string[] keys = o.CustomRoomPropertiesForLobby;
        Send("create", roomName ?? Guid.NewGuid().ToString(), Key(typedLobby ?? lobby), o.IsVisible, o.IsOpen, o.MaxPlayers,
            o.CustomRoomProperties, keys == null ? null : keys.Cast<object>().ToArray(), player.NickName, player.CustomProperties);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!Runner() || room != null) return false;
        Send("join", roomName, player.NickName, player.CustomProperties);
        return true;
    }

    public static bool LeaveRoom()
    {
        if (room == null) return false;
        Send("leave");
        Clean();
        return true;
    }

    /// <summary>
    /// The group argument is ignored in this stub. In PUN it sets the interest group of the new
    /// object's views.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        GameObject t = Resources.Load<GameObject>(prefabName);
        if (room == null || t == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + "): " + (t == null ? "no such prefab" : "not in a room"));
            return null;
        }
        object[] ids = new object[t.GetComponentsInChildren<PhotonView>(true).Length];
        for (int i = 0; i < ids.Length; i++)
        {
            lastViewId = lastViewId % 999 + 1;
            ids[i] = player.ID * 1000 + lastViewId;
        }
        Send("ev", 0, true, new object[] { "i", prefabName, position, rotation, ids });
        return Spawn(prefabName, position, rotation, ids, player.ID);
    }

    internal static PhotonPlayer Actor(int id)
    {
        PhotonPlayer p;
        if (!actors.TryGetValue(id, out p)) actors[id] = p = new PhotonPlayer(id, false);
        return p;
    }

    internal static void Send(params object[] msg)
    {
        Conn c = conn;
        if (c == null) return;
        try { PhotonCodec.Send(c.stream, msg); }
        catch (ArgumentException e) { Debug.LogError(e.Message); }
        catch (Exception) { }
    }

    internal static void Rpc(PhotonView view, string method, PhotonTargets target, object[] args)
    {
        args = args ?? new object[0];
        bool toMaster = target == PhotonTargets.MasterClient;
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (toMaster && (isMasterClient || room == null)))
        {
            if (!Call(view, method, args, player)) Debug.LogError("No [PunRPC] method " + method + " on " + view.name);
        }
        if (room == null || (toMaster && isMasterClient)) return;
        if (view.viewID <= 0)
        {
            Debug.LogWarning("RPC " + method + " on " + view.name + ", a PhotonView without a viewID: not sent");
            return;
        }
        bool buffered = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered;
        Send("ev", toMaster ? 2 : 0, buffered, new object[] { "r", view.viewID, method, args });
    }

    static bool Runner()
    {
        if (runner == null)
        {
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<PhotonRunner>();
        }
        return conn != null;
    }

    static string Key(TypedLobby l)
    {
        return (int)l.Type + ":" + l.Name;
    }

    static void Read(Conn c)
    {
        try
        {
            var r = new BinaryReader(c.stream);
            while (true) inbox.Enqueue(new KeyValuePair<Conn, byte[]>(c, PhotonCodec.Receive(r)));
        }
        catch (Exception) { }
        inbox.Enqueue(new KeyValuePair<Conn, byte[]>(c, null));
    }

    static void Drop()
    {
        if (conn != null) conn.tcp.Close();
        conn = null;
        ready = false;
        insideLobby = false;
        roomList = new RoomInfo[0];
        Clean();
    }

    static void Clean()
    {
        foreach (var s in spawned)
        {
            if (s.Value != null) UnityEngine.Object.Destroy(s.Value);
        }
        spawned.Clear();
        room = null;
        players.Clear();
        actors.Clear();
        pending.Clear();
        player.ID = -1;
    }

    internal static void Pump()
    {
        if (lostConnection)
        {
            lostConnection = false;
            Host.Broadcast("OnDisconnectedFromPhoton", null);
        }
        KeyValuePair<Conn, byte[]> e;
        while (conn != null && inbox.TryDequeue(out e))
        {
            if (e.Key != conn) continue;
            if (e.Value == null)
            {
                Drop();
                Host.Broadcast("OnDisconnectedFromPhoton", null);
                break;
            }
            object[] m = PhotonCodec.Decode(e.Value, Actor);
            Handle(m);
            if ((string)m[0] == "joined") break;
        }
        Retry();
        SendViews();
    }

    static void Handle(object[] m)
    {
        string op = (string)m[0];
        switch (op)
        {
            case "master":
                ready = true;
                Host.Broadcast("OnConnectedToMaster", null);
                return;
            case "lobby":
                insideLobby = true;
                Rooms((object[])m[1]);
                Host.Broadcast("OnJoinedLobby", null);
                Host.Broadcast("OnReceivedRoomListUpdate", null);
                return;
            case "rooms":
                if (!insideLobby) return;
                Rooms((object[])m[1]);
                Host.Broadcast("OnReceivedRoomListUpdate", null);
                return;
            case "leftlobby":
                Host.Broadcast("OnLeftLobby", null);
                return;
            case "createfail":
            case "joinfail":
                Host.Broadcast(op == "joinfail" ? "OnPhotonJoinRoomFailed" : "OnPhotonCreateRoomFailed", new object[] { (short)(int)m[1], m[2] });
                return;
            case "joined":
                Joined(m);
                return;
            case "left":
                Host.Broadcast("OnLeftRoom", null);
                Host.Broadcast("OnConnectedToMaster", null);
                return;
        }
        if (room == null) return;
        switch (op)
        {
            case "enter":
                PhotonPlayer p = Actor((int)m[1]);
                p.nick = (string)m[2];
                p.CustomProperties = (Hashtable)m[3];
                players.Add(p);
                room.count = players.Count;
                Host.Broadcast("OnPhotonPlayerConnected", p);
                break;
            case "gone":
                Gone(Actor((int)m[1]));
                break;
            case "nick":
                Actor((int)m[1]).nick = (string)m[2];
                break;
            case "props":
                Actor((int)m[1]).CustomProperties.Merge((Hashtable)m[2]);
                break;
            case "room":
                room.visible = (bool)m[1];
                room.open = (bool)m[2];
                room.props.Merge((Hashtable)m[3]);
                break;
            case "ev":
                Event(Actor((int)m[1]), (object[])m[2]);
                break;
        }
    }

    static void Rooms(object[] list)
    {
        roomList = list.Select(x =>
        {
            object[] r = (object[])x;
            return new RoomInfo { name = (string)r[0], count = (int)r[1], max = (int)r[2], open = (bool)r[3], visible = true, props = (Hashtable)r[4] };
        }).ToArray();
    }

    static void Joined(object[] m)
    {
        Clean();
        player.ID = (int)m[7];
        actors[player.ID] = player;
        foreach (object[] x in (object[])m[8])
        {
            PhotonPlayer p = Actor((int)x[0]);
            if (p != player)
            {
                p.nick = (string)x[1];
                p.CustomProperties = (Hashtable)x[2];
            }
            players.Add(p);
        }
        players.Sort((a, b) => a.ID.CompareTo(b.ID));
        room = new Room { name = (string)m[1], visible = (bool)m[3], open = (bool)m[4], max = (int)m[5], props = (Hashtable)m[6], count = players.Count };
        string[] key = ((string)m[2]).Split(new[] { ':' }, 2);
        lobby = new TypedLobby(key[1], (LobbyType)int.Parse(key[0]));
        insideLobby = false;
        lastViewId = 0;
        if ((bool)m[9]) Host.Broadcast("OnCreatedRoom", null);
        Host.Broadcast("OnJoinedRoom", null);
    }

    static void Gone(PhotonPlayer p)
    {
        PhotonPlayer master = masterClient;
        players.Remove(p);
        room.count = players.Count;
        foreach (var s in spawned.Where(s => s.Key == p.ID).ToArray())
        {
            if (s.Value != null) UnityEngine.Object.Destroy(s.Value);
            spawned.Remove(s);
        }
        Host.Broadcast("OnPhotonPlayerDisconnected", p);
        if (masterClient != master && masterClient != null) Host.Broadcast("OnMasterClientSwitched", masterClient);
    }

    static void Event(PhotonPlayer sender, object[] ev)
    {
        switch ((string)ev[0])
        {
            case "i":
                Spawn((string)ev[1], (Vector3)ev[2], (Quaternion)ev[3], (object[])ev[4], sender.ID);
                break;
            case "r":
                var rpc = new object[] { sender, ev[1], ev[2], ev[3] };
                if (Deliver(rpc) == 1) break;
                // An RPC that finds no view, or no matching [PunRPC] method on its view, is kept
                // in pending. Retry then tries it again each frame, in arrival order and behind
                // any earlier RPC for the same view, until it runs or the room is left. PUN
                // instead logs that the view does not exist and drops the RPC.
                pending.Add(rpc);
                if (Find((int)ev[1]) != null) Debug.LogWarning("RPC " + ev[2] + " for view " + ev[1] + ": no [PunRPC] method there yet");
                break;
            case "s":
                PhotonView v = Find((int)ev[1]);
                if (v != null && !v.isMine) Serialize(v, new PhotonStream(false, (object[])ev[2]), sender);
                break;
        }
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] ids, int owner)
    {
        GameObject t = Resources.Load<GameObject>(prefabName);
        if (t == null)
        {
            Debug.LogError("PhotonNetwork: no prefab " + prefabName);
            return null;
        }
        PhotonView[] views = t.GetComponentsInChildren<PhotonView>(true);
        int[] old = views.Select(v => v.viewID).ToArray();
        for (int i = 0; i < views.Length && i < ids.Length; i++)
        {
            views[i].viewID = (int)ids[i];
            views[i].ownerId = owner;
        }
        GameObject go;
        try
        {
            go = (GameObject)UnityEngine.Object.Instantiate(t, position, rotation);
        }
        finally
        {
            for (int i = 0; i < views.Length; i++)
            {
                views[i].viewID = old[i];
                views[i].ownerId = 0;
            }
        }
        views = go.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < views.Length && i < ids.Length; i++)
        {
            views[i].viewID = (int)ids[i];
            views[i].ownerId = owner;
        }
        spawned.Add(new KeyValuePair<int, GameObject>(owner, go));
        return go;
    }

    static PhotonView Find(int id)
    {
        foreach (PhotonView v in Host.Live<PhotonView>())
        {
            if (v != null && v.viewID == id) return v;
        }
        return null;
    }

    static int Deliver(object[] rpc)
    {
        PhotonView v = Find((int)rpc[1]);
        if (v == null) return 0;
        return Call(v, (string)rpc[2], (object[])rpc[3], (PhotonPlayer)rpc[0]) ? 1 : 2;
    }

    static void Retry()
    {
        if (pending.Count == 0) return;
        object[][] list = pending.ToArray();
        pending.Clear();
        var blocked = new HashSet<int>();
        foreach (object[] rpc in list)
        {
            if (room == null) return;
            int done = blocked.Contains((int)rpc[1]) ? 0 : Deliver(rpc);
            if (done == 1) continue;
            if (done == 0) blocked.Add((int)rpc[1]);
            pending.Add(rpc);
        }
    }

    static bool Call(PhotonView view, string method, object[] args, PhotonPlayer sender)
    {
        bool found = false;
        foreach (var b in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            foreach (MethodInfo mi in b.GetType().GetMethods(Methods))
            {
                if (mi.Name != method || !mi.IsDefined(typeof(PunRPC), true)) continue;
                ParameterInfo[] ps = mi.GetParameters();
                object[] a = args;
                if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo))
                {
                    a = args.Concat(new object[] { new PhotonMessageInfo(sender, view) }).ToArray();
                }
                else if (ps.Length != args.Length) continue;
                found = true;
                Invoke(mi, b, a);
                break;
            }
        }
        return found;
    }

    static void Invoke(MethodInfo mi, object target, object[] args)
    {
        try
        {
            mi.Invoke(target, args);
        }
        catch (Exception e)
        {
            Debug.LogError((e is TargetInvocationException ? e.InnerException : e).ToString());
        }
    }

    /// <summary>
    /// Every MonoBehaviour on the view's object that has OnPhotonSerializeView(PhotonStream,
    /// PhotonMessageInfo) is called, in component order. PUN calls only the components in the
    /// view's observed list.
    /// </summary>
    static void Serialize(PhotonView view, PhotonStream stream, PhotonPlayer sender)
    {
        var types = new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) };
        var info = new PhotonMessageInfo(sender, view);
        foreach (var b in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo mi = b.GetType().GetMethod("OnPhotonSerializeView", Methods, null, types, null);
            if (mi != null) Invoke(mi, b, new object[] { stream, info });
        }
    }

    static void SendViews()
    {
        if (nextSerialize > Time.time + 1) nextSerialize = 0;
        if (room == null || players.Count < 2 || Time.time < nextSerialize) return;
        nextSerialize = Time.time + 0.1f;
        foreach (PhotonView v in Host.Live<PhotonView>().ToArray())
        {
            if (v == null || v.viewID <= 0 || !v.isMine || !v.gameObject.activeInHierarchy) continue;
            var s = new PhotonStream(true, null);
            Serialize(v, s, player);
            if (s.items.Count > 0) Send("ev", 0, false, new object[] { "s", v.viewID, s.items.ToArray() });
        }
    }
}

class PhotonRunner : UnityEngine.MonoBehaviour
{
    void Update()
    {
        PhotonNetwork.Pump();
    }

    void OnDestroy()
    {
        if (PhotonNetwork.runner == this) PhotonNetwork.runner = null;
    }
}
