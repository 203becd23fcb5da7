/*
 * Keeps one hunter's state and combat: HP that drains over time, an attack cooldown that cycles
 * three attack animations, invisibility and sense modes, and a target chosen as the nearest victim
 * marker. Networked effects travel through the AnimHit, Invise and GetHit RPCs, and GetHit is also
 * called locally. When the victim count reaches max_players, CheckEnd(true) is requested; when HP
 * reaches zero, Victory is scheduled on victim clients and Lose on the hunter client. Update does
 * nothing before GameStarted or after GameEnd.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Hunter : Photon.MonoBehaviour {

    public float AimRange = 25;
    public float AttackRange = 10;
    public float attack_cd = 1.5f;
    public bool[] attacks = new bool[3];
    public float AttackSpeed = 1;

    /// <summary>
    /// Passed to Victim.HitVictim when an attack lands.
    /// </summary>
    private float damage = 16;
    private float global_cd = 0.5f;
    private float timer_attack;
    private int attack_id;
    private int victim_count = 0;
    /// <summary>
    /// Fill removed per second from the current doll image; a full image lasts about 67 s, so five
    /// HP drain in roughly 333 s.
    /// </summary>
    private float autodamage = 0.015f;
    public HunterAnimation Anim;
    public HunterInvisebleFP InvFP;
    public Animator[] animators;
    public Phantom Phantom;

    public AudioClip Pain;
    public AudioClip SenceAudio;

    public AttackVictim AttackVictim;

    private float current_cd = 0;

    public bool Sense;
    public bool SenseRootAttack;
    private bool invisible;

    public RootTargetsFilter filter;

    public Color Target;
    public Color AttackTarget;

    /// <summary>
    /// Victims needed for a hunter win: bot count plus the other players.
    /// </summary>
    private int max_players;

    public int VictimCount
    {
        get { return victim_count; }
        // Each assignment refreshes the counter and checks for the win.
        set 
        { 
            victim_count = value;
            CheckVictimCount();
        }
    }

    public void CheckVictimCount()
    {
        if (GameManager.Instance.PlayerIsHunter && CanvasElements.Instance != null)
        {
            // Counter on the hunter's screen, such as "2 / 4".
            CanvasElements.Instance.VictimCount.text = victim_count + " / " + max_players;
        }
        if (victim_count >= max_players)
        {
            // Can fire on every later check; CheckEnd schedules the outcome only once.
            GameManager.Instance.CheckEnd(true);
        }
    }

    public void SetMaxVictims()
    {
        // Recomputed after spawning so the count reflects the players present then rather than at
        // Awake.
        max_players = OnlineManager.Instance.bot_count + PhotonNetwork.otherPlayers.Length;
    }

    void Awake()
    {
        max_players = OnlineManager.Instance.bot_count + PhotonNetwork.otherPlayers.Length;
    }

    void Start()
    {
        HP = 5;
        if (!GameManager.Instance.PlayerIsHunter)
        {
            CanvasElements.Instance.HpHunter.text = HP + " / " + 5;
        }
        else 
        {
            var imgs = CanvasElements.Instance.DollLeft;
            // The hunter's screen hides doll images from index HP onward, so any image beyond the
            // fifth is off.
            for (int i = HP; i < imgs.Length; i++)
            {
                imgs[i].gameObject.SetActive(false);
            }
        }
        CheckVictimCount();
    }

    public int HP { get; private set; }
    public bool Dead { get; private set; }

    void Update()
    {
        if (GameManager.Instance.GameEnd || !GameManager.Instance.GameStarted)
            return;

        if (GameManager.Instance.PlayerIsHunter && AttackVictim != null)
        {
            check_attack_victim();
        }

        if (current_cd > 0)
        {
            // AttackSpeed scales recovery; at 2 the cooldown ends twice as fast. With attack_cd
            // 1.5 and 0.75 left, the fill is 0.5.
            current_cd -= Time.deltaTime * AttackSpeed;
            CanvasElements.Instance.AttackCD.fillAmount = 1 - current_cd / attack_cd;
        }

        if (HP > 0)
        {
            // Drains the image of the last remaining HP; once it empties, GetHit takes that HP.
            Image img = CanvasElements.Instance.DollLeft[HP - 1];
            img.fillAmount -= autodamage * Time.deltaTime;
            if(img.fillAmount <= 0)
            {
                GetHit();
            }
        }
    }

    public void Attack(Victim victim, Transform victim_t)
    {
        if (current_cd <= 0)
        {
            attack(victim, victim_t, attack_id);
            // Cycles 0, 1, 2, 0 and picks the animator that AnimHit triggers.
            attack_id = (attack_id + 1) % 3;

            Phantom.audio_source.clip = AttackAudio;
            Phantom.audio_source.volume = 0.5f;
            Phantom.audio_source.Play();

            current_cd = attack_cd;

            if (OnAttack != null)
            {
                OnAttack();
            }
        }
    }

    public void attack_trap(int id)
    {
        // id indexes GameManager.OtherVictims and must be below its count.
        GameManager.Instance.OtherVictims[id].TrapVictim(GameManager.Instance.OtherVictims[id].photonView.owner);
        if (OnCurseAttack != null)
        {
            OnCurseAttack();
        }
    }

    void attack(Victim v, Transform victim_t, int i)
    {
        // Compares squared distances; an AttackRange of 10 hits within 100 squared units. The
        // animation RPC is sent even when out of range, so misses still animate.
        if ((victim_t.position - Player.Instance.transform.position).sqrMagnitude < AttackRange * AttackRange)
        {
            v.HitVictim(damage, v.photonView.owner);
        }
        photonView.RPC("AnimHit", PhotonTargets.AllBuffered, i);
    }

    public void ChangeInviseState(bool state)
    {
        photonView.RPC("Invise", PhotonTargets.AllBuffered, state);
    }

    [PunRPC]
    public void Invise(bool state)
    {
        // A true state hides the model: the third-person animation when present, otherwise the
        // first-person renderers.
        if (Anim != null)
        {
            Anim.Invise(!state);
            invisible = state;
        }
        else
        {
            InvFP.Invise(!state);
        }
    }

    [PunRPC]
    public void AnimHit(int i)
    {
        animators[i].SetTrigger("attack");
    }

    [PunRPC]
    public void GetHit()
    {
        // Dead stops repeated hits, so HP never drops below zero.
        if (Dead)
            return;

        HP -= 1;
        if(HP < 1)
            Dead = true;
        if (GameManager.Instance.PlayerIsHunter)
        {
            CanvasElements.Instance.DollBroken.SetActive(true);
            // The broken-doll banner stays for 2.5 s.
            StartCoroutine(wait(2.5f, delegate
            {
                CanvasElements.Instance.DollBroken.SetActive(false);
            }));
            Player.Instance.JumpAS.Play();
        }

        Phantom.audio_source.clip = Pain;
        Phantom.audio_source.volume = 0.8f;
        Phantom.audio_source.Play();

        // Victory and Lose each ignore a call after GameEnd, so this schedules harmlessly
        // alongside CheckEnd.
        if (Dead)
        {
            if (!GameManager.Instance.PlayerIsHunter)
            {
                StartCoroutine(wait(3, GameManager.Instance.Victory));
            }
            else
            {
                StartCoroutine(wait(3, GameManager.Instance.Lose));
            }
        }

        if (!GameManager.Instance.PlayerIsHunter)
        {
            CanvasElements.Instance.HpHunter.text = HP + " / " + 5;
        }
        else
        {
            var imgs = CanvasElements.Instance.DollLeft;
            // With HP 3, images 3 and 4 are hidden.
            for (int i = HP; i < imgs.Length; i++)
            {
                imgs[i].gameObject.SetActive(false);
            }
        }
    }

    public void HitHunter()
    {
        GetHit();
    }

    IEnumerator wait(float t, Action action)
    {
        yield return new WaitForSeconds(t);
        if (action != null)
        {
            action();
        }
    }

    public void ActiveSence(bool activate)
    {
        Sense = activate;
        if (activate)
        {
            // Sense widens AimRange from 25 to 800 until it is switched off.
            AimRange = 800;

            Phantom.audio_source.clip = SenceAudio;
            Phantom.audio_source.volume = 0.5f;
            Phantom.audio_source.Play();
        }
        else
        {
            AimRange = 25;
        }
    }

    public AudioClip AttackAudio;

    /// <summary>
    /// Keeps the nearer of the current and offered markers; an equal distance keeps the current
    /// one. The replaced marker returns to the Target colour and normal scale.
    /// </summary>
    public void CheckVictim(AttackVictim av)
    {
        if (AttackVictim != null)
        {
            if (AttackVictim == av)
                return;
            Vector3 player_pos = Player.Instance.transform.position;
            Vector3 dir_v1 = (AttackVictim.victim_detection.transform.position - player_pos);
            Vector3 dir_v2 = (av.victim_detection.transform.position - player_pos);
            if (dir_v1.sqrMagnitude > dir_v2.sqrMagnitude)
            {
                AttackVictim.image.color = Target;
                AttackVictim.image.transform.localScale = Vector3.one;
                AttackVictim = av;
            }
        }
        else
        {
            AttackVictim = av;
        }
    }

    public void ClearVictim(AttackVictim av)
    {
        // Only the current target is cleared; any other marker is ignored.
        if (AttackVictim == av)
        {
            AttackVictim.image.color = Target;
            AttackVictim.image.transform.localScale = Vector3.one;
            AttackVictim = null;
        }
    }

    void check_attack_victim()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            AttackVictim.Action();
        }

        if (AttackVictim.victim_detection == null)
            return;

        // An in-range target turns AttackTarget and grows 1.5 times; out of range it returns to
        // normal.
        if ((AttackVictim.victim_detection.transform.position - Player.Instance.transform.position).sqrMagnitude < AttackRange * AttackRange)
        {
            AttackVictim.image.color = AttackTarget;
            AttackVictim.image.transform.localScale = Vector3.one * 1.5f;
        }
        else
        {
            AttackVictim.image.transform.localScale = Vector3.one;
            AttackVictim.image.color = Target;
        }
    }

    /// <summary>
    /// Button path; same action as Space in check_attack_victim.
    /// </summary>
    public void Attack()
    {
        if (AttackVictim != null)
        {
            AttackVictim.Action();
        }
    }

    public System.Action OnAttack, OnCurseAttack;
}
