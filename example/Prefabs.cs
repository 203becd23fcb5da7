// Prefabs of the example: players, bots, their network phantoms, chests, markers and the Resources.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

/// <summary>
/// Holds the templates that Register builds once. The four public GameObject fields are read by the
/// game scene builder to fill the GameManager. attackMarker is a private template that every victim
/// body stores, so it must exist before any Body call.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Sizes several lists elsewhere. There are MaxPlayers + 2 = 4 victim bot slots and root
    /// buttons, MaxPlayers + 3 = 5 victim spawn points, and the lobby's PlayersCount.
    /// </summary>
    public const int MaxPlayers = 2;
    /// <summary>
    /// Put on each player root and left out of the MoveController jump check mask, so the jump
    /// check never hits the player's own layer.
    /// </summary>
    public const int PlayerLayer = 8;
    public static GameObject VictimPlayer, HunterPlayer, VictimBot, HunterBot;
    /// <summary>
    /// One marker template shared by every victim body as its circle_prefab.
    /// </summary>
    static GameObject attackMarker;

    /// <summary>
    /// Order matters here. The attack marker comes first because Body hands it to victim bodies.
    /// The non-bot bodies come next because the phantoms reuse them as models.
    /// </summary>
    public static void Register()
    {
        attackMarker = Marker("AttackMarker");
        AttackVictim av = attackMarker.AddComponent<AttackVictim>();
        // The AttackVictim gets the Image that Marker put on the same object.
        av.image = attackMarker.GetComponent<Image>();
        attackMarker.GetComponent<Button>().onClick.AddPersistentListener(av, "Action");
        // These two non-bot bodies are kept only as phantom models and are not stored in fields.
        GameObject victimBody = Body("VictimBody", false, false), hunterBody = Body("HunterBody", true, false);
        VictimBot = Body("VictimBot", false, true);
        HunterBot = Body("HunterBot", true, true);
        VictimPlayer = Player("VictimPlayer", false);
        HunterPlayer = Player("HunterPlayer", true);
        // Each phantom pairs a body with victim and bot flags. "Phantom" is the hunter body with
        // neither flag. "PhantomVictimBot" is the victim body with both flags, so it alone among
        // the bot phantoms gets a Victim component. Bot phantoms still use the non-bot bodies.
        Host.RegisterResource("Phantom", Phantom("Phantom", hunterBody, false, false));
        Host.RegisterResource("PhantomHunterBot", Phantom("PhantomHunterBot", hunterBody, false, true));
        Host.RegisterResource("PhantomVictim", Phantom("PhantomVictim", victimBody, true, false));
        Host.RegisterResource("PhantomVictimBot", Phantom("PhantomVictimBot", victimBody, true, true));
        // The "Chest" variant gets a lock, a doll and an aid item. "ChestEmpty" stops after its
        // collider.
        Host.RegisterResource("Chest", Chest("Chest", true));
        Host.RegisterResource("ChestEmpty", Chest("ChestEmpty", false));
        // These clips are registered under the same names they are created with.
        foreach (string s in new[] { "backgroundBreath", "breath" }) Host.RegisterResource(s, Clip(s));
        // Five poses times two sides makes ten resources. Each name is the side, the pose and
        // "/1", for example "LeftStep__Crouch_Run/1". The clip itself is named without the "/1".
        foreach (string k in new[] { "Stand", "Stand_Run", "Crouch", "Crouch_Run", "Crawl" })
            foreach (string side in new[] { "LeftStep__", "RightStep__" }) Host.RegisterResource(side + k + "/1", Clip(side + k));
    }

    /// <summary>
    /// Builds the room row template used by the menu's room list. The row's own button is bound to
    /// "Connect" on the RoomInLobby. The password button is bound to "Open" on the given
    /// EnterInRoom with r as its argument.
    /// </summary>
    public static RoomInLobby RoomRow(EnterInRoom password)
    {
        GameObject g = Marker("Room");
        RoomInLobby r = g.AddComponent<RoomInLobby>();
        r.NameLabel = Txt("RoomRowName", g.transform);
        r.PlayerLabel = Txt("RoomRowPlayers", g.transform);
        g.GetComponent<Button>().onClick.AddPersistentListener(r, "Connect");
        // Btn gets a null action, so this persistent listener is the button's only one.
        Btn("RoomPassword", g.transform, null).onClick.AddPersistentListener(password, "Open", r);
        return r;
    }

    /// <summary>
    /// Gives a template a RectTransform, an Image whose sprite has the marker's name, and a Button
    /// with no listener. Callers add the click target.
    /// </summary>
    static GameObject Marker(string name)
    {
        GameObject g = Host.Template(name);
        g.AddComponent<RectTransform>();
        g.AddComponent<Image>().sprite = Spr(name);
        g.AddComponent<Button>();
        return g;
    }

    /// <summary>
    /// Builds a chest item as a child 0.3 units up. It shares the chest's collider, gets a
    /// detection component and a marker, and the marker's button is bound to action on a component
    /// of type marker added to that marker.
    /// </summary>
    static GameObject Item(string name, Transform parent, Collider col, System.Type marker, string action)
    {
        GameObject g = Go(name, parent);
        g.transform.localPosition = new Vector3(0, 0.3f, 0);
        g.AddComponent<MeshRenderer>();
        g.AddComponent<PhotonView>();
        // Only the exact name "doll" selects DollDetection and "DollMarker". Any other name gets
        // AidDetection and "AidMarker".
        ItemDetection d = (ItemDetection)g.AddComponent(name == "doll" ? typeof(DollDetection) : typeof(AidDetection));
        d.col = col;
        d.TargetObj = g;
        d.sfx = Clip(name);
        d.circle_prefab = Marker(name == "doll" ? "DollMarker" : "AidMarker");
        Component m = d.circle_prefab.AddComponent(marker);
        // AidDetection.activation later reads TakeAid from its button, so the aid item must be
        // given typeof(TakeAid) here.
        d.circle_prefab.GetComponent<Button>().onClick.AddPersistentListener(m, action);
        return g;
    }

    /// <summary>
    /// The box spans local height 0 to 1 by default, centred at 0.5, and the lock sits at that same
    /// centre.
    /// </summary>
    static GameObject Chest(string name, bool full)
    {
        GameObject g = Host.Template(name);
        g.AddComponent<Animator>();
        g.AddComponent<PhotonView>();
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.5f, 0);
        // An empty chest keeps only its Animator, PhotonView and collider.
        if (!full) return g;
        GameObject l = Go("lock", g.transform);
        l.transform.localPosition = new Vector3(0, 0.5f, 0);
        l.AddComponent<MeshRenderer>();
        l.AddComponent<PhotonView>();
        ChestDetection cd = l.AddComponent<ChestDetection>();
        // The lock, the doll and the aid all detect through this one box collider.
        cd.col = box;
        cd.TargetObj = l;
        cd.source = l.AddComponent<AudioSource>();
        cd.clip_open = Clip("open");
        cd.clip_open_lock = Clip("open_lock");
        cd.color = Color.red;
        GameObject mk = Marker("ChestMarker");
        cd.circle_prefab = mk;
        OpenChest oc = mk.AddComponent<OpenChest>();
        oc.ChestIcon = Img("ChestIcon", mk.transform);
        oc.Arrow = Img("Arrow", mk.transform);
        mk.GetComponent<Button>().onClick.AddPersistentListener(oc, "Action");
        // The button then tints ChestIcon rather than the marker's own Image.
        mk.GetComponent<Button>().targetGraphic = oc.ChestIcon;
        CircleAnimation ca = mk.AddComponent<CircleAnimation>();
        ca.image = oc.ChestIcon;
        ca.white = Spr("white");
        ca.red = Spr("red");
        // Only the doll gets a particle child, "pillar", stored on its DollDetection.
        GameObject doll = Item("doll", g.transform, box, typeof(TakeDoll), "Action");
        DollDetection dd = doll.GetComponent<DollDetection>();
        dd.pillar = Add<ParticleSystem>("pillar", doll.transform);
        cd.doll = dd;
        cd.aid = Item("aid", g.transform, box, typeof(TakeAid), "Action").GetComponent<AidDetection>();
        return g;
    }

    /// <summary>
    /// Builds a character body tagged by role. Its 4.5-high capsule matches the player's capsule.
    /// Hunters get tentacle animators and renderers. Victims get a VictimDetection that shows
    /// attackMarker. Only bot bodies get a movement component, with speed 4 for a hunter and 3 for
    /// a victim.
    /// </summary>
    static GameObject Body(string name, bool hunter, bool bot)
    {
        GameObject g = Host.Template(name);
        g.tag = hunter ? "Hunter" : "Victim";
        Rigidbody rb = g.AddComponent<Rigidbody>();
        rb.constraints = RigidbodyConstraints.FreezeRotation;
        // Only bot bodies are moved by the physics engine. Non-bot bodies are kinematic.
        rb.isKinematic = !bot;
        CapsuleCollider col = g.AddComponent<CapsuleCollider>();
        col.height = 4.5f;
        Animator anim = g.AddComponent<Animator>();
        if (hunter)
        {
            HunterAnimation ha = g.AddComponent<HunterAnimation>();
            ha.anim = anim;
            ha.rigid = rb;
            ha.Tentacles = new[] { Add<Animator>("tentacle_left", g.transform), Add<Animator>("tentacle_right", g.transform) };
            ha.renderers = new[] { Add<SkinnedMeshRenderer>("mesh", g.transform) };
            // The particles child starts inactive.
            ha.particles = Go("particles", g.transform, false);
            if (bot) { BotHunter b = g.AddComponent<BotHunter>(); b.rigid = rb; b.speed = 4; }
        }
        else
        {
            VictimAnimation va = g.AddComponent<VictimAnimation>();
            va.anim = anim;
            va.rigid = rb;
            va.col = col;
            va.mat = new PhysicMaterial();
            g.AddComponent<MeshRenderer>();
            VictimDetection vd = g.AddComponent<VictimDetection>();
            vd.TargetObj = g;
            vd.col = col;
            // Reads the static set at the top of Register, so Body must not run before it.
            vd.circle_prefab = attackMarker;
            if (bot) { BotVictim b = g.AddComponent<BotVictim>(); b.rigid = rb; b.speed = 3; }
        }
        return g;
    }

    static GameObject Phantom(string name, GameObject body, bool victim, bool bot)
    {
        GameObject g = Host.Template(name);
        g.AddComponent<PhotonView>();
        Phantom p = g.AddComponent<Phantom>();
        p.bot = bot;
        p.model = body;
        p.audio_source = g.AddComponent<AudioSource>();
        p.Pain = new[] { Clip("pain1"), Clip("pain2") };
        p.Death = new[] { Clip("death") };
        // Sets p.victim and points the new Victim's phantom back at p in one expression.
        if (victim) (p.victim = g.AddComponent<Victim>()).phantom = p;
        return g;
    }

    /// <summary>
    /// Builds a local player. The hierarchy runs root, then "vertical" (head height), "slope",
    /// "bobbing", "Camera" and "hand". MoveController rotates vertical and slope, and HeadBobbing
    /// moves the level below them.
    /// </summary>
    static GameObject Player(string name, bool hunter)
    {
        GameObject g = Host.Template(name);
        g.tag = "Player";
        g.layer = PlayerLayer;
        Transform t = g.transform;
        Player p = g.AddComponent<Player>();
        p.Body = g.AddComponent<Rigidbody>();
        p.Body.constraints = RigidbodyConstraints.FreezeRotation;
        p.BodyCollider = g.AddComponent<CapsuleCollider>();
        p.BodyCollider.height = 4.5f;
        p.pl_out = new PhysicMaterial();
        MoveController mc = g.AddComponent<MoveController>();
        p.Controller = mc;
        mc._body = p.Body;
        mc._collider = p.BodyCollider;
        mc._transform = t;
        mc.Sensitivity = 0.2f;
        mc.YSensitivity = 1;
        mc.ViewAngle = 80;
        mc.WalkSpeed = hunter ? 6 : 5;
        // Clears layers 2 and 8 from the mask: 1<<2 is 4 and 1<<8 is 256, so the mask is ~260,
        // which is -261. Layer 2 is Unity's Ignore Raycast layer, which SceneGame gives to bushes
        // and pickups.
        mc.JumpCheckMask = ~(1 << 2 | 1 << PlayerLayer);
        p.Actions = g.AddComponent<PlayerActions>();
        // The head heights are local y 1.8 standing, 0.6 crouching and 0 crawling.
        Transform stand = Pos("head_stand_position", t, 1.8f), crouch = Pos("head_crouch_position", t, 0.6f), crawl = Pos("head_crawl_position", t, 0);
        GameObject vertical = Go("vertical", t);
        // The head starts at standing height.
        vertical.transform.localPosition = stand.localPosition;
        HeadLeveling hl = vertical.AddComponent<HeadLeveling>();
        hl.Stand = stand;
        hl.Crouch = crouch;
        hl.Crawl = crawl;
        p.Head = hl;
        mc.VerticalCameraRotation = vertical.transform;
        GameObject slope = Go("slope", vertical.transform);
        mc.SlopeCameraRotation = slope.transform;
        HeadBobbing hb = Add<HeadBobbing>("bobbing", slope.transform);
        hb.BobbingStages = new List<BobbingStructure>();
        // Builds four stages with no "Crawl" stage. Run stages last 0.5 s and the others 0.8 s.
        // The vertical curve peaks at 0.25 and 0.75, so the head bobs twice per period, scaled by
        // 0.1. The slope curve goes to +1 then -1 once, scaled by 1.
        foreach (string k in new[] { "Stand", "Stand_Run", "Crouch", "Crouch_Run" })
            hb.BobbingStages.Add(new BobbingStructure
            {
                key = k, period = k.EndsWith("Run") ? 0.5f : 0.8f, vertical_amplitude = 0.1f, slope_amplitude = 1,
                vertical = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.5f, 0), new Keyframe(0.75f, 1), new Keyframe(1, 0)),
                slope = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.75f, -1), new Keyframe(1, 0))
            });
        // The camera sits under the bobbing object and is tagged "MainCamera".
        GameObject cam = Go("Camera", hb.transform);
        cam.tag = "MainCamera";
        p.camera = cam.AddComponent<Camera>();
        p.Hand = Go("hand", cam.transform).transform;
        SceneSpecificSettings ss = g.AddComponent<SceneSpecificSettings>();
        ss.PlayerCamera = p.camera;
        ss.Lantern = cam.AddComponent<Light>();
        // The rain object starts inactive.
        ss.Rain = Go("Rain", t, false);
        if (hunter)
        {
            HunterInvisebleFP inv = g.AddComponent<HunterInvisebleFP>();
            inv.renderes = new SkinnedMeshRenderer[3];
            // A hunter gets three hands under the camera, each with an Animator and a
            // SkinnedMeshRenderer. Only the renderers are kept.
            for (int i = 0; i < 3; i++) inv.renderes[i] = Add<Animator>("hand" + i, cam.transform).gameObject.AddComponent<SkinnedMeshRenderer>();
        }
        // Src names each clip after its object, so these sources get clips named "as_left_step"
        // and so on.
        p.LeftStepAS = Src("as_left_step", t);
        p.RightStepAS = Src("as_right_step", t);
        p.JumpAS = Src("as_jump", t);
        PlayerVoice pv = g.AddComponent<PlayerVoice>();
        pv.VoiceAS = Src("as_voice", t);
        pv.Pain = new[] { Clip("pain1"), Clip("pain2") };
        p.Voice = pv;
        AudioSource heart = Src("as_heart", t);
        heart.clip = Clip("heartbeat");
        // The heartbeat loops and starts on its own when the object wakes.
        heart.loop = heart.playOnAwake = true;
        HpMeter hm = heart.gameObject.AddComponent<HpMeter>();
        hm.Pitch = new Vector2(1, 1.6f);
        return g;
    }

    /// <summary>
    /// Makes an empty marker child at local (0, y, 0).
    /// </summary>
    static Transform Pos(string name, Transform parent, float y)
    {
        Transform t = Go(name, parent).transform;
        t.localPosition = new Vector3(0, y, 0);
        return t;
    }
}
