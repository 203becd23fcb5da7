/*
 * Runs one networked match on each client. Awake keeps a single static Instance, and Start tags
 * the local player with a role and a ready flag: the master client is the hunter and every other
 * client is a victim. Init spawns the local avatar and its networked phantom, and on the master
 * client it also spawns the chests and bots. The match ends through CheckEnd, which schedules
 * Victory or Lose once, three seconds later; both show a result screen with text_out's summary,
 * and only Victory awards rank points through RankUp. Exit and the disconnect callbacks leave the
 * room and load the menu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Set by the first GameManager to wake; Hunter and RootPlayer reach the match state through
    /// it.
    /// </summary>
    public static GameManager Instance;
    public Phantom phantom;
    public GameObject VictimPlayer;
    public GameObject HunterPlayer;
    public GameObject[] VictimBot;
    public GameObject HunterBot;
    /// <summary>
    /// Reset to an empty list in Init; its count picks the VictimBot prefab, and Hunter.attack_trap
    /// indexes it by a RootPlayer ID.
    /// </summary>
    public List<Victim> OtherVictims;
    /// <summary>
    /// Number of real chests the master places. Each placement removes a spawn point, so this must
    /// not exceed ChestSpawnPoints.Count.
    /// </summary>
    public int ChestCount;
    public List<Transform> ChestSpawnPoints;
    public List<Transform> HunterSpawnPoints;
    public List<Transform> VictimSpawnPoints;
    /// <summary>
    /// Victim score, shown by text_out and worth 20 rank points per doll in RankUp.
    /// </summary>
    public int CollectedDoll;
    public bool PlayerIsHunter;
    /// <summary>
    /// The scene's Hunter component; Init hands it the spawned hunter model's animators and
    /// first-person renderer switch.
    /// </summary>
    public Hunter Hunter;
    public Victim Victim;

    public bool GameStarted;
    /// <summary>
    /// Set by Victory or Lose so that a second outcome is ignored; Hunter.Update idles until
    /// GameStarted and after GameEnd.
    /// </summary>
    public bool GameEnd;

    private Hunter _hunter;
    private Roles role;

    public TextAnimation exit_win;
    public RankUpAnimation RankUpAnimation;
    public TextAnimation exit_lose;

    public AudioClip jump_clip;
    public AudioClip[] breath_clip;
    public AudioClip EndGameClip;

    /// <summary>
    /// Seconds since Init reset it, advanced in Update; text_out displays it and RankUp uses it for
    /// the time penalty.
    /// </summary>
    private float timer = 0;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Destroys only this component, not its GameObject, so Instance keeps pointing at the
            // first manager.
            Destroy(this);
        }
    }

    /// <summary>
    /// Stops the ambient menu audio and publishes this player's role; the Ready flag is stored as
    /// the string form of true.
    /// </summary>
    public void Start()
    {
        OnlineManager.Instance.audio_source_ambient.Stop();

        if (PhotonNetwork.player.IsMasterClient)
        {
            PhotonNetwork.player.SetCustomProperties(new Hashtable() {
                { "Role", Roles.Hunter.ToString() },
                { "Ready", true.ToString () } });
        }
        else
        {
            PhotonNetwork.player.SetCustomProperties(new Hashtable() {
                { "Role", Roles.Victim.ToString() },
                { "Ready", true.ToString () } });
        }
    }

    /// <summary>
    /// Pending end-of-match coroutine; a non-null value means an outcome is already scheduled, so
    /// CheckEnd ignores later calls.
    /// </summary>
    IEnumerator ending;

    void OnDestroy()
    {
        // Stops a scheduled Victory or Lose so it cannot run after this manager is gone.
        StopAllCoroutines();
    }

    /// <summary>
    /// Republishes the role and ready flag and logs the level and role start before spawning.
    /// OtherVictims must be reset before bot spawning indexes VictimBot by its count, and
    /// GameStarted is set last so Hunter.Update acts only on a fully spawned match.
    /// </summary>
    public void Init()
    {
        GAManager.instance.StartLevel(SceneManager.GetActiveScene().name);
        OnlineManager.Instance.DefRoom = string.Empty;
        timer = 0;
        if (!PlayerPrefs.HasKey("played"))
        {
            PlayerPrefs.SetString("played", "yes");
        }

        if (PhotonNetwork.player.IsMasterClient)
        {
            PhotonNetwork.player.SetCustomProperties(new Hashtable() {
                { "Role", Roles.Hunter.ToString() },
                { "Ready", true.ToString () } });

            GAManager.instance.StartLevelRole(Roles.Hunter, SceneManager.GetActiveScene().name);
        }
        else
        {
            PhotonNetwork.player.SetCustomProperties(new Hashtable() {
                { "Role", Roles.Victim.ToString() },
                { "Ready", true.ToString () } });

            GAManager.instance.StartLevelRole(Roles.Victim, SceneManager.GetActiveScene().name);
        }
        OtherVictims = new List<Victim>();

        CanvasElements.Instance.Init();

        SaveData.session_count++;

        GAManager.instance.StartLevelTimer();

        // Branches on the Role property written above, not on the master-client flag.
        if ((string)PhotonNetwork.player.CustomProperties["Role"] == Roles.Hunter.ToString())
        {
            GameObject _hunter = Instantiate(HunterPlayer);
            role = Roles.Hunter;
            _hunter.transform.position = HunterSpawnPoints[Random.Range(0, HunterSpawnPoints.Count)].position;
            PlayerIsHunter = true;
            // Created through the network so other clients see it, then parented to the local
            // Player so it follows the local avatar.
            phantom = PhotonNetwork.Instantiate("Phantom", Vector3.zero, Quaternion.identity, 0).GetComponent<Phantom>();
            phantom.transform.parent = Player.Instance.transform;
            // AnimHit later indexes these animators by attack id 0 to 2; SetMaxVictims recounts
            // the target and CheckVictimCount refreshes the counter.
            Hunter.animators = _hunter.GetComponentsInChildren<Animator>();
            Hunter.InvFP = _hunter.GetComponent<HunterInvisebleFP>();
            Hunter.SetMaxVictims();
            Hunter.CheckVictimCount();
        }
        else
        {
            GameObject _victim = Instantiate(VictimPlayer);
            role = Roles.Victim;
            int spawn = Random.Range(0, VictimSpawnPoints.Count);
            _victim.transform.position = VictimSpawnPoints[spawn].position;
            PlayerIsHunter = false;
            // A buffered RPC removes the chosen point on every client, including ones that join
            // later, so all lists shrink in the same order; with points [A, B, C], index 1 removes
            // B everywhere, and a later index 1 means C.
            photonView.RPC("SpawnVictim", PhotonTargets.AllBuffered, spawn);
            phantom = PhotonNetwork.Instantiate("PhantomVictim", Vector3.zero, Quaternion.identity, 0).GetComponent<Phantom>();
            phantom.transform.parent = Player.Instance.transform;
            Victim = phantom.GetComponent<Victim>();
        }

        if (PhotonNetwork.isMasterClient)
        {
            for (int i = 0; i < ChestCount; i++)
            {
                // A removed point cannot receive a second chest; with 6 points and ChestCount 4,
                // four chests are placed and the 2 remaining points get empty chests.
                int spawn = Random.Range(0, ChestSpawnPoints.Count);
                PhotonNetwork.Instantiate("Chest", ChestSpawnPoints[spawn].position, ChestSpawnPoints[spawn].rotation, 0);
                ChestSpawnPoints.RemoveAt(spawn);
            }

            for (int i = 0; i < ChestSpawnPoints.Count; i++)
            {
                PhotonNetwork.Instantiate("ChestEmpty", ChestSpawnPoints[i].position, ChestSpawnPoints[i].rotation, 0);
            }

            if ((string)PhotonNetwork.player.CustomProperties["Role"] == Roles.Hunter.ToString())
            {
                // Bot spawn points are not removed, so several bots can share one point.
                for (int i = 0; i < OnlineManager.Instance.bot_count; i++)
                {
                    GameObject bot = Instantiate(VictimBot[OtherVictims.Count]);
                    int rand = Random.Range(0, VictimSpawnPoints.Count - 1);
                    bot.transform.position = VictimSpawnPoints[rand].position;
                }
            }
            else
            {
                GameObject bot;
                int ind, rand;
                // The victim-side master spawns bot_count − 1 victim bots plus one hunter bot, so
                // bot_count bots in total either way.
                for (ind = 0; ind < OnlineManager.Instance.bot_count - 1; ind++)
                {
                    bot = Instantiate(VictimBot[OtherVictims.Count]);
                    rand = Random.Range(0, VictimSpawnPoints.Count - 1);
                    bot.transform.position = VictimSpawnPoints[rand].position;
                }

                bot = Instantiate(HunterBot);
                rand = Random.Range(0, HunterSpawnPoints.Count - 1);
                bot.transform.position = HunterSpawnPoints[rand].position;
            }
        }

        TouchInput.instance.Init();
        GameStarted = true;
    }

    private void Update()
    {
        timer += Time.deltaTime;
    }

    [PunRPC]
    public void SpawnVictim(int i)
    {
        // An index that is out of range on this client is only logged, so the RPC cannot throw on
        // a list that is already shorter.
        if (i >= 0 && i < VictimSpawnPoints.Count)
        {
            VictimSpawnPoints.RemoveAt(i);
        }
        else
        {
            Debug.LogError("ArgumetnException index out of range was here!");
        }
    }

    public void Victory()
    {
        // The GameEnd guard keeps Victory to a single run even when CheckEnd and Hunter.GetHit's
        // death path both schedule it.
        if (GameEnd)
            return;
        Player.Instance.JumpAS.clip = EndGameClip;
        Player.Instance.JumpAS.Play();

        CanvasElements.Instance.VictoryScreen.SetActive(true);
        CanvasElements.Instance.VictoryScreen.GetComponentInChildren<Text>().text = text_out();
        // RankUp runs before GameEnd is set and saves this win's points and win count; Lose has no
        // such step, so a loss saves nothing.
        RankUp();
        GameEnd = true;
        GAManager.instance.CompleteLevel(SceneManager.GetActiveScene().name);
    }

    public void Lose()
    {
        if (GameEnd)
            return;
        Player.Instance.JumpAS.clip = EndGameClip;
        Player.Instance.JumpAS.Play();

        CanvasElements.Instance.LoseScreen.SetActive(true);
        CanvasElements.Instance.LoseScreen.GetComponentInChildren<Text>().text = text_out();
        GameEnd = true;
        GAManager.instance.CompleteLevel(SceneManager.GetActiveScene().name);
    }

    private string text_out()
    { 
        // Whole seconds only, with minutes omitted under a minute: 135.7 gives "2m 15s " and 42.3
        // gives "42s ". A second line adds the role's score.
        int time = (int)timer;
        string out_text = string.Empty;
        if (time / 60 > 0)
        {
            out_text += time / 60;
            out_text += "m ";
        }
        out_text += time % 60;
        out_text += "s ";

        string message;
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            message = "Время: ";
        }
        else
        {
            message = "Time: ";
        }
        message += out_text + "\n";

        if (PlayerIsHunter)
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                message += "Жертв поймано: ";
            }
            else
            {
                message += "Victims catched: ";
            }
            message += Hunter.VictimCount;
        }
        else
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                message += "Кукол собрано: ";
            }
            else
            {
                message += "Collected dolls: ";
            }
            message += CollectedDoll;
        }

        return message;
    }

    /// <summary>
    /// Example for a hunter with GetTime 150 and 2 victims: 50 + (int)(200/3 = 66.67) = 116, with
    /// no penalty. Past 180, (timer − 180)/2.4 is subtracted, so a timer of 240 costs 25; the total
    /// can go negative. RankUpAnimation reads the pre-award SaveData values, so StartAnim must
    /// precede WinSession.
    /// </summary>
    public void RankUp()
    {
        int earned = 0;
        float time = GAManager.instance.GetTime();
        if (time < 300)
        {
            earned = 50;
        }
        if (PlayerIsHunter)
        {
            earned += (int)((Hunter.VictimCount * 100f) / 3f);
            SaveData.SetVictims(Hunter.VictimCount);
        }
        else
        {
            earned += (int)((CollectedDoll * 100f) / 5f);
            SaveData.SetDolls(CollectedDoll);
        }

        if (GAManager.instance.GetTime() > 180f)
        {
            earned -= (int)((timer - 180f) / 2.4f);
        }
        RankUpAnimation.StartAnim(earned);
        SaveData.WinSession(earned, PlayerIsHunter);
    }

    /// <summary>
    /// The chosen text animation calls Exit when it finishes.
    /// </summary>
    public void Exit(bool win)
    {
        TextAnimation ta;
        if (win)
        {
            ta = exit_win;
        }
        else
        {
            ta = exit_lose;
        }
        ta.Do(delegate
        {
            Exit();
        });
    }

    public void Exit()
    {
        GAManager.instance.SendLevelTime();
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.LeaveLobby();
        OnlineManager.Instance.exit_to_menu = true;
        SceneManager.LoadScene("menu");
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Only another player leaving counts, and only once the match has started.
        if (otherPlayer == PhotonNetwork.player)
            return;
        if (!GameStarted)
            return;

        // A hunter leaving means the victims win, so CheckEnd(false) gives victim clients Victory.
        if ((string)otherPlayer.CustomProperties["Role"] == Roles.Hunter.ToString())
        {
            CheckEnd(false);
        }
    }

    /// <summary>
    /// This client lost its connection: back to the menu.
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {
        // A victim client first removes its own marker from the Hunter's target, if that marker is
        // the current target.
        if (!PlayerIsHunter && phantom.victim_detection != null)
        {
            Hunter.ClearVictim(phantom.victim_detection.av);
        }
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.LeaveLobby();
        SceneManager.LoadScene("menu");
    }

    public void CheckEnd(bool hunter_win)
    {
        if (Instance == null)
            return;
        if (ending == null)
        {
            // Maps the winning side to this client; a hunter win is Victory on the hunter's client
            // and Lose on a victim's.
            if (hunter_win == PlayerIsHunter)
            {
                ending = wait(3, Victory);
            }
            else
            {
                ending = wait(3, Lose);
            }
            StartCoroutine(ending);
        }
    }

    IEnumerator wait(float t, System.Action action)
    {
        yield return new WaitForSeconds(t);
        if (action != null)
        {
            action();
        }

    }

    public void Jump()
    {
        // Jumps only from the ground; JumpAS is shared with the breath and end-game clips, so each
        // Play replaces whatever was sounding.
        if (Player.Instance.Controller.isGrounded)
        {
            Player.Instance.JumpAS.clip = jump_clip;
            Player.Instance.JumpAS.Play();
            Player.Instance.Controller.Jump();
        }
    }

    public void Crouch()
    {
        Player.Instance.JumpAS.clip = breath_clip[Random.Range(0, breath_clip.Length)];
        Player.Instance.JumpAS.Play();
    }
}
