// Stand-in for the network library's wire protocol (no network library here): length-prefixed
// messages of typed values, shared by the client and PhotonServer.
using System;
using System.IO;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

static class PhotonCodec
{
    public static void Send(Stream s, object[] msg)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(0);
        Write(w, msg);
        w.Flush();
        byte[] b = ms.ToArray();
        BitConverter.GetBytes(b.Length - 4).CopyTo(b, 0);
        lock (s) s.Write(b, 0, b.Length);
    }

    public static byte[] Receive(BinaryReader r)
    {
        int n = r.ReadInt32();
        byte[] b = r.ReadBytes(n);
        if (b.Length < n) throw new EndOfStreamException();
        return b;
    }

    public static object[] Decode(byte[] b, Func<int, PhotonPlayer> actor)
    {
        return (object[])Read(new BinaryReader(new MemoryStream(b)), actor);
    }

    /// <summary>
    /// Only int, float, bool, string, Vector3, Quaternion, PhotonPlayer, Hashtable and object[]
    /// values can be written in this stub, and any other type, such as a byte, short, long or
    /// double, throws an ArgumentException. The Photon protocol also carries those types and typed
    /// arrays.
    /// </summary>
    static void Write(BinaryWriter w, object v)
    {
        if (v == null) w.Write((byte)0);
        else if (v is int) { w.Write((byte)1); w.Write((int)v); }
        else if (v is float) { w.Write((byte)2); w.Write((float)v); }
        else if (v is bool) { w.Write((byte)3); w.Write((bool)v); }
        else if (v is string) { w.Write((byte)4); w.Write((string)v); }
        else if (v is Vector3) { var a = (Vector3)v; w.Write((byte)6); w.Write(a.x); w.Write(a.y); w.Write(a.z); }
        else if (v is Quaternion) { var q = (Quaternion)v; w.Write((byte)7); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
        else if (v is PhotonPlayer) { w.Write((byte)8); w.Write(((PhotonPlayer)v).ID); }
        else if (v is Hashtable)
        {
            var h = (Hashtable)v;
            w.Write((byte)9); w.Write(h.Count);
            foreach (var kv in h) { Write(w, kv.Key); Write(w, kv.Value); }
        }
        else if (v is object[])
        {
            var a = (object[])v;
            w.Write((byte)10); w.Write(a.Length);
            foreach (object o in a) Write(w, o);
        }
        else throw new ArgumentException("cannot send a value of type " + v.GetType());
    }

    static object Read(BinaryReader r, Func<int, PhotonPlayer> actor)
    {
        switch (r.ReadByte())
        {
            case 0: return null;
            case 1: return r.ReadInt32();
            case 2: return r.ReadSingle();
            case 3: return r.ReadBoolean();
            case 4: return r.ReadString();
            case 6: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 7: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 8: return actor(r.ReadInt32());
            case 9:
                var h = new Hashtable();
                for (int i = r.ReadInt32(); i > 0; i--) { object k = Read(r, actor); h[k] = Read(r, actor); }
                return h;
            case 10:
                var a = new object[r.ReadInt32()];
                for (int i = 0; i < a.Length; i++) a[i] = Read(r, actor);
                return a;
            default: throw new InvalidDataException("bad value tag");
        }
    }
}
