/*
 * Hunter gameplay tests. Most start a round alone with a bot, hold the bot at the origin and place
 * the hunter on the z axis facing +z, so the hunter's z sets the distance to the bot. They then
 * send key, click and wait commands and check the attack marker and its colour, HP, cooldown
 * fills, buffs, the bot's speed and the screen dump. One test runs the hunter as a second process,
 * where this process is the victim, and reads that process's screen from its output.
 */
using UnityEngine;
using Xunit;

public class HunterTests
{
    static Hunter H { get { return GameManager.Instance.Hunter; } }
    static CanvasElements Hud { get { return CanvasElements.Instance; } }

    /// <summary>
    /// With speed and velocity zeroed, the bot stays where it is placed for the next checks.
    /// </summary>
    static BotVictim Bot(Vector3 at)
    {
        BotVictim b = Object.FindObjectOfType<BotVictim>();
        b.speed = 0;
        b.transform.position = at;
        b.rigid.velocity = Vector3.zero;
        return b;
    }

    /// <summary>
    /// At height 2.2 with yaw 0 the hunter faces +z, so z = -20 puts the bot 20 units ahead. The
    /// 0.3 s wait lets detection catch up with the move.
    /// </summary>
    static void HunterAt(float z, float yaw = 0)
    {
        Player.Instance.transform.position = new Vector3(0, 2.2f, z);
        Player.Instance.transform.rotation = Quaternion.Euler(0, yaw, 0);
        Harness.Do("wait 0.3");
    }

    static BotVictim Round(float z)
    {
        Harness.StartRound();
        BotVictim b = Bot(new Vector3(0, 2.2f, 0));
        HunterAt(z);
        return b;
    }

    /// <summary>
    /// The output length is taken before sending, so only the new dump counts. ExitOpen marks that
    /// the child's screen has arrived, and the text is searched only in that new part.
    /// </summary>
    static bool Shows(Player2 p, string text)
    {
        int n = p.Output.Length;
        p.Send("screen");
        Harness.Until(() => { System.Threading.Thread.Sleep(30); return p.Output.Substring(n).Contains("ExitOpen"); }, 10, "screen");
        return p.Output.Substring(n).Contains(text);
    }

    /// <summary>
    /// The marker the hunter sees over this bot; its colour and scale show whether it is the target
    /// in attack range.
    /// </summary>
    static AttackVictim Marker(BotVictim b) { return b.phantom.victim_detection.av; }

    /// <summary>
    /// At 20 units the marker shows in the Target colour, and at 8 units it turns to AttackTarget
    /// at scale 1.5. Regenerating, 30 units, or the later 64/52 placement hides it. That last case
    /// is only 12 units apart, nearer than the 20 at which it showed, so distance alone does not
    /// decide.
    /// </summary>
    [Fact]
    public void MarkerShowsALivingVictimInRangeAndSightAndGrowsInAttackRange()
    {
        BotVictim bot = Round(-20);
        AttackVictim m = Marker(bot);
        Assert.True(m.gameObject.activeSelf);
        Assert.Same(m, H.AttackVictim);
        Assert.Equal(H.Target, m.image.color);
        HunterAt(-8);
        Assert.Equal(H.AttackTarget, m.image.color);
        Assert.Equal(1.5f, m.transform.localScale.x);
        bot.phantom.victim.Regen = true;
        Harness.Do("wait 0.2");
        Assert.False(m.gameObject.activeSelf);
        Assert.Null(H.AttackVictim);
        bot.phantom.victim.Regen = false;
        HunterAt(-30);
        Assert.False(m.gameObject.activeSelf);
        bot.rigid.isKinematic = true;
        Bot(new Vector3(0, 2.2f, 64));
        HunterAt(52);
        Assert.False(m.gameObject.activeSelf);
    }

