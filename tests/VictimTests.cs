/*
 * Plays rounds as a victim, or once as a hunter, and checks health drain and death, chest markers,
 * chest opening, dolls, aid, timed pickups and hits. Put teleports the local player and runs 0.2 s
 * so triggers and markers update. Chests waits until the 5 chest detectors exist. Face places the
 * player at a set distance from the first unopened chest, on the chest's side facing the origin,
 * looking at it, optionally turned by some degrees. Open uses Face at 8 units, taps the marker and
 * waits long enough for the chest to open and show its items. Buffs finds the scene's
 * BuffContainer on each use.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class VictimTests
{
    const string Marker = "button ChestMarker(Clone)";

    static void Put(Vector3 at, float yaw)
    {
        // The fixed height 2.25 is half the 4.5 standing collider height.
        Player.Instance.transform.position = new Vector3(at.x, 2.25f, at.z);
        Player.Instance.transform.rotation = Quaternion.Euler(0, yaw, 0);
        Host.Run(0.2f);
    }

    static System.Collections.Generic.List<ChestDetection> Chests()
    {
        Harness.Until(() => { Thread.Sleep(5); return Host.Live<ChestDetection>().Count == 5; }, 30, "chests");
        return Host.Live<ChestDetection>();
    }

    static ChestDetection Face(float distance, float turn = 0)
    {
        ChestDetection c = Chests().First(x => !x.activated);
        // o is the horizontal direction from the origin to the chest; stepping back along it and
        // turning to Atan2(o.x, o.z) degrees faces the chest. For a chest at z 20 and distance 8
        // the player stands at z 12 with yaw 0.
        Vector3 p = c.transform.position, o = new Vector3(p.x, 0, p.z).normalized;
        Put(p - o * distance, Mathf.Atan2(o.x, o.z) * Mathf.Rad2Deg + turn);
        return c;
    }

    static ChestDetection Open()
    {
        ChestDetection c = Face(8);
        // The first wait covers the 5 s unlock; the second covers the delay before the item
        // markers appear.
        Harness.Do("click ChestMarker(Clone)", "wait 4.2", "wait 5.2");
        return c;
    }

    static BuffContainer Buffs { get { return Object.FindObjectOfType<BuffContainer>(); } }

    /// <summary>
    /// Added to the victim object to count GetHit RPCs it receives.
    /// </summary>
    class HitCount : MonoBehaviour
    {
        public int count;

        [PunRPC]
        public void GetHit(float damage, PhotonPlayer player) { count++; }
    }

    [Fact]
    public void HealthDrainsOrRegeneratesAndAtZeroTheVictimDiesAndLoses()
    {
        using (Player2 hunter = Harness.StartRoundAsVictim())
        {
            Player me = Player.Instance;
            Victim v = GameManager.Instance.Victim;
            float hp = me.Hp;
            // Health drains 3 points every 5 s without regeneration.
            Host.Run(5);
            Assert.InRange(me.Hp, hp - 3.05f, hp - 2.95f);
            // The bar shows Hp / 100 with two decimals, formatted with the invariant culture.
            Assert.Contains("image VictimHpBar: " + (me.Hp / 100).ToString("F2", System.Globalization.CultureInfo.InvariantCulture), Harness.Screen());
            Buffs.Activate(BuffList.Regen);
            hp = me.Hp = 50;
            Host.Run(5);
            // With regeneration the net change is +6 over 5 s.
            Assert.InRange(me.Hp, hp + 5.9f, hp + 6.1f);
            v.Regen = false;
            HitCount hits = v.gameObject.AddComponent<HitCount>();
            // The drain takes 0.1 Hp to zero within half a second, which sends exactly one GetHit
            // and plays the death sound.
            me.Hp = 0.1f;
            Host.Run(0.5f);
            Assert.Equal(1, hits.count);
            Assert.True(v.Dead && v.phantom.audio_source.isPlaying);
            Assert.Equal("death", v.phantom.audio_source.clip.name);
            Assert.DoesNotContain("You lose", Harness.Screen());
            // The lose screen appears only a few seconds after death, and the hunter's count then
            // reads 1 / 1.
            Host.Run(3);
            Assert.Contains("text LoseTitle: You lose", Harness.Screen());
            hunter.Send("wait 1");
            hunter.Send("screen");
            hunter.Expect("text VictimCount: 1 / 1");
        }
    }

    [Fact]
    public void ChestMarkerShowsInRangeAndSightAndTheMapArrowsEveryChestAhead()
    {
        using (Harness.StartRoundAsVictim())
        {
            Put(Vector3.zero, 0);
            // The chest with the largest z is approached from 10 units south while facing north.
            Vector3 n = Chests().OrderBy(x => x.transform.position.z).Last().transform.position;
            Put(n - Vector3.forward * 10, 0);
            Assert.Contains(Marker, Harness.Screen());
            // At 25 units the chest is out of marker range.
            Face(25);
            Assert.DoesNotContain(Marker, Harness.Screen());
            ChestDetection c = Face(10);
            BoxCollider wall = new GameObject("Block").AddComponent<BoxCollider>();
            // A 3 by 20 by 3 box halfway between player and chest blocks the line of sight, which
            // hides the marker.
            wall.transform.position = Vector3.Lerp(c.transform.position, Player.Instance.transform.position, 0.5f);
            wall.size = new Vector3(3, 20, 3);
            Host.Frame();
            Assert.DoesNotContain(Marker, Harness.Screen());
            Object.Destroy(wall.gameObject);
            Buffs.Activate(BuffList.Map);
            Put(Vector3.zero, 0);
            // With the map buff, standing at the origin facing north marks every chest ahead, z
            // above 1, however far.
            int ahead = Host.Live<ChestDetection>().Count(x => x.transform.position.z > 1);
            Assert.Equal(ahead, Harness.Screen().Split(Marker).Length - 1);
            ChestDetection far = Face(25);
            // A chest out of range keeps its map arrow, tinted with the chest's colour, but hides
            // its icon.
            Assert.False(far.button.ChestIcon.enabled);
            for (int i = 1; i <= 5; i++) Harness.Do("click ChestMarker(Clone)#" + i);
            Host.Frame();
            // Tapping every marker does not start the out-of-range chest's sound.
            Assert.False(far.source.isPlaying);
            Assert.Equal(far.color, far.button.Arrow.color);
            Face(10);
            // Back in range the icon returns and the arrow turns white.
            Assert.True(far.button.ChestIcon.enabled);
            Assert.Equal(Color.white, far.button.Arrow.color);
        }
    }

    [Fact]
    public void TappingTheChestMarkerFillsTheBarAndOpensTheChestWithItsItems()
    {
        using (Harness.StartRoundAsVictim())
        {
            ChestDetection c = Face(8);
            UseBar bar = CanvasElements.Instance.UseBar;
            Harness.Do("click ChestMarker(Clone)");
            Host.Frame();
            // Tapping starts the open_lock sound at once.
            Assert.True(c.source.isPlaying && c.source.clip.name == "open_lock");
            Host.Run(1);
            // One second fills 0.2 of the bar, so an unlock takes 5 s without help.
            Assert.Contains("image UseBarFill: 0.2", Harness.Screen());
            Assert.Equal("UseBarFill", bar.filler.sprite.name);
            // Turning away cancels the unlock: the bar is hidden and the sound stops.
            Face(8, 180);
            Assert.DoesNotContain("UseBar", Harness.Screen());
            Assert.False(c.source.isPlaying);
            Face(8);
            Buffs.Activate(BuffList.Lockpick);
            // With the lockpick one second fills 0.5 and the bar uses the h_filler sprite, so the
            // unlock takes 2 s.
            Harness.Do("click ChestMarker(Clone)", "wait 1");
            Assert.Contains("image UseBarFill: 0.5", Harness.Screen());
            Assert.Equal("h_filler", bar.filler.sprite.name);
            Host.Run(1.1f);
            Assert.True(c.activated);
            Assert.Equal("open", c.source.clip.name);
            Assert.DoesNotContain("Marker", Harness.Screen());
            // Item markers stay hidden for at least 4.5 s after opening and appear by 5.2 s.
            Host.Run(4.5f);
            Assert.DoesNotContain("Marker", Harness.Screen());
            Host.Run(0.7f);
            Assert.Contains("button DollMarker(Clone)", Harness.Screen());
            Assert.Contains("button AidMarker(Clone)", Harness.Screen());
        }
    }

    [Fact]
    public void TakingADollCostsTheHunterALifeOnEveryClient()
    {
        using (Player2 hunter = Harness.StartRoundAsVictim())
        {
            ChestDetection c = Open();
            // Each doll taken removes one of the hunter's 5 lives, shown on this client and
            // announced on the hunter's.
            int hp = GameManager.Instance.Hunter.HP;
            Harness.Do("click DollMarker(Clone)");
            hunter.Send("wait 1");
            Assert.Equal(1, GameManager.Instance.CollectedDoll);
            Assert.False(c.doll.gameObject.activeSelf);
            Assert.Contains("text HpHunter: " + (hp - 1) + " / 5", Harness.Screen());
            hunter.Send("screen");
            hunter.Expect("text DollBroken: A doll is broken!");
        }
    }

    [Fact]
    public void TakingAidHealsTheVictim()
    {
        using (Harness.StartRoundAsVictim())
        {
            ChestDetection c = Open();
            Player.Instance.Hp = 40;
            Harness.Do("click AidMarker(Clone)", "wait 0.1");
            // Aid adds 50 Hp; the range allows for the drain during the wait.
            Assert.InRange(Player.Instance.Hp, 89.9f, 90);
            Assert.False(c.aid.gameObject.activeSelf);
            Assert.Contains("image VictimHpBar: 0.90", Harness.Screen());
        }
    }

    /// <summary>
    /// Each row gives the buff key, its duration in seconds and the word shown when it is gained;
    /// Adrenaline is seen through the controller's Running flag.
    /// </summary>
    [Theory]
    [InlineData(BuffList.Lockpick, 45, "lockpick")]
    [InlineData(BuffList.Map, 35, "map")]
    [InlineData(BuffList.Adrenaline, 15, "adrenaline")]
    [InlineData(BuffList.Regen, 20, "regeneration")]
    public void PickupGivesItsTimedBuffAndComesBack(BuffList key, float duration, string word)
    {
        using (Harness.StartRoundAsVictim())
        {
            Victim v = GameManager.Instance.Victim;
            System.Func<bool> on = () => key == BuffList.Lockpick ? v.Lockpick : key == BuffList.Map ? v.Map
                : key == BuffList.Regen ? v.Regen : Player.Instance.Controller.Running;
            // Standing on the pickup collects it and hides its first child until it comes back.
            Transform p = GameObject.Find("Pickup_" + key).transform;
            Put(p.position, 0);
            string s = Harness.Screen();
            Assert.Contains("text PickUpText: You've gained <color=", s);
            Assert.Contains(">" + word + "</color>", s);
            Assert.Contains("image Buff_" + key + "_Time", s);
            Assert.True(on());
            Assert.False(p.GetChild(0).gameObject.activeSelf);
            // Stepping 6 units away keeps the pickup from being collected again when it reappears
            // after 5 s.
            Put(p.position + Vector3.forward * 6, 0);
            Host.Run(5);
            Assert.True(p.GetChild(0).gameObject.activeSelf);
            Assert.True(on());
            // The buff ends exactly at its duration, and its timer image leaves the screen.
            Host.Run(duration - 5);
            Assert.False(on());
            Assert.DoesNotContain("Buff_" + key, Harness.Screen());
        }
    }

    [Fact]
    public void AHitCosts16WithItsEffectsAndACurseFreezesThenFrees()
    {
        using (Harness.StartRoundAsVictim())
        {
            Victim v = GameManager.Instance.Victim;
            CanvasElements ce = CanvasElements.Instance;
            float hp = Player.Instance.Hp;
            // A 16 point hit swaps in the hit_filler bar sprite, shows the damage overlay and
            // plays a pain sound; all three reset within about 2 s.
            v.HitVictim(16, v.photonView.owner);
            Assert.Equal(hp - 16, Player.Instance.Hp, 3);
            Assert.Equal("hit_filler", ce.HpBarVictim.filler.sprite.name);
            Assert.True(ce.DamageScreen.enabled);
            Assert.StartsWith("pain", v.phantom.audio_source.clip.name);
            Host.Run(2.1f);
            Assert.Equal("VictimHpBar", ce.HpBarVictim.filler.sprite.name);
            Assert.False(ce.DamageScreen.enabled);

            MoveController mc = Player.Instance.Controller;
            Image curse = ce.CurseScreen;
            // attack_trap takes this victim's index in OtherVictims.
            int me = GameManager.Instance.OtherVictims.IndexOf(GameManager.Instance.Victim);
            GameManager.Instance.Hunter.attack_trap(me);
            Host.Run(1);
            // One second after the curse the walk speed is 0 and the curse overlay shows.
            Assert.Equal(0, mc.WalkSpeed);
            Assert.True(curse.enabled);
            GameManager.Instance.Hunter.attack_trap(me);
            Host.Run(5);
            // Five seconds after the second call the speed is about half of 5 and the overlay
            // alpha between 0.3 and 0.45. After 3.5 s more the speed is 5 again and the overlay is
            // gone.
            Assert.InRange(mc.WalkSpeed, 2.3f, 2.7f);
            Assert.InRange(curse.color.a, 0.3f, 0.45f);
            Host.Run(3.5f);
            Assert.Equal(5, mc.WalkSpeed);
            Assert.False(curse.enabled);
            // A hit larger than the remaining health shows the bar at 0.00.
            v.HitVictim(100, v.photonView.owner);
            Host.Run(0.1f);
            Assert.Contains("image VictimHpBar: 0.00", Harness.Screen());
        }
    }

    [Fact]
    public void ChestMarkerRangeIs16AndItShowsOnlyNearTheScreenCentre()
    {
        using (Harness.StartRoundAsVictim())
        {
            // The marker shows at 15.5 units but not at 16.5.
            Face(15.5f);
            Assert.Contains(Marker, Harness.Screen());
            Face(16.5f);
            Assert.DoesNotContain(Marker, Harness.Screen());
            // Turned 28 degrees off the chest the marker still shows; at 36 degrees the other way
            // it does not.
            Face(10, 28);
            Assert.Contains(Marker, Harness.Screen());
            Face(10, -36);
            Assert.DoesNotContain(Marker, Harness.Screen());
        }
    }

    [Fact]
    public void ItemMarkersShowToVictimsOnly()
    {
        // A hunter round: the chest is opened directly and its items are marked used after 5.5 s,
        // but no item markers appear.
        Harness.StartRound();
        ChestDetection c = Face(8);
        c.Open();
        Host.Run(5.5f);
        Assert.True(c.doll.used && c.aid.used);
        Assert.DoesNotContain("DollMarker", Harness.Screen());
        Assert.DoesNotContain("AidMarker", Harness.Screen());
    }

    [Fact]
    public void BuffBarCountsDownAndRetakingRestartsTheFullTime()
    {
        using (Harness.StartRoundAsVictim())
        {
            Buffs.Activate(BuffList.Lockpick);
            // Halfway through the 45 s lockpick the bar reads 0.50; taking it again refills it to
            // 1.00.
            Host.Run(22.5f);
            Assert.Contains("image Buff_Lockpick_Time: 0.50", Harness.Screen());
            Buffs.Activate(BuffList.Lockpick);
            Assert.Contains("image Buff_Lockpick_Time: 1.00", Harness.Screen());
            // The restart counts the full 45 s again: still active at 44.8 s and gone by 45.2 s.
            Host.Run(44.8f);
            Assert.True(GameManager.Instance.Victim.Lockpick);
            Host.Run(0.4f);
            Assert.False(GameManager.Instance.Victim.Lockpick);
        }
    }
}
