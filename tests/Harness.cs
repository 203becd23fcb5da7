using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game in this process through the example's scenes, against a network server of its
/// own, and a second player as a child process of the example when a test needs one.
/// </summary>
public static class Harness
{
    static PhotonServer server;
    public static string Prefs;

    public static void Start(string lang = "en", Action<string> prefs = null)
    {
        if (server == null)
        {
            Scenes.Register();
            server = new PhotonServer(0);
            server.Start();
        }
        PhotonNetwork.ResetForTests();
        Host.Reset();
        SaveData.player_name = "";
        SaveData.rank = 1;
        SaveData.rank_points = SaveData.slender_wins = SaveData.student_wins = SaveData.dolls = SaveData.victims = 0;
        SaveData.notification_accept = false;
        Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        Environment.SetEnvironmentVariable("PLAYERPREFS", Prefs);
        Environment.SetEnvironmentVariable("LANG", lang);
        Environment.SetEnvironmentVariable("WWW_HOSTS", null);
        PhotonNetwork.ServerAddress = "127.0.0.1:" + server.Port;
        if (prefs != null) prefs(Prefs);
        Host.Load("preloader");
    }

    public static string Address { get { return "127.0.0.1:" + server.Port; } }

    /// <summary>Runs frames until the condition holds, failing after the given game seconds.</summary>
    public static void Until(Func<bool> condition, float seconds = 20, string what = "condition")
    {
        for (float t = 0; t < seconds; t += 1f / 30)
        {
            if (condition()) return;
            Host.Frame();
            Thread.Sleep(1);
        }
        Assert.True(condition(), what + " not reached; screen:\n" + UICommands.Screen());
    }

    public static string Screen() { return UICommands.Screen(); }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Host.Command(c);
    }

    public static void ToMenu()
    {
        Until(() => SceneManagerName() == "menu" && PhotonNetwork.insideLobby, 20, "menu with lobby");
    }

    /// <summary>A started round in this process: the hunter alone with a bot (menu Create, CreateRoom, lobby Play).</summary>
    public static void StartRound(string lang = "en")
    {
        Start(lang);
        ToMenu();
        PlayAlone();
    }

    /// <summary>From the menu: Create, CreateRoom, then Play in the lobby, until the round started.</summary>
    public static void PlayAlone()
    {
        Do("click Create", "click CreateRoom");
        Until(() => SceneManagerName() == "lobby", 20, "lobby");
        Host.Frame();
        Do("click Play");
        Until(() => GameManager.Instance != null && GameManager.Instance.GameStarted, 30, "round started");
    }

    /// <summary>A started round where this process is a victim; the returned second player made the room and hunts.</summary>
    public static Player2 StartRoundAsVictim(string lang = "en")
    {
        Start(lang);
        Player2 hunter = new Player2("Hunter2");
        hunter.Send("wait 3");
        hunter.Send("click Create");
        hunter.Send("click CreateRoom");
        ToMenu();
        hunter.Expect("GA: lobby custom");
        Do("click Connect", "type ConnectName Hunter2's game", "click Join");
        Until(() => { Thread.Sleep(30); return GameManager.Instance != null && GameManager.Instance.GameStarted && GameManager.Instance.Hunter.Anim != null; }, 30, "round started, hunter seen");
        return hunter;
    }

    public static string SceneManagerName() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
}

/// <summary>A second player: the example run as a child process, driven through its standard input.</summary>
public sealed class Player2 : IDisposable
{
    readonly Process process;
    readonly List<string> lines = new List<string>();

    public Player2(string name)
    {
        string prefs = Path.Combine(Path.GetTempPath(), "prefs2-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(prefs, "{\"name\":\"" + name + "\"}");
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        info.Environment["PHOTON_SERVER"] = Harness.Address;
        info.Environment["PLAYERPREFS"] = prefs;
        info.Environment["LANG"] = "en";
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public void Send(string command) { process.StandardInput.WriteLine(command); process.StandardInput.Flush(); }

    public string Output { get { lock (lines) return string.Join("\n", lines); } }

    /// <summary>Runs this process's frames, paced near real time, until the child printed the text.</summary>
    public void Expect(string text, float seconds = 30)
    {
        Harness.Until(() => { Thread.Sleep(30); return Output.Contains(text); }, seconds, "player 2 printing '" + text + "'; its output:\n" + Output + "\n");
    }

    public void Dispose()
    {
        try { if (!process.HasExited) process.Kill(); } catch (Exception) { }
        process.Dispose();
    }
}
