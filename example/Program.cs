// Start of the example: registers the scenes, starts the network server with --server, plays from the preloader.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        PhotonServer server = null;
        if (Array.IndexOf(args, "--server") >= 0)
        {
            string s = Environment.GetEnvironmentVariable("PHOTON_SERVER");
            server = new PhotonServer(string.IsNullOrEmpty(s) ? 5055 : int.Parse(s.Substring(s.LastIndexOf(':') + 1)));
            server.Start();
        }
        Host.Interactive("preloader");
        if (server != null) server.Stop();
    }
}
