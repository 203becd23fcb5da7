// Scene builder of the example: the game scenes "forest", "castle" and "tower" (world, managers and HUD).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds one world for all three game scenes. Only the fog colour depends on the active scene:
    /// green-tinted for "forest" and blue-tinted for the rest. A 120 by 120 ground has its top at y
    /// = 0 and is closed in by four walls.
    /// </summary>
    static void Game()
    {
        string scene = SceneManager.GetActiveScene().name;
        RenderSettings.fogColor = scene == "forest" ? new Color(0.1f, 0.15f, 0.1f) : new Color(0.1f, 0.1f, 0.15f);
        Solid("Ground", new Vector3(0, -0.5f, 0), new Vector3(120, 1, 120));
        for (int i = 0; i < 4; i++)
        {
            // Rotates (0,0,60) by 90·i degrees. That gives (0,0,60), (60,0,0), (0,0,-60) and
            // (-60,0,0). Even i walls are long along x and odd ones along z. Each wall is 10 high,
            // centred at y = 5.
            Vector3 d = Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 0, 60);
            Solid("Wall" + i, d + Vector3.up * 5, i % 2 == 0 ? new Vector3(120, 10, 1) : new Vector3(1, 10, 120));
        }
        for (int i = 0; i < 3; i++)
        {
            // Three bushes stand at x = -20, 0 and 20 with z = 25. They are triggers on layer 2,
            // which the player's jump check ignores.
            BoxCollider b = Solid("Bush" + i, new Vector3(-20 + 20 * i, 1, 25), new Vector3(4, 2, 4));
            b.isTrigger = true;
            b.gameObject.layer = 2;
            b.gameObject.AddComponent<Rustling>().source = b.gameObject.AddComponent<AudioSource>();
            b.gameObject.GetComponent<AudioSource>().clip = Clip("rustle");
        }
        // The list is read in pairs: each even entry is a pickup's victim buff and the next is its
        // hunter buff. That gives four pickups at x = -30 + 10·i, so -30, -10, 10 and 30.
        BuffList[] pairs = { BuffList.Lockpick, BuffList.Bloodlust, BuffList.Map, BuffList.Rage, BuffList.Adrenaline, BuffList.Invise, BuffList.Regen, BuffList.RangeAttack };
        for (int i = 0; i < pairs.Length; i += 2)
        {
            BoxCollider b = Solid("Pickup_" + pairs[i], new Vector3(-30 + 20 * i / 2, 1, -20), new Vector3(2, 2, 2));
            b.isTrigger = true;
            b.gameObject.layer = 2;
            Add<MeshRenderer>("visual", b.transform);
            PickupBuff pb = b.gameObject.AddComponent<PickupBuff>();
            pb.KeyVictim = pairs[i];
            pb.KeyHunter = pairs[i + 1];
        }

        GameManager gm = Go("GameManager").AddComponent<GameManager>();
        // The fixed view IDs are 1 for the lobby, 2 here and 3 for the hunter, so they stay
        // distinct.
        gm.gameObject.AddComponent<PhotonView>().viewID = 2;
        gm.VictimPlayer = Prefabs.VictimPlayer;
        gm.HunterPlayer = Prefabs.HunterPlayer;
        // Four slots that all hold the same victim bot template.
        gm.VictimBot = new GameObject[Prefabs.MaxPlayers + 2];
        for (int i = 0; i < gm.VictimBot.Length; i++) gm.VictimBot[i] = Prefabs.VictimBot;
        gm.HunterBot = Prefabs.HunterBot;
        gm.OtherVictims = new List<Victim>();
        // Five chests with eight possible spawn points.
        gm.ChestCount = 5;
        // These are ring points. There are 8 chest points at radius 35 and height 0.1, 3 hunter
        // points at radius 45, and 5 victim points at radius 15, both at height 2.4.
        gm.ChestSpawnPoints = Points("ChestSpawn", 8, 35, 0.1f);
        gm.HunterSpawnPoints = Points("HunterSpawn", 3, 45, 2.4f);
        gm.VictimSpawnPoints = Points("VictimSpawn", Prefabs.MaxPlayers + 3, 15, 2.4f);
        gm.jump_clip = Clip("jump");
        gm.breath_clip = new[] { Clip("breath1"), Clip("breath2") };
        gm.EndGameClip = Clip("end");
        Hunter h = Go("Hunter").AddComponent<Hunter>();
        h.gameObject.AddComponent<PhotonView>().viewID = 3;
        h.Target = Color.white;
        h.AttackTarget = Color.red;
        h.Pain = Clip("hunter_pain");
        h.SenceAudio = Clip("sense");
        h.AttackAudio = Clip("attack");
        gm.Hunter = h;
        Go("CheckReady").AddComponent<CheckReady>();

        Transform c = Canvas();
        CanvasElements ce = c.gameObject.AddComponent<CanvasElements>();
        ce.TargetsPlace = Ui("Targets", c).GetComponent<RectTransform>();
        // Detection markers go into the same RectTransform as targets.
        ce.DetectionTarget = ce.TargetsPlace;
        ce.HpHunter = Txt("HpHunter", Ui("HunterHp", c).transform);
        HpBarVictim hp = Ui("VictimHp", c).AddComponent<HpBarVictim>();
        hp.icon = Img("VictimHpIcon", hp.transform);
        hp.filler = Filled("VictimHpBar", hp.transform);
        // The sprites Img assigned are kept as normal, so the hit sprites can be swapped back.
        hp.normal_icon = hp.icon.sprite;
        hp.normal_filler = hp.filler.sprite;
        hp.hit_icon = Spr("hit_icon");
        hp.hit_filler = Spr("hit_filler");
        ce.HpBarVictim = hp;
        Transform dolls = Ui("Dolls", c).transform;
        ce.DollLeft = new Image[5];
        for (int i = 0; i < 5; i++) ce.DollLeft[i] = Filled("Doll" + i, dolls);
        ce.VictimCount = Txt("VictimCount", Ui("Victims", c).transform);
        // The click handlers are bound to methods of this same CanvasElements instance.
        ce.CrouchImage = Btn("Crouch", c, ce.Crouch).GetComponent<Image>();
        ce.CrouchSprite = Spr("crouch");
        ce.StandupSprite = Spr("standup");
        ce.JumpButton = Btn("Jump", c, ce.Jump).gameObject;
        ce.SprintButton = Btn("Sprint", c, ce.Sprint).gameObject;
        ce.SprintCD = Filled("SprintCD", ce.SprintButton.transform);
        ce.FlairButton = Btn("Flair", c, ce.Flair);
        ce.FlairCD = Filled("FlairCD", ce.FlairButton.transform);
        // The rage sprites are named after the button, as in "Flair_rage" and "Attack_rage".
        ce.SenceIcons = Rage(ce.FlairButton);
        ce.AttackButton = Btn("Attack", c, ce.Attack);
        ce.AttackCD = Filled("AttackCD", ce.AttackButton.transform);
        ce.AttackIcons = Rage(ce.AttackButton);

        BuffContainer bc = Ui("Buffs", c).AddComponent<BuffContainer>();
        // Each of the eight buffs, victim and hunter alike, gets its own slot and time filler.
        foreach (BuffList k in pairs)
        {
            BuffController b = Ui("Buff_" + k, bc.transform).AddComponent<BuffController>();
            b.ActiveBuff = k;
            b.Filler = Filled("Buff_" + k + "_Time", b.transform);
        }
        RootTargetsFilter rf = Ui("RootTargets", c).AddComponent<RootTargetsFilter>();
        rf.players = new List<RootPlayer>();
        // Four root buttons with IDs 0 to 3, each bound to its RootPlayer's Action.
        for (int i = 0; i < Prefabs.MaxPlayers + 2; i++)
        {
            Button b = Btn("Root" + i, rf.transform, null, false);
            RootPlayer r = b.gameObject.AddComponent<RootPlayer>();
            r.ID = i;
            r.cap = Img("Root" + i + "Cap", b.transform);
            b.onClick.AddListener(r.Action);
            rf.players.Add(r);
        }
        UseBar ub = Ui("UseBar", c).AddComponent<UseBar>();
        ub.filler = Filled("UseBarFill", ub.transform);
        ub.icon = Img("UseBarIcon", ub.transform);
        ub.normal_filler = ub.filler.sprite;
        ub.normal_icon = ub.icon.sprite;
        ub.h_filler = Spr("h_filler");
        ub.h_icon = Spr("h_icon");
        // The pick-up message starts hidden.
        PickUpMessage pm = Ui("PickUpMessage", c, false).AddComponent<PickUpMessage>();
        pm.Label = Txt("PickUpText", pm.transform);
        ce.PickUpMessage = pm;

        TouchInput ti = c.gameObject.AddComponent<TouchInput>();
        ti.canvas = c.GetComponent<Canvas>();
        ti.Stick = Ui("Stick", c).GetComponent<RectTransform>();
        // The stick area is 200 by 200 and its point 60 by 60.
        ti.Stick.sizeDelta = new Vector2(200, 200);
        ti.Stick.gameObject.AddComponent<Stick>();
        ti.StickPoint = Ui("StickPoint", ti.Stick).GetComponent<RectTransform>();
        ti.StickPoint.sizeDelta = new Vector2(60, 60);

        ce.DamageScreen = Img("DamageScreen", c);
        ce.DamageScreen.enabled = false;
        ce.CurseScreen = Img("CurseScreen", c);
        ce.CurseScreen.enabled = false;
        ce.DollBroken = Txt("DollBroken", c, "A doll is broken!", false).gameObject;
        // The rules button starts inactive and hides itself again when clicked.
        Button rules = Btn("Rules", c, null, false);
        rules.gameObject.AddComponent<Rules>().Label = Txt("RulesText", rules.transform);
        rules.onClick.AddListener(() => rules.gameObject.SetActive(false));
        ce.Rules = rules.gameObject;
        Btn("ExitOpen", c, ce.ExitOpen);
        ce.Exit = Ui("Exit", c, false);
        Btn("Leave", ce.Exit.transform, ce.LeaveGame);
        Btn("Stay", ce.Exit.transform, ce.ExitClose);

        ce.VictoryScreen = Ui("Victory", c, false);
        Txt("VictoryText", ce.VictoryScreen.transform);
        Txt("VictoryTitle", ce.VictoryScreen.transform, "Victory!");
        RankUpAnimation ra = Ui("RankUp", ce.VictoryScreen.transform).AddComponent<RankUpAnimation>();
        ra.Rank = Txt("RankUpRank", ra.transform);
        ra.Earned = Txt("RankUpEarned", ra.transform);
        ra.filler = Filled("RankUpPoints", ra.transform);
        ra.filler_earned = Filled("RankUpEarnedPoints", ra.transform);
        gm.RankUpAnimation = ra;
        // The lambda captures gm. The win button calls Exit(true) and the lose button calls
        // Exit(false).
        gm.exit_win = Anim(Btn("ExitWin", ce.VictoryScreen.transform, () => gm.Exit(true)));
        ce.LoseScreen = Ui("Lose", c, false);
        Txt("LoseText", ce.LoseScreen.transform);
        Txt("LoseTitle", ce.LoseScreen.transform, "You lose");
        gm.exit_lose = Anim(Btn("ExitLose", ce.LoseScreen.transform, () => gm.Exit(false)));
        ce.Loading = Img("Loading", c);
        Txt("LoadingText", ce.Loading.transform, "Loading...");
    }

    /// <summary>
    /// Has no parent, so the position is in world space.
    /// </summary>
    static BoxCollider Solid(string name, Vector3 position, Vector3 size)
    {
        BoxCollider b = Go(name).AddComponent<BoxCollider>();
        b.transform.position = position;
        b.size = size;
        return b;
    }

    /// <summary>
    /// Spaces count points evenly on a circle. The point is (r·sinθ, y, r·cosθ) with θ =
    /// 360·i/count. For 3 points at r = 45 that gives θ = 0, 120 and 240, so the second point is
    /// about (38.97, y, -22.5).
    /// </summary>
    static List<Transform> Points(string name, int count, float radius, float y)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < count; i++)
        {
            Transform t = Go(name + i).transform;
            t.position = Quaternion.Euler(0, 360f * i / count, 0) * new Vector3(0, 0, radius) + Vector3.up * y;
            list.Add(t);
        }
        return list;
    }

    /// <summary>
    /// The normal sprite is whatever Img gave the button, and the rage sprite is named from the
    /// button's name.
    /// </summary>
    static RageIcons Rage(Button b)
    {
        RageIcons r = b.gameObject.AddComponent<RageIcons>();
        r.Image = b.GetComponent<Image>();
        r.Normal = r.Image.sprite;
        r.Rage = Spr(b.name + "_rage");
        return r;
    }
}
