/*
 * Drives room creation, listing, joining and round start between this process and a second game
 * process, Player2. Player2 takes text commands through Send and is checked through Expect or its
 * Output. Creator scripts a second player that makes a room from its menu. BothPlay waits until
 * this process has loaded the scene named in the room's "scene" property and the other process
 * reports starting it. It then checks that a started room is closed and hidden. Each Player2 is
 * disposed by a using block at the end of its test.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class RoomTests
{
    /// <summary>
    /// Prefs callback that saves a name, which the default room name on the Create screen is built
    /// from.
    /// </summary>
    static void Bob(string prefs) { File.WriteAllText(prefs, "{\"name\":\"Bob\"}"); }

    /// <summary>
    /// Slower polling than the menu tests: 30 ms between checks.
    /// </summary>
    static void Paced(Func<bool> condition, string what)
    {
        Harness.Until(() => { Thread.Sleep(30); return condition(); }, 40, what);
    }

    /// <summary>
    /// Empty outside a room, so the callers can wait with Scene() != "".
    /// </summary>
    static string Scene() { return PhotonNetwork.room == null ? "" : PhotonNetwork.room.CustomProperties["scene"].ToString(); }

    /// <summary>This process reaches the room's game scene; the other player prints that it started it too.</summary>
    static void BothPlay(Player2 other, string role)
    {
        Paced(() => Scene() != "" && Harness.SceneManagerName() == Scene(), "room's scene loaded");
        // The role is the one the other process plays; the Expect line comes from its log.
        other.Expect("GA: start level " + Scene() + " as " + role);
        Assert.False(PhotonNetwork.room.IsOpen);
        Assert.False(PhotonNetwork.room.IsVisible);
    }

    /// <summary>A second player that creates a room from its menu.</summary>
    static Player2 Creator(string name, string room, bool hidden = false)
    {
        Player2 p = new Player2(name);
        // The wait gives the second process time to reach its menu before the clicks arrive.
        p.Send("wait 3");
        p.Send("click Create");
        p.Send("type RoomName " + room);
        // Private is toggled before CreateRoom, so the room never appears in the lobby list.
        if (hidden) p.Send("click Private");
        p.Send("click CreateRoom");
        return p;
    }

    [Fact]
    public void RoomListShowsOpenRoomsSortedByNameOnRefreshAndARowJoins()
    {
        Harness.Start();
        Harness.ToMenu();
        Host.Run(1.5f);
        using (Player2 z = Creator("Zoe", "Zed"), m = Creator("Max", "Mid"))
        {
            z.Expect("GA: lobby custom");
            m.Expect("GA: lobby custom");
            // The lobby data already holds both rooms, but the list on screen is filled only by
            // Refresh.
            Paced(() => PhotonNetwork.GetRoomList().Length == 2, "two rooms in the lobby");
            Assert.DoesNotContain("RoomRowName", Harness.Screen());
            Harness.Do("click Refresh");
            string s = Harness.Screen();
            // Mid is listed before Zed although Zed was created first, so rows are sorted by name;
            // each room shows one of two seats taken.
            int mid = s.IndexOf("text RoomRowName: Mid\ntext RoomRowPlayers: 1/2\n"), zed = s.IndexOf("text RoomRowName: Zed\ntext RoomRowPlayers: 1/2\n");
            Assert.True(mid >= 0 && zed > mid, s);
            // The #2 suffix picks the second row, which after sorting is Zed; joining fills its
            // second seat and starts the round with its creator as Hunter.
            Harness.Do("click Room(Clone)#2");
            BothPlay(z, "Hunter");
            Assert.Equal("Zed", PhotonNetwork.room.Name);
        }
    }

    [Fact]
    public void CreateChecksTheNameAndTheCreatorWaitsInTheLobbyAsHunterUntilFull()
    {
        Harness.Start("en", Bob);
        using (Player2 z = Creator("Zoe", "Zed"))
        {
            Harness.ToMenu();
            z.Expect("GA: lobby custom");
            Paced(() => PhotonNetwork.GetRoomList().Length == 1, "Zed in the lobby");
            Harness.Do("click Create");
            string s = Harness.Screen();
            // The name field is prefilled with the saved name followed by "'s game".
            Assert.Contains("input RoomName: Bob's game\n", s);
            Assert.Contains("button CreateRoom\n", s);
            // A too-short name and a name already used by a listed room both clear the field, show
            // the reason and hide CreateRoom.
            foreach (string[] c in new[] { new[] { "ab", "Invalid room name." }, new[] { "Zed", "The name is occupied." } })
            {
                Harness.Do("type RoomName " + c[0]);
                s = Harness.Screen();
                Assert.Contains("input RoomName: \n", s);
                Assert.Contains("text CreateMessage: " + c[1], s);
                Assert.DoesNotContain("button CreateRoom", s);
            }
            Harness.Do("type RoomName Mine", "click CreateRoom");
            // The creator waits in the lobby scene as master client, Hunter and not ready until
            // the room fills.
            Harness.Until(() => Harness.Screen().Contains("text RoomName: Mine\ntext PlayerList: Bob\nbutton Play"), 20, "lobby");
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Equal("Hunter", PhotonNetwork.player.CustomProperties["Role"]);
            Assert.Equal("False", PhotonNetwork.player.CustomProperties["Ready"]);
            // The second player leaves its own room and, after refreshing, joins the only listed
            // room.
            z.Send("click Exit");
            z.Send("wait 2");
            z.Send("click Refresh");
            z.Send("click Room(Clone)");
            // The player list joins names with a literal backslash-n in the screen dump, while a
            // real newline ends the line.
            Paced(() => Harness.Screen().Contains("text PlayerList: Bob\\nZoe\n"), "Zoe listed");
            // The joiner becomes a ready Victim, and no bots are added because every seat is taken
            // by a player.
            BothPlay(z, "Victim");
            Assert.Equal(0, OnlineManager.Instance.bot_count);
            PhotonPlayer zoe = PhotonNetwork.otherPlayers[0];
            Assert.Equal("Victim", zoe.CustomProperties["Role"]);
            Assert.Equal("True", zoe.CustomProperties["Ready"]);
        }
    }

    [Fact]
    public void FailedJoinsSayConnectionFailedAndThePasswordScreenJoins()
    {
        Harness.Start();
        using (Player2 z = Creator("Zoe", "Zed"))
        {
            Harness.ToMenu();
            // A too-short name is refused at once, before any request is made.
            Harness.Do("click Connect", "type ConnectName ab", "click Join");
            Assert.Contains("text ConnectMessage: Connection failed.", Harness.Screen());
            // A valid but unknown name shows no message at first; the failure appears only once
            // the refusal comes back.
            Harness.Do("type ConnectName Nope", "click Join");
            Assert.DoesNotContain("ConnectMessage", Harness.Screen());
            Harness.Until(() => Harness.Screen().Contains("text ConnectMessage: Connection failed."), 5, "refused join");
            z.Expect("GA: lobby custom");
            Paced(() => PhotonNetwork.GetRoomList().Length == 1, "Zed in the lobby");
            // Choosing the listed room through its password row opens the password screen; a wrong
            // password keeps it open with a message.
            Harness.Do("click ConnectBack", "click Refresh", "click RoomPassword", "type Password x", "click Enter");
            string s = Harness.Screen();
            Assert.Contains("text RoomHeader: Room: Zed\n", s);
            Assert.Contains("text PasswordMessage: Wrong password.\n", s);
            // An empty password enters this room, which was created without setting one.
            Harness.Do("type Password", "click Enter");
            BothPlay(z, "Hunter");
            Assert.Equal("Zed", PhotonNetwork.room.Name);
        }
    }

    [Fact]
    public void LobbyListsPlayersComingAndGoingAndPlayFillsEmptySeatsWithBots()
    {
        Harness.Start("en", Bob);
        Harness.ToMenu();
        Harness.Do("click Create", "click CreateRoom");
        Harness.Until(() => Harness.SceneManagerName() == "lobby", 20, "lobby");
        Host.Frame();
        // One seat more than the room has, so the second player's arrival does not start the round.
        UnityEngine.Object.FindObjectOfType<Lobby>().PlayersCount = 3;
        using (Player2 z = new Player2("Zoe"))
        {
            // The second player joins by name, prints its screen, leaves, refreshes the list and
            // prints the list.
            foreach (string c in new[] { "wait 3", "click Connect", "type ConnectName Bob's game", "click Join", "wait 2", "screen", "click Exit", "wait 2", "click Refresh", "screen" })
                z.Send(c);
            Paced(() => Harness.Screen().Contains("text PlayerList: Bob\\nZoe\n"), "Zoe listed");
            Paced(() => Harness.Screen().Contains("text PlayerList: Bob\n"), "Zoe gone");
            // Back in the list the room reads 1/2: the room's own capacity is unchanged by the
            // local PlayersCount of 3.
            z.Expect("text RoomRowName: Bob's game\ntext RoomRowPlayers: 1/2");
            string o = z.Output;
            Assert.Contains("text RoomName: Bob's game\ntext PlayerList: Bob\\nZoe\nbutton Exit", o);
            // Only the master client's screen offers Play.
            Assert.DoesNotContain("button Play", o);
            // With the count back at 2, starting alone fills the one empty seat with a bot.
            UnityEngine.Object.FindObjectOfType<Lobby>().PlayersCount = 2;
            Harness.Do("click Play");
            Paced(() => Harness.SceneManagerName() == Scene(), "room's scene loaded");
            Assert.Equal(1, OnlineManager.Instance.bot_count);
            Assert.False(PhotonNetwork.room.IsOpen);
            Assert.False(PhotonNetwork.room.IsVisible);
        }
    }

    [Fact]
    public void ARefusedCreateUnlocksTheMenuAndAPrivateRoomIsJoinedByName()
    {
        Harness.Start();
        using (Player2 z = Creator("Zoe", "Secret", true))
        {
            Harness.ToMenu();
            z.Expect("GA: lobby custom");
            Harness.Do("click Refresh");
            // The hidden room is never listed, even after a refresh.
            Assert.DoesNotContain("RoomRowName", Harness.Screen());
            // Creating a room with a name that is already taken is refused by the server.
            Harness.Do("click Create", "type RoomName Secret", "click CreateRoom");
            // The menu stays locked while the create request is pending, then unlocks in the menu
            // scene when it is refused.
            Assert.Contains("button MenuOpen (locked)", Harness.Screen());
            Harness.Until(() => !Harness.Screen().Contains("(locked)"), 5, "menu unlocked");
            Assert.Equal("menu", Harness.SceneManagerName());
            // A private room can still be joined by typing its exact name.
            Harness.Do("click RoomsOpen", "click Connect", "type ConnectName Secret", "click Join");
            BothPlay(z, "Hunter");
        }
    }
}