    /// <summary>
    /// At 8 units the first Space takes the bot to 84 HP. A second Space inside the cooldown does
    /// nothing, and after that the marker click and the Attack button each take 16 more: 84, 68,
    /// 52.
    /// </summary>
    [Fact]
    public void AttackBySpaceMarkerOrButtonHurtsOnceACooldown()
    {
        BotVictim bot = Round(-8);
        Victim v = bot.phantom.victim;
        Harness.Do("key Space", "wait 0.1");
        Assert.Equal(84, v.HP);
        Assert.Contains("attack", H.animators[0].triggers);
        Assert.InRange(Hud.AttackCD.fillAmount, 0.05f, 0.1f);
        Harness.Do("key Space", "wait 0.1");
        Assert.Equal(84, v.HP);
        Harness.Do("wait 1.4", "click AttackMarker(Clone)", "wait 1.6", "click Attack", "wait 0.1");
        Assert.Equal(52, v.HP);
    }

    /// <summary>
    /// This victim is put 6 units along the hunter body's facing. Space goes to the hunter every 60
    /// frames, about 2 game seconds, so a press falls outside the attack cooldown.
    /// </summary>
    [Fact]
    public void AttackHurtsTheVictimProcessAndAnimatesTheHunterThere()
    {
        using (Player2 hunter = Harness.StartRoundAsVictim())
        {
            Harness.Until(() => H.Anim != null, 10, "hunter body");
            Harness.Do("wait 1");
            Transform body = H.Anim.transform;
            Player.Instance.transform.position = body.position + body.rotation * Vector3.forward * 6;
            Harness.Until(() => Shows(hunter, "AttackMarker"), 20, "marker on the hunter");
            int f = 0;
            // Below 90 HP shows that the hit crossed from the hunter's process to this one.
            Harness.Until(() => { if (f++ % 60 == 0) hunter.Send("key Space"); System.Threading.Thread.Sleep(30); return Player.Instance.Hp < 90; }, 10, "hit");
            Assert.Contains("attack", H.animators[0].triggers);
            GameManager.Instance.Victim.Regen = true;
            Harness.Until(() => !Shows(hunter, "AttackMarker"), 10, "marker hidden while regenerating");
        }
    }

    /// <summary>
    /// At 40 units no target is found until Flair. Then the bot is found while in front and lost
    /// when the hunter turns 180 degrees. About 10.2 s after the click, sense ends and AimRange is
    /// back at 25.
    /// </summary>
    [Fact]
    public void FlairSensesVictimsInFrontForTenSecondsThenCoolsDown()
    {
        BotVictim bot = Round(-40);
        Assert.Null(H.AttackVictim);
        Harness.Do("click Flair", "wait 0.2");
        Assert.True(H.Sense);
        Assert.Same(Marker(bot), H.AttackVictim);
        HunterAt(-40, 180);
        Assert.Null(H.AttackVictim);
        Harness.Do("wait 9.7");
        Assert.False(H.Sense);
        Assert.Equal(25, H.AimRange);
        // A click during cooldown is ignored. The fill near half after 6 s and a working click 6.2
        // s later bound when the cooldown ends.
        Harness.Do("click Flair", "wait 6");
        Assert.False(H.Sense);
        Assert.InRange(Hud.FlairCD.fillAmount, 0.45f, 0.55f);
        Harness.Do("wait 6.2", "click Flair", "wait 0.1");
        Assert.True(H.Sense);
    }

    [Fact]
    public void HunterLosesALifeWhenTheDollEmptiesOrIsTakenAndDiesAtZero()
    {
        Harness.StartRound();
        UnityEngine.UI.Image doll = Hud.DollLeft[4];
        float f = doll.fillAmount;
        Harness.Do("wait 2");
        // The doll drains about 0.03 in 2 s, compared to 2 decimal places.
        Assert.Equal(0.03f, f - doll.fillAmount, 2);
        doll.fillAmount = 0.001f;
        Harness.Do("wait 0.1");
        Assert.Equal(4, H.HP);
        Assert.False(doll.gameObject.activeSelf);
        // Taking a doll costs a life like an emptied one, and the lost dolls are hidden from index
        // 4 downward.
        Object.FindObjectOfType<DollDetection>().Action();
        Harness.Do("wait 0.1");
        Assert.Equal(3, H.HP);
        Assert.False(Hud.DollLeft[3].gameObject.activeSelf);
        for (int i = 2; i >= 0; i--)
        {
            Hud.DollLeft[i].fillAmount = 0.001f;
            Harness.Do("wait 0.1");
        }
        Assert.Equal(0, H.HP);
        Assert.True(H.Dead);
        Harness.Do("wait 3.2");
        Assert.Contains("You lose", Harness.Screen());
    }

