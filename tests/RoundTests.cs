/*
 * Plays rounds and checks the local player's movement, touch input, sprint, ground and ceiling
 * checks, head motion and animation flags. Pl, Mc and Pos are shortcuts to the Player singleton,
 * its MoveController and its position. Slow polls every 30 ms. Common checks what both roles see
 * once a round is running. It checks the role's rules text and which HUD button is shown or
 * hidden. It waits until 5 chest detectors and 8 chest network views exist, and checks that the
 * phantom is parented to the player. Touch commands use screen pixels. The movement stick is
 * centred at (120, 120), and touches on the right, around x 900, steer the camera.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RoundTests
{
    static Player Pl { get { return Player.Instance; } }
    static MoveController Mc { get { return Pl.Controller; } }
    static Vector3 Pos { get { return Pl.transform.position; } }

    static void Slow(Func<bool> condition, string what)
    {
        Harness.Until(() => { Thread.Sleep(30); return condition(); }, 30, what);
    }

    /// <summary>
    /// Compares only x and z within 0.01, so a spawn point at a different height still counts as
    /// the same place.
    /// </summary>
    static bool Near(Transform t) { return Mathf.Abs(t.position.x - Pos.x) < 0.01f && Mathf.Abs(t.position.z - Pos.z) < 0.01f; }

    static void Common(string rules, string shown, string hidden)
    {
        string s = Harness.Screen();
        Assert.Contains("text RulesText: " + rules, s);
        Assert.Contains(shown, s);
        Assert.DoesNotContain(hidden, s);
        // The two counts differ: 5 chests carry a ChestDetection while 8 network views have names
        // starting with "Chest".
        Slow(() => Host.Live<ChestDetection>().Count == 5 && Host.Live<PhotonView>().Count(v => v.name.StartsWith("Chest")) == 8, "chests");
        Assert.Same(Pl.transform, GameManager.Instance.phantom.transform.parent);
    }

    [Theory]
    [InlineData("en", "You are Slender.")]
    [InlineData("ru", "Ваша роль: Слендер.")]
    public void HunterAloneStartsTheRound(string lang, string rules)
    {
        Harness.StartRound(lang);
        Harness.Do("wait 0.5");
        Assert.Equal("True", PhotonNetwork.player.CustomProperties["Ready"]);
        Common(rules, "button Attack", "button Jump");
        Assert.Equal("Phantom(Clone)", GameManager.Instance.phantom.name);
        Assert.Single(Host.Live<BotVictim>());
        // The stick's lower anchor sits at 120 of 720 height units, the same 120 px the touch
        // tests press at.
        Assert.Equal(120f / 720, TouchInput.instance.Stick.anchorMin.y, 4);
        SceneSpecificSettings ss = Pl.GetComponent<SceneSpecificSettings>();
        // Only the forest scene turns rain on and gives the lantern range 60 and intensity 1.5;
        // every other scene gives 40 and 1.
        Assert.Equal(Harness.SceneManagerName() == "forest" ? "True 60 1.5" : "False 40 1", ss.Rain.activeSelf + " " + ss.Lantern.range + " " + ss.Lantern.intensity);
    }

    [Fact]
    public void VictimJoinsTheHuntersRound()
    {
        using (Player2 hunter = Harness.StartRoundAsVictim())
        {
            Harness.Do("wait 0.5");
            GameManager gm = GameManager.Instance;
            Assert.Equal("Victim", PhotonNetwork.player.CustomProperties["Role"]);
            Common("You are a Student.", "button Crouch", "button Attack");
            Assert.Equal(4, gm.VictimSpawnPoints.Count);
            // None of the four victim spawn points coincides horizontally with where this player
            // stands.
            Assert.DoesNotContain(gm.VictimSpawnPoints, Near);
            Assert.NotNull(gm.Victim);
            // A real victim takes the seat, so no bot victim is spawned.
            Assert.Empty(Host.Live<BotVictim>());
            hunter.Send("screen");
            hunter.Expect("text RulesText: You are Slender.");
        }
    }

    [Fact]
    public void VictimWalksLooksCrouchesAndJumps()
    {
        using (Player2 hunter = Harness.StartRoundAsVictim())
        {
            Harness.Do("click Rules", "wait 0.5");
            Vector3 start = Pos;
            Transform bob = Pl.GetComponentInChildren<HeadBobbing>().transform;
            float yaw = Mc.rotationX, bobY = 0, y = 0;
            // Pressing the stick centre and dragging 130 px up holds the stick fully forward.
            Harness.Do("touch 0 120 120 Began", "touch 0 120 250 Moved", "wait 0.5");
            for (int i = 0; i < 15; i++) { Host.Frame(); bobY = Math.Max(bobY, bob.localPosition.y); }
            // Roughly 5 units are covered during the half second and the 15 extra frames.
            Assert.InRange((Pos - start).magnitude, 4, 6);
            Assert.True(bobY > 0.05f);
            Assert.Equal("LeftStep__Stand RightStep__Stand", Pl.LeftStepAS.clip.name + " " + Pl.RightStepAS.clip.name);
            // A second finger on the right is dragged 100 px to the right; the yaw grows by 20
            // degrees, 0.2 degrees per pixel.
            Harness.Do("touch 0 120 250 Ended", "touch 1 900 300 Began", "wait 0.1", "touch 1 1000 300 Moved", "wait 0.1", "touch 1 1000 300 Ended");
            Assert.Equal(yaw + 20, Mc.rotationX, 2);

            // Crouching halves the 4.5 collider height to 2.25 and lowers the head to 0.6; Space
            // stands back up.
            Harness.Do("click Crouch", "wait 0.5");
            Assert.Equal(2.25f, Mc._collider.height, 3);
            Assert.Equal(0.6f, Pl.Head.transform.localPosition.y, 3);
            Harness.Do("key Space", "wait 0.5");
            Assert.Equal(CharacterPose.Stand, Mc.Pose);
            Assert.Equal(4.5f, Mc._collider.height, 3);

            float ground = Pos.y;
            Harness.Do("click Jump");
            Assert.True(Pl.JumpAS.isPlaying && Pl.JumpAS.clip.name == "jump");
            for (int i = 0; i < 60; i++) { Host.Frame(); y = Math.Max(y, Pos.y); }
            // The jump peaks more than 2 units above the ground, then lands back at the starting
            // height.
            Assert.True(y > ground + 2 && Mc.isGrounded);
            Assert.Equal(ground, Pos.y, 1);

            AudioSource heart = Pl.GetComponentInChildren<HpMeter>().GetComponent<AudioSource>();
            Pl.Damage(50);
            Harness.Do("wait 3");
            // At 50 damage the heartbeat plays at a volume between 0.45 and 0.6.
            Assert.InRange(heart.volume, 0.45f, 0.6f);
            Assert.True(heart.isPlaying);

            // The hunter walks in its own process; its body in this process must follow through
            // the network.
            foreach (string c in new[] { "click Rules", "touch 0 120 120 Began", "wait 0.2", "touch 0 120 250 Moved" }) hunter.Send(c);
            Hunter h = GameManager.Instance.Hunter;
            Vector3 at = h.Anim.transform.position;
            Slow(() => h.Anim.anim.GetBool("Walking") && (h.Anim.transform.position - at).magnitude > 2, "hunter's body walking");
            // Dragging the stick to (60, 60), down and left of its centre, steers back-left, so
            // the hunter's AnimAngle turns negative.
            hunter.Send("touch 0 60 60 Moved");
            Slow(() => h.Phantom.AnimAngle < -2, "hunter turning back-left");
            Host.Frame();
            Assert.True(h.Anim.anim.GetBool("Walking back"));
            // The farthest bush from this player is chosen, so its rustle is caused by the
            // hunter's body being on it, not by this player being near.
            Rustling bush = Host.Live<Rustling>().OrderBy(b => (b.transform.position - Pos).sqrMagnitude).Last();
            h.Anim.transform.position = bush.transform.position;
            Host.Frame();
            Assert.True(bush.source.isPlaying);
        }
    }

    [Fact]
    public void SprintRunsSixSecondsThenCoolsDownOverFifteen()
    {
        Harness.StartRound();
        CanvasElements ui = CanvasElements.Instance;
        // Sprint runs for 6 s from the first call; a second call at 5.5 s does not extend it, so
        // running has stopped at 6.5 s.
        ui.Sprint();
        Host.Run(5.5f);
        Assert.True(Mc.Running);
        ui.Sprint();
        Host.Run(1);
        Assert.False(Mc.Running);
        // About 7.5 s into the 15 s cooldown the fill reads near 0.5, and Sprint does nothing
        // until the cooldown ends.
        Host.Run(7);
        Assert.InRange(ui.SprintCD.fillAmount, 0.4f, 0.6f);
        ui.Sprint();
        Assert.False(Mc.Running);
        // 15.5 s after the run ended the cooldown is full and Sprint works again.
        Host.Run(8);
        Assert.Equal(1, ui.SprintCD.fillAmount);
        ui.Sprint();
        Assert.True(Mc.Running);
    }

    [Fact]
    public void SpeedRules()
    {
        Harness.StartRound();
        CharacterPose S = CharacterPose.Stand, C = CharacterPose.Crouch;
        // Each case gives the role, stick input, pose, running flag and expected speed factor. A
        // hunter walks at factor 1 in any direction and 2 when running. A victim keeps 1 only
        // going forward, including diagonally forward. A victim gets 0.5 sideways, backward even
        // slightly, or crouched, and 0.75 crawling. Crouching and running backward still give 0.5,
        // not 0.25.
        var cases = new (bool hunter, float x, float y, CharacterPose pose, bool run, float factor)[]
        {
            (true, 0, -1, S, false, 1), (true, 1, 0, S, false, 1), (false, 0, 1, S, false, 1), (false, 0.7f, 0.7f, S, false, 1),
            (false, -0.75f, 0, S, false, 0.5f), (false, 0, -0.1f, S, false, 0.5f), (false, 0, 1, C, false, 0.5f),
            (false, 0, 1, CharacterPose.Crawl, false, 0.75f), (true, 0, 1, S, true, 2), (false, 0, -1, C, true, 0.5f),
        };
        foreach (var c in cases)
        {
            GameManager.Instance.PlayerIsHunter = c.hunter;
            Mc.Pose = c.pose;
            Mc.Running = c.run;
            // Each case starts at rest, so the velocity reflects one MovePlayer call.
            Mc._body.velocity = Vector3.zero;
            Host.Send(Mc, "MovePlayer", c.x, c.y);
            Assert.Equal(Mc.WalkSpeed * c.factor, Mc.Speed, 3);
            // Velocity is Speed times the input length, capped at 10; a running hunter at twice
            // the walk speed of 5 hits that cap.
            Assert.Equal(Math.Min(10, Mc.Speed) * new Vector3(c.x, 0, c.y).magnitude, Mc._body.velocity.magnitude, 3);
        }
        // With no input, one call damps the velocity by a tenth: 5 becomes 4.5.
        Mc._body.velocity = new Vector3(0, 0, 5);
        Host.Send(Mc, "MovePlayer", 0f, 0f);
        Assert.Equal(4.5f, Mc._body.velocity.z, 3);
    }

    [Fact]
    public void TouchStickAndTouchCamera()
    {
        Harness.StartRound();
        RectTransform knob = TouchInput.instance.StickPoint;
        // The camera finger goes down first. The stick finger lands 25.6 px right of the stick
        // centre, giving MoveX 0.25, one unit per 102.4 px.
        Harness.Do("touch 1 900 300 Began", "wait 0.1", "touch 0 145.6 120 Began", "wait 0.1");
        Assert.Equal(0.25f, TouchInput.MoveX, 3);
        // Dragging 280 px on both axes clamps the input to (1, 1), and the knob moves 0.2 of its
        // range per unit, to 0.7.
        Harness.Do("touch 0 400 400 Moved", "wait 0.1", "touch 1 902 301 Moved");
        Assert.Equal(new Vector2(1, 1), new Vector2(TouchInput.MoveX, TouchInput.MoveY));
        Assert.Equal(new Vector2(0.7f, 0.7f), knob.anchorMin);
        Host.Frame();
        Assert.Equal(0, TouchInput.SightX);
        // The earlier 2, 1 px nudge reads as zero after a frame, while this move reports the full
        // 48, 9 px from the last camera position (902, 301).
        Harness.Do("touch 1 950 310 Moved");
        Host.Frame();
        Assert.Equal(new Vector2(48, 9), new Vector2(TouchInput.SightX, TouchInput.SightY));
        Harness.Do("touch 0 400 400 Ended", "touch 1 950 310 Ended", "wait 0.1");
        Assert.Equal(new Vector2(0.5f, 0.5f), knob.anchorMin);
        // A finger that starts at (400, 500), away from the stick and the camera side, drives
        // neither.
        Harness.Do("touch 2 400 500 Began", "wait 0.1", "touch 2 600 600 Moved");
        Host.Frame();
        Assert.True(TouchInput.MoveX == 0 && TouchInput.SightX == 0);
        // A canceled touch does not recentre the knob at once: it is still at 0.7 right after, 180
        // px being clamped to 1, and is back at 0.5 within 0.2 s.
        Harness.Do("touch 2 600 600 Ended", "wait 0.1", "touch 0 120 120 Began", "wait 0.1", "touch 0 300 120 Canceled");
        Host.Frame();
        Assert.Equal(0.7f, knob.anchorMin.x, 3);
        Harness.Do("wait 0.2");
        Assert.Equal(new Vector2(0.5f, 0.5f), knob.anchorMin);
    }

    [Fact]
    public void GroundAndCeilingChecks()
    {
        Harness.StartRound();
        Harness.Do("wait 0.5");
        // Gravity is switched off while grounded and on once the player is lifted 3 units into the
        // air.
        Assert.True(Mc.isGrounded && !Mc._body.useGravity);
        Pl.transform.position += Vector3.up * 3;
        Harness.Do("wait 0.07");
        Assert.True(!Mc.isGrounded && Mc._body.useGravity);
        // A jump requested in mid-air is ignored, with no jump sound.
        CanvasElements.Instance.Jump();
        Assert.False(Mc.Jumping || Pl.JumpAS.isPlaying);
        Harness.Do("wait 2");

        Mc.Crouch();
        Harness.Do("wait 0.5");
        BoxCollider ceiling = new GameObject("Ceiling").AddComponent<BoxCollider>();
        // The ceiling's 1 unit thick box starts 1 unit above the crouched collider's top, closer
        // than the 2.25 extra that standing needs, so standing up is refused.
        ceiling.transform.position = new Vector3(Pos.x, Mc._collider.bounds.max.y + 1.5f, Pos.z);
        ceiling.size = new Vector3(4, 1, 4);
        Host.Frame();
        Assert.False(Mc.CanMoveUp);
        Mc.StandUp();
        Harness.Do("wait 0.5");
        Assert.Equal(CharacterPose.Crouch, Mc.Pose);
        // Destroy takes effect at the end of the frame, hence the short wait before standing
        // again.
        Object.Destroy(ceiling.gameObject);
        Harness.Do("wait 0.1");
        Mc.StandUp();
        Harness.Do("wait 0.5");
        Assert.Equal(4.5f, Mc._collider.height, 3);
    }

    [Fact]
    public void StepsKeepTheBobbingPeriodAndHeadRollEasesBackOnBothSides()
    {
        Harness.StartRound();
        Transform bob = Pl.GetComponentInChildren<HeadBobbing>().transform;
        Harness.Do("click Rules", "touch 0 120 120 Began", "touch 0 120 250 Moved", "wait 0.5");
        int steps = 0;
        for (int i = 0; i < 48; i++)
        {
            // Clearing both clips each frame lets any frame that assigns a step clip count as one
            // step.
            Pl.LeftStepAS.clip = Pl.RightStepAS.clip = null;
            Host.Frame();
            if (Pl.LeftStepAS.clip != null || Pl.RightStepAS.clip != null) steps++;
        }
        // 48 frames of walking give 3 to 5 steps, matching the head-bobbing period.
        Assert.InRange(steps, 3, 5);
        Harness.Do("touch 0 120 250 Ended", "wait 1.5");
        foreach (float roll in new[] { -10f, 10f })
        {
            bob.localEulerAngles = new Vector3(0, 0, roll);
            Host.Frame();
            // After one frame 80 % of the roll is left; the modulo maps angles such as 350 back to
            // -10. By 2 s the roll is back to 0 on both sides.
            Assert.Equal(roll * 0.8f, (bob.localEulerAngles.z + 180) % 360 - 180, 2);
            Harness.Do("wait 2");
            Assert.Equal(0, bob.localEulerAngles.z);
        }
    }

    [Theory]
    [InlineData(0, 1, "Walking", "Running Forward", "Stealth Forward")]
    [InlineData(-0.3f, -1, "Walking back", "Walking Back", "Stealth Back")]
    [InlineData(-1, 0, "Strafing left", "Walking Left", "Stealth Back")]
    [InlineData(1, 0, "Strafing right", "Walking Right", "Stealth Back")]
    public void AnimationFlagsFollowTheDirection(float x, float z, string hunterFlag, string victimFlag, string crouchFlag)
    {
        Harness.Start();
        Phantom ph = new GameObject("phantom").AddComponent<Phantom>();
        // Atan2(z, x) is in radians: forward (0, 1) gives π/2, right gives 0, left π, and back
        // (-0.3, -1) about -1.86.
        ph.AnimAngle = Mathf.Atan2(z, x);
        // Loads a prefab's Phantom, takes its model and instantiates it alone, so the animation
        // scripts run without a player.
        Func<string, GameObject> body = n => Object.Instantiate(Resources.Load<GameObject>(n).GetComponent<Phantom>().model);
        HunterAnimation ha = body("Phantom").GetComponent<HunterAnimation>();
        VictimAnimation va = body("PhantomVictim").GetComponent<VictimAnimation>();
        ha.phantom = va.phantom = ph;
        ha.rigid.velocity = va.rigid.velocity = new Vector3(x, 0, z) * 3;
        Host.Send(ha, "Update");
        Host.Send(va, "Start");
        Host.Send(va, "Update");
        string[] hunter = { "Walking", "Walking back", "Strafing left", "Strafing right" }, victim = { "Running Forward", "Walking Back", "Walking Left", "Walking Right" };
        // For each direction exactly one movement flag is set on each body.
        Assert.Equal(new[] { hunterFlag }, hunter.Where(ha.anim.GetBool));
        Assert.Equal(new[] { victimFlag }, victim.Where(va.anim.GetBool));
        ph.Crouch = true;
        Host.Send(va, "Update");
        // Crouched, only forward maps to Stealth Forward and every other direction to Stealth
        // Back. The running and walking flags clear, and the collider shrinks to 0.7 of 4.5.
        Assert.True(va.anim.GetBool(crouchFlag) && va.anim.GetBool("Stealth"));
        Assert.Empty(victim.Where(va.anim.GetBool));
        Assert.Equal(4.5f * 0.7f, va.col.height, 3);
    }
}
