/*
 * Exercises the main menu end to end: reaching the lobby, the online version check, name entry and
 * consent, statistics and language, name validation, rank progress and translation fallback.
 * StartServed replaces the update server with a local HttpListener. The listener is started once
 * per process on a free loopback port and kept in static fields. Each call swaps only the static
 * json body the listener thread returns. Tests that read the log swap Host.Out for a StringWriter
 * and restore it in a finally block, so later tests write to the original writer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The profile's rank 3 with 60 points shows as RankPoints 0.50, i.e. 60 / 120, which follows
    /// the rank-up thresholds of 100 at rank 1 and 110 at rank 2 asserted in
    /// WinSessionRanksUpOnceAWinAndSaves.
    /// </summary>
    const string Profile = "{\"name\":\"Ann\",\"rank\":3,\"rank_points\":60,\"slender_wins\":2,\"student_wins\":5,\"victim\":7,\"doll\":4}";
    /// <summary>
    /// Created on the first StartServed call and reused by every later one; the listener thread is
    /// never stopped.
    /// </summary>
    static HttpListener web;
    /// <summary>
    /// Read by the listener thread on every request, so assigning it mid-test changes the next
    /// answer; null makes the version path answer 404.
    /// </summary>
    static string json;
    static int port;

    /// <summary>
    /// Restarts the harness with defaults, sets the body the version path returns, starts the
    /// listener if needed, then blocks until one WWW request through the redirected host has
    /// completed.
    /// </summary>
    static void StartServed(string body)
    {
        Harness.Start();
        json = body;
        if (web == null)
        {
            // Binding to port 0 makes the OS pick a free port, which is read back and released so
            // HttpListener can bind the same number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            web = new HttpListener();
            web.Prefixes.Add("http://127.0.0.1:" + port + "/");
            web.Start();
            new Thread(() =>
            {
                // Serves one request at a time, forever; IsBackground lets the test process exit
                // while this thread is blocked in GetContext.
                while (true)
                {
                    HttpListenerContext c = web.GetContext();
                    // Only this exact path gets the body; every other path, including the warm-up
                    // request below, gets 404 with an empty body.
                    string b = c.Request.Url.AbsolutePath == "/slender4/version.json" ? json : null;
                    c.Response.StatusCode = b == null ? 404 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes(b ?? "");
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }
        // Points updates.example at the listener's current port; this is set on every call, not
        // only when the listener is created.
        Environment.SetEnvironmentVariable("WWW_HOSTS", "updates.example=127.0.0.1:" + port);
        // The warm-up request is answered 404 and is only waited on, so the test starts after one
        // completed round trip.
        WWW warm = new WWW("https://updates.example/warm");
        while (!warm.isDone) Thread.Sleep(10);
    }

    /// <summary>
    /// Sleeping 10 ms before each check lets real time and game frames advance between polls.
    /// </summary>
    static void Paced(Func<bool> condition, string what)
    {
        Harness.Until(() => { Thread.Sleep(10); return condition(); }, 20, what);
    }

    [Fact]
    public void PreloaderGoesToTheMenuConnectedInTheLobby()
    {
        Harness.Start("en", p => File.WriteAllText(p, Profile));
        Harness.ToMenu();
        Assert.Equal("Custom", PhotonNetwork.lobby.Name);
        Assert.Equal("Ann", PhotonNetwork.player.NickName);
        Assert.True(OnlineManager.Instance.audio_source_ambient.isPlaying);
        Assert.Contains("text PlayerName: Ann", Harness.Screen());
    }

    [Fact]
    public void VersionCheckRetriesEveryFiveSecondsThenAsksToUpdate()
    {
        // The log is the only place the failed loads, the store link and the quit call are
        // visible.
        StringWriter log = new StringWriter();
        TextWriter old = Host.Out;
        Host.Out = log;
        try
        {
            // A null body makes the version file answer 404, so every check fails until json is
            // set.
            StartServed(null);
            Func<int> fails = () => Regex.Matches(log.ToString(), "Json Load failed").Count;
            Paced(() => fails() == 1, "first failure");
            float t = Time.time;
            Paced(() => fails() == 2, "retry");
            // The retry is measured on game time: about 5 s between failures, with slack up to 8
            // s.
            Assert.InRange(Time.time - t, 4.9f, 8f);
            string s = Harness.Screen();
            Assert.Contains("text Label_checking_version: Checking the version...", s);
            Assert.DoesNotContain("GoUpdate", s);
            // Version 1.1 is newer than the local one, since the theory below treats 1.0 as the
            // same version, so the next retry shows the update prompt instead of failing.
            json = "{\"version\":{\"version\":\"1.1\"}}";
            Paced(() => Harness.Screen().Contains("text Label_update_available: A new version is available"), "update text");
            s = Harness.Screen();
            Assert.Contains("button GoUpdate", s);
            Assert.DoesNotContain("Label_checking_version", s);
            Harness.Do("click GoUpdate");
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.hunt", log.ToString());
            Assert.Contains("Application.Quit", log.ToString());
            // Taking the update path never validates the version.
            Assert.False(OnlineManager.Instance.version_validated);
        }
        finally
        {
            Host.Out = old;
        }
    }

    /// <summary>
    /// The ru-RU cases check the version comparison where the culture's decimal separator is a
    /// comma, not the dot used in the JSON.
    /// </summary>
    [Theory]
    [InlineData("1.0", "en-US")]
    [InlineData("0.9", "ru-RU")]
    [InlineData("1.0", "ru-RU")]
    public void SameOrOlderVersionLetsPlayInAnyCulture(string online, string culture)
    {
        CultureInfo old = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        try
        {
            StartServed("{\"version\":{\"version\":\"" + online + "\"}}");
            Paced(() => OnlineManager.Instance.version_validated, "version validated");
            string s = Harness.Screen();
            Assert.DoesNotContain("Label_checking_version", s);
            Assert.DoesNotContain("GoUpdate", s);
        }
        finally
        {
            CultureInfo.CurrentCulture = old;
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NameIsCheckedSavedAndConsentAskedOnlyTheFirstTime(bool saved)
    {
        // With saved false there is no prefs file, so this is a first run; with true a name is
        // already saved.
        Harness.Start("en", p => { if (saved) File.WriteAllText(p, "{\"name\":\"Bob\"}"); });
        Harness.ToMenu();
        // Two characters fail CheckName, so Save stays hidden until a valid name is typed.
        Harness.Do("type NameInput ab");
        Assert.DoesNotContain("button Save", Harness.Screen());
        Harness.Do("type NameInput Alice");
        Assert.Contains("button Save", Harness.Screen());
        Harness.Do("click Save");
        string s = Harness.Screen();
        Assert.Contains("text PlayerName: Alice", s);
        Assert.Contains("text StatName: Alice", s);
        Assert.Equal("Alice", PhotonNetwork.player.NickName);
        Assert.Contains("\"name\": \"Alice\"", File.ReadAllText(Harness.Prefs));
        // Consent is asked and accepted only on a first run; with a saved profile neither the flag
        // nor "notification": 1 is written.
        Assert.Equal(!saved, SaveData.notification_accept);
        Assert.Equal(!saved, File.ReadAllText(Harness.Prefs).Contains("\"notification\": 1"));
    }

    [Theory]
    [InlineData("en", "Statistics", "Slenderman", "Wins 2", "Dolls 4", "logo_en")]
    [InlineData("ru", "Статистика", "Слендермен", "Побед 2", "Кукол 4", "logo_ru")]
    public void StatisticsMenuAndLabelsFollowProfileAndLanguage(string lang, string label, string header, string wins, string dolls, string logo)
    {
        Harness.Start(lang, p => File.WriteAllText(p, Profile));
        Harness.ToMenu();
        Host.Frame();
        string s = Harness.Screen();
        Assert.Contains("text Label_statistics: " + label, s);
        Assert.Contains("text StatName: Ann", s);
        Assert.Contains("text SlenderHeader: " + header, s);
        Assert.Contains("text SlenderWins: " + wins, s);
        Assert.Contains("text Dolls: " + dolls, s);
        Assert.Contains("text Rank: 3", s);
        // Fill 0.50 is 60 of the 120 points needed at rank 3.
        Assert.Contains("image RankPoints: 0.50", s);
        Assert.Equal(logo, GameObject.Find("Logo").GetComponent<Image>().sprite.name);
        // The menu animator appears only after MenuOpen and goes away again after MenuClose.
        Assert.DoesNotContain("animator Menu", s);
        Harness.Do("click MenuOpen");
        Assert.Contains("animator Menu: Open", Harness.Screen());
        Harness.Do("click MenuClose");
        Assert.DoesNotContain("animator Menu", Harness.Screen());
    }

    /// <summary>
    /// Length 3 is the minimum, and only the exact string "???" is rejected among these; "????"
    /// passes.
    /// </summary>
    [Theory]
    [InlineData("", false)]
    [InlineData("ab", false)]
    [InlineData("???", false)]
    [InlineData("abc", true)]
    [InlineData("????", true)]
    public void CheckNameWantsThreeCharactersButNotThePlaceholder(string name, bool valid)
    {
        Assert.Equal(valid, SaveData.CheckName(name));
    }

    [Fact]
    public void WinSessionRanksUpOnceAWinAndSaves()
    {
        Harness.Start();
        // At rank 1 a rank-up needs 100 points.
        SaveData.SetRank(1, 80);
        Assert.Equal(100, SaveData.GetRankUp());
        // 80 + 150 = 230, minus 100 gives rank 2 with 130 left. That is above rank 2's 110
        // threshold, yet the rank rises only once per win. The false argument counts a student
        // win.
        SaveData.WinSession(150, false);
        Assert.Equal(new[] { 2, 130, 110, 1, 0 }, new[] { SaveData.rank, SaveData.rank_points, SaveData.GetRankUp(), SaveData.student_wins, SaveData.slender_wins });
        // Without the flag a slender win is counted: 130 + 100 = 230, minus 110 gives rank 3 with
        // 120.
        SaveData.WinSession(100);
        Assert.Equal(new[] { 3, 120, 1 }, new[] { SaveData.rank, SaveData.rank_points, SaveData.slender_wins });
        Assert.Contains("\"rank\": 3", File.ReadAllText(Harness.Prefs));
    }

    [Fact]
    public void TranslationFallsBackToEnglishElseNamesTheError()
    {
        Harness.Start("ru");
        TranslationManager tm = TranslationManager.Instance;
        Assert.Equal("Меню", tm.GetTranslation("menu"));
        // A second TranslationManager that was never initialized answers with an error string
        // rather than a translation.
        Assert.Equal("Err:NotInitialized", new GameObject("Second").AddComponent<TranslationManager>().GetTranslation("menu"));
        // The replacement file has "a" only in English and "b" only in German, and no "menu" group
        // at all.
        tm.XmlFile = new TextAsset("<t><translationGroup param=\"a\"><translation language=\"English\">A</translation></translationGroup>"
            + "<translationGroup param=\"b\"><translation language=\"German\">B</translation></translationGroup></t>");
        tm.Initialize();
        // Under ru the English entry is used as the fallback; a German-only entry or a missing key
        // both give Err:NoTranslationFound.
        Assert.Equal("A", tm.GetTranslation("a"));
        Assert.Equal("Err:NoTranslationFound", tm.GetTranslation("b"));
        Assert.Equal("Err:NoTranslationFound", tm.GetTranslation("menu"));
    }
}