    [Fact]
    public void HunterPickupsRunRageHideAndRootThenEnd()
    {
        // Each pickup is reached by standing 1 unit above its position.
        BotVictim bot = Round(-8);
        bot.speed = 3;
        MoveController mc = Player.Instance.Controller;
        foreach (string p in new[] { "Lockpick", "Map", "Adrenaline", "Regen" })
        {
            Player.Instance.transform.position = GameObject.Find("Pickup_" + p).transform.position + Vector3.up;
            Harness.Do("wait 0.1");
        }
        // After the four pickups: running, attack speed 2 with the Rage icon, walk speed 6 × 0.7,
        // damage screen on, hunter renderer hidden, and a root attack ready.
        Assert.True(mc.Running);
        Assert.Equal(2, H.AttackSpeed);
        Assert.Equal(Hud.AttackIcons.Rage, Hud.AttackIcons.Image.sprite);
        Assert.Equal(6 * 0.7f, mc.WalkSpeed, 3);
        Assert.True(Hud.DamageScreen.enabled);
        Assert.False(H.InvFP.renderes[0].enabled);
        Assert.True(H.SenseRootAttack);
        // Root0 curses the bot, stopping it for 12 s, after which its speed of 3 returns.
        Harness.Do("click Root0", "wait 0.1");
        Assert.False(H.SenseRootAttack);
        Assert.Contains("The victim is cursed", Harness.Screen());
        Assert.Equal(0, bot.speed);
        Harness.Do("wait 12");
        Assert.False(mc.Running);
        Assert.Equal(3, bot.speed);
        Bot(new Vector3(0, 2.2f, 0));
        HunterAt(-8);
        // An attack must end the walk slowdown and show the hunter's renderer again. The attack
        // speed stays at 2 until 18 s later.
        Harness.Do("click Attack", "wait 0.3");
        Assert.Equal(6, mc.WalkSpeed);
        Assert.True(H.InvFP.renderes[0].enabled);
        Harness.Do("wait 18");
        Assert.Equal(1, H.AttackSpeed);
        Assert.Equal(Hud.AttackIcons.Normal, Hud.AttackIcons.Image.sprite);
    }

    [Fact]
    public void BotsWanderAreCountedForTheHuntersWinAndBushesRustle()
    {
        Harness.StartRound();
        BotVictim bot = Object.FindObjectOfType<BotVictim>();
        float yaw = bot.transform.eulerAngles.y, walked = 0;
        // 168 frames with no waits, about 5.6 game seconds at 1/30 s each, must move the bot over
        // 3 units and turn it.
        for (int i = 0; i < 168; i++) { Vector3 p = bot.transform.position; Host.Frame(); walked += (bot.transform.position - p).magnitude; }
        Assert.True(walked > 3);
        Assert.NotEqual(yaw, bot.transform.eulerAngles.y);
        bot.transform.position = new Vector3(0, 2.2f, 52);
        bot.transform.eulerAngles = Vector3.zero;
        Harness.Do("wait 1.6");
        Assert.NotEqual(0, bot.transform.eulerAngles.y);
        Rustling bush = GameObject.Find("Bush0").GetComponent<Rustling>();
        Player.Instance.transform.position = bush.transform.position;
        Harness.Do("wait 0.1");
        Assert.True(bush.source.isPlaying);
        HunterAt(0);
        // Entering the bush again after 1.5 s at another spot must not replay the rustle.
        Harness.Do("wait 1.5");
        Player.Instance.transform.position = bush.transform.position;
        Harness.Do("wait 0.1");
        Assert.False(bush.source.isPlaying);
        Bot(new Vector3(0, 2.2f, 0));
        HunterAt(-8);
        // Seven attacks 1.6 s apart, each just after the cooldown, must kill the bot. The win then
        // counts 1 of 1 and shows Victory 1.5 s later.
        for (int i = 0; i < 7; i++) Harness.Do("click Attack", "wait 1.6");
        Assert.True(bot.phantom.victim.Dead);
        Assert.False(Marker(bot).gameObject.activeSelf);
        Assert.Contains("VictimCount: 1 / 1", Harness.Screen());
        Harness.Do("wait 1.5");
        Assert.Contains("Victory!", Harness.Screen());
    }

