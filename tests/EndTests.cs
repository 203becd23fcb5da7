/*
 * End-of-round tests. Most start a round alone with a bot through Harness. They end it by catching
 * the bot, by killing the hunter or by having a second player's hunter leave, then let game time
 * pass with wait commands. The outcome is read from the screen dump, from SaveData and from the
 * saved prefs file, and the tests follow the exit back to the menu and into a second round. The
 * result-text test instead calls the private result code directly through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class EndTests
{
    /// <summary>
    /// These flags reach private instance members: timer, text_out, level_start and victim_count,
    /// and the non-public PhotonPlayer constructor.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static GameManager Gm { get { return GameManager.Instance; } }

    /// <summary>
    /// The rounds here hold one bot, so the first live BotVictim is the one to catch. A 100-point
    /// hit, credited to the owner of that victim's own photon view, counts as the catch.
    /// </summary>
    static void CatchBot()
    {
        Victim v = Host.Live<BotVictim>()[0].phantom.victim;
        v.HitVictim(100, v.photonView.owner);
    }

    /// <summary>
    /// Five hits, one for each life a new hunter starts with; HunterTests sees HP 4 after one loss
    /// and 0 after five.
    /// </summary>
    static void KillHunter()
    {
        for (int i = 0; i < 5; i++) Gm.Hunter.HitHunter();
    }

    /// <summary>
    /// Each frame also sleeps 30 ms of real time, because a second process must act between frames.
    /// The 30 game seconds at 1/30 s per frame come to 900 frames, about 28 s of real time.
    /// </summary>
    static void Slow(Func<bool> condition, string what)
    {
        Harness.Until(() => { Thread.Sleep(30); return condition(); }, 30, what);
    }

    /// <summary>
    /// The bot is caught first, so the round is already won. Killing the hunter a second later must
    /// not change the result to a loss.
    /// </summary>
    [Fact]
    public void FirstResultStandsWithTimeCatchesAndEndSound()
    {
        Harness.StartRound();
        CatchBot();
        Harness.Do("wait 1");
        KillHunter();
        Harness.Do("wait 2.2");
        // About 3.2 s after the catch, the end clip must be loaded into the player's JumpAS source
        // and playing.
        Assert.Same(Gm.EndGameClip, Player.Instance.JumpAS.clip);
        Assert.True(Player.Instance.JumpAS.isPlaying);
        Harness.Do("wait 1.5");
        string s = Harness.Screen();
        // Screen writes newlines in text as a backslash followed by n, so the pattern's \\n
        // matches those two characters. \d+ allows any elapsed time.
        Assert.Matches(@"text VictoryText: Time: \d+s \\nVictims catched: 1", s);
        Assert.Contains("text VictoryTitle: Victory!", s);
        Assert.DoesNotContain("You lose", s);
        Assert.Equal(1, SaveData.slender_wins);
    }

    /// <summary>
    /// With rank 1 and 30 points, the 83 points earned leave rank 2 with 13 points. This must show
    /// in the rank-up panel, in SaveData, in the prefs JSON and later in the menu statistics.
    /// </summary>
    [Fact]
    public void VictoryRanksUpSavesAndTheStatisticsShowIt()
    {
        Harness.StartRound();
        SaveData.SetRank(1, 30);
        CatchBot();
        Harness.Do("wait 3.1");
        string s = Harness.Screen();
        Assert.Contains("text RankUpRank: 1", s);
        Assert.Contains("text RankUpEarned: + 83", s);
        Assert.Contains("image RankUpPoints: 0.30", s);
        Harness.Do("wait 3");
        s = Harness.Screen();
        Assert.Contains("text RankUpRank: 2", s);
        Assert.Contains("image RankUpPoints: 0.00", s);
        Assert.Equal(new[] { 2, 13, 1, 1, 0 }, new[] { SaveData.rank, SaveData.rank_points, SaveData.slender_wins, SaveData.victims, SaveData.student_wins });
        string saved = File.ReadAllText(Harness.Prefs);
        Assert.Contains("\"rank_points\": 13", saved);
        Assert.Contains("\"slender_wins\": 1", saved);
        // The menu statistics are read only after ToMenu has reached the menu with a lobby.
        Harness.Do("click ExitWin");
        Harness.ToMenu();
        s = Harness.Screen();
        Assert.Contains("text SlenderWins: Wins 1", s);
        Assert.Contains("text Victims: Victims 1", s);
        Assert.Contains("text Rank: 2", s);
        Assert.Contains("image RankPoints: 0.12", s);
    }

    /// <summary>
    /// The GA level-time line must appear only when the menu is reached, not at the exit click. A
    /// second round must then find fresh GameManager and CanvasElements singletons.
    /// </summary>
    [Fact]
    public void ExitGoesToTheMenuAndASecondRoundPlays()
    {
        Harness.StartRound();
        Harness.Do("wait 0.5");
        GameManager first = Gm;
        StringWriter log = new StringWriter();
        Host.Out = log;
        try
        {
            KillHunter();
            Harness.Do("wait 3.1");
            Assert.Contains("text LoseTitle: You lose", Harness.Screen());
            Harness.Do("click ExitLose");
            Assert.True(first.exit_lose.block.activeSelf);
            Assert.DoesNotContain("GA: level time", log.ToString());
            Harness.ToMenu();
            Assert.Contains("GA: level time", log.ToString());
            Assert.Null(PhotonNetwork.room);
            Harness.PlayAlone();
            // This uses UnityEngine.Object's ==, which is true for a destroyed object. The
            // reference is not null, so Assert.Null would fail.
            Assert.True(first == null);
            Assert.Same(Gm, UnityEngine.Object.FindObjectOfType<GameManager>());
            Assert.Same(CanvasElements.Instance, UnityEngine.Object.FindObjectOfType<CanvasElements>());
            CatchBot();
            Harness.Do("wait 3.1");
            Assert.Contains("Victims catched: 1", Harness.Screen());
            Assert.Equal(1, SaveData.slender_wins);
        }
        finally
        {
            // Restoring the console in finally keeps later tests from writing into this
            // StringWriter when an assert fails.
            Host.Out = Console.Out;
        }
    }

    /// <summary>
    /// The second player process creates the room and hunts, and this process is a victim. The loss
    /// of another victim must not end the round, but the hunter leaving must.
    /// </summary>
    [Fact]
    public void HunterLeavingGivesVictimsTheRoundAndALostConnectionGoesToTheMenu()
    {
        using (Player2 hunter = Harness.StartRoundAsVictim())
        {
            // This builds a player with actor number 99 and the Victim role through the non-public
            // constructor, and announces it as disconnected.
            var other = (PhotonPlayer)Activator.CreateInstance(typeof(PhotonPlayer), Any, null, new object[] { 99, false }, null);
            other.CustomProperties["Role"] = "Victim";
            Host.Broadcast("OnPhotonPlayerDisconnected", other);
            Harness.Do("wait 4");
            Assert.False(Gm.GameEnd);
            Assert.False(Gm.Victim.Dead);
            hunter.Send("click ExitOpen");
            hunter.Send("click Leave");
            Slow(() => Gm.GameEnd, "victory");
            string s = Harness.Screen();
            Assert.Matches(@"text VictoryText: Time: \d+s \\nCollected dolls: 0", s);
            Assert.DoesNotContain("You lose", s);
            Assert.False(Gm.Victim.Dead);
            Assert.Equal(new[] { 1, 50 }, new[] { SaveData.student_wins, SaveData.rank_points });
            hunter.Send("wait 3");
            hunter.Send("click Create");
            hunter.Send("click CreateRoom");
            Harness.Do("click ExitWin");
            Harness.ToMenu();
            // The hunter process has made a new room, and listing it needs real time. The test
            // refreshes on each try until the row shows, then joins by clicking the row.
            Slow(() => { Harness.Do("click Refresh"); return Harness.Screen().Contains("text RoomRowName: Hunter2's game"); }, "room listed");
            Harness.Do("click Room(Clone)");
            Slow(() => Gm != null && Gm.GameStarted, "second round");
            PhotonNetwork.Disconnect();
            // Disconnecting mid-round must bring this process back to the menu within 5 game
            // seconds.
            Harness.Until(() => Harness.SceneManagerName() == "menu", 5, "menu");
        }
    }

    [Fact]
    public void ResultTextAndRankPointsFollowTheRules()
    {
        Harness.StartRound();
        GameManager gm = Gm;
        FieldInfo timer = typeof(GameManager).GetField("timer", Any);
        MethodInfo text = typeof(GameManager).GetMethod("text_out", Any);
        FieldInfo start = typeof(GAManager).GetField("level_start", Any);
        // This sets the role, the doll count, the private timer and GAManager's level_start to t
        // seconds ago, so either clock reads t. It then calls the private text_out.
        Func<bool, float, int, string> result = (hunter, t, n) =>
        {
            gm.PlayerIsHunter = hunter;
            gm.CollectedDoll = n;
            timer.SetValue(gm, t);
            start.SetValue(GAManager.instance, Time.time - t);
            return (string)text.Invoke(gm, null);
        };
        // Seconds are cut, not rounded: 125.7 gives 2m 5s and 59.9 gives 59s. Below 60 s the
        // minutes part is left out.
        Assert.Equal("Time: 2m 5s \nVictims catched: 0", result(true, 125.7f, 0));
        Assert.Equal("Time: 59s \nCollected dolls: 3", result(false, 59.9f, 3));
        Assert.Equal("Time: 1m 0s \nCollected dolls: 0", result(false, 60f, 0));
        Environment.SetEnvironmentVariable("LANG", "ru");
        Assert.Equal("Время: 10m 0s \nЖертв поймано: 0", result(true, 600f, 0));
        Assert.Equal("Время: 1s \nКукол собрано: 2", result(false, 1.5f, 2));
        // Each row holds a role (0 for hunter), a count (victims for the hunter, dolls for a
        // victim), the seconds played and the expected points earned.
        int[,] cases = { { 0, 3, 100, 150 }, { 0, 2, 241, 91 }, { 1, 5, 299, 101 }, { 0, 0, 301, -50 }, { 1, 1, 419, -79 } };
        for (int i = 0; i < cases.GetLength(0); i++)
        {
            result(cases[i, 0] == 0, cases[i, 2], cases[i, 1]);
            if (gm.PlayerIsHunter) typeof(Hunter).GetField("victim_count", Any).SetValue(gm.Hunter, cases[i, 1]);
            gm.RankUp();
            Assert.Equal("+ " + cases[i, 3], gm.RankUpAnimation.Earned.text);
        }
        // Only RankUp adds to the totals. The hunter rows add 3 + 2 + 0 = 5 victims and the victim
        // rows add 5 + 1 = 6 dolls.
        Assert.Equal(new[] { 5, 6 }, new[] { SaveData.victims, SaveData.dolls });
    }
}