    [Fact]
    public void TheNearerVictimIsTargetAndClearingDropsOnlyTheTarget()
    {
        // The hunter is at -20 and the near bot at 0, 20 units away. At z = 10 the copy is 30 away
        // and is not taken; at -25 it is 5 away and becomes the target.
        BotVictim bot = Round(-20);
        AttackVictim near = Marker(bot);
        AttackVictim far = Object.Instantiate(near.gameObject).GetComponent<AttackVictim>();
        far.victim_detection = new GameObject("far").AddComponent<VictimDetection>();
        far.victim_detection.transform.position = new Vector3(0, 2.2f, 10);
        H.CheckVictim(far);
        H.ClearVictim(far);
        Assert.Same(near, H.AttackVictim);
        far.victim_detection.transform.position = new Vector3(0, 2.2f, -25);
        H.CheckVictim(far);
        Assert.Same(far, H.AttackVictim);
        Assert.Equal(H.Target, near.image.color);
        Harness.Do("wait 0.1");
        Assert.Same(far, H.AttackVictim);
        Assert.Equal(H.AttackTarget, far.image.color);
        // Clearing the target resets its colour and scale. The next frame picks the near one
        // again.
        H.ClearVictim(far);
        Assert.Null(H.AttackVictim);
        Assert.Equal(H.Target, far.image.color);
        Assert.Equal(1f, far.transform.localScale.x);
        Harness.Do("wait 0.1");
        Assert.Same(near, H.AttackVictim);
    }

    [Fact]
    public void HunterBuffsTakenAgainRestartWithoutStackingAndOffRestores()
    {
        // Every buff is activated twice, yet the results match one activation: attack speed 2 and
        // walk × 0.7, not 0.49, with single subscribers.
        Round(-8);
        BuffContainer bc = Object.FindObjectOfType<BuffContainer>();
        MoveController mc = Player.Instance.Controller;
        float walk = mc.WalkSpeed;
        foreach (BuffList k in new[] { BuffList.Rage, BuffList.Invise, BuffList.RangeAttack, BuffList.Bloodlust })
        {
            bc.Activate(k);
            bc.Activate(k);
        }
        Assert.Equal(2, H.AttackSpeed);
        Assert.Equal(walk * 0.7f, mc.WalkSpeed, 3);
        Assert.True(mc.Running && H.SenseRootAttack);
        Harness.Do("wait 2.5");
        Assert.Contains("button Root0", Harness.Screen());
        Assert.Single(H.OnAttack.GetInvocationList());
        Assert.Single(H.OnCurseAttack.GetInvocationList());
        // An attack removes the slowdown and unsubscribes OnAttack.
        Harness.Do("click Attack", "wait 0.1");
        Assert.Equal(walk, mc.WalkSpeed);
        Assert.Null(H.OnAttack);
        Harness.Do("wait 20");
        // Rage taken again at 20 s restarts its time. 20 s later the speed is still 2, and 10.2 s
        // after that it is back to 1.
        bc.Activate(BuffList.Rage);
        Harness.Do("wait 20");
        Assert.False(mc.Running || H.SenseRootAttack);
        Assert.Null(H.OnCurseAttack);
        Assert.Equal(2, H.AttackSpeed);
        Harness.Do("wait 10.2");
        Assert.Equal(1, H.AttackSpeed);
        Assert.Equal(Hud.AttackIcons.Normal, Hud.AttackIcons.Image.sprite);
    }
}
