using UnityEngine;

/// <summary>
/// A player's or bot's network body. On its owner it sits under the player's or bot's body and
/// sends that body's position, rotation, velocity and crouch state; on the other clients it makes
/// a body from its model prefab, parents itself under it and moves it.
/// </summary>
public class Phantom : Photon.MonoBehaviour
{
    public GameObject model;
    public bool bot;
    public BotVictim bot_victim;
    public Victim victim;
    public VictimDetection victim_detection;

    public AudioSource audio_source;
    public AudioClip[] Pain;
    public AudioClip[] Death;

    /// <summary>
    /// Movement direction in the body's frame, in radians: forward gives pi/2, right gives 0.
    /// </summary>
    public float AnimAngle;
    public bool Crouch;

    private Transform body;
    private Rigidbody rigid;
    private GameObject made_body;

    private Vector3 net_position;
    private Quaternion net_rotation = Quaternion.identity;
    private Vector3 net_velocity;
    private bool received, placed;

    void Awake()
    {
        victim = GetComponent<Victim>();
        if (victim != null)
        {
            victim.phantom = this;
        }
    }

    /// <summary>
    /// Runs after the owner has parented the phantom under its body.
    /// </summary>
    void Start()
    {
        if (photonView.isMine)
        {
            body = transform.parent;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            // Bots are seen by the other players, so their victims get markers here too.
            if (bot && victim != null)
            {
                init_detection(body.gameObject);
            }
        }
        else
        {
            made_body = Instantiate(model);
            body = made_body.transform;
            body.position = transform.position;
            body.rotation = transform.rotation;
            transform.SetParent(body, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            if (victim != null)
            {
                VictimAnimation anim = made_body.GetComponent<VictimAnimation>();
                if (anim != null)
                {
                    anim.phantom = this;
                }
                init_detection(made_body);
            }
            else
            {
                HunterAnimation anim = made_body.GetComponent<HunterAnimation>();
                if (anim != null)
                {
                    anim.phantom = this;
                }
            }
        }
        if (body != null)
        {
            rigid = body.GetComponent<Rigidbody>();
        }
        if (victim == null)
        {
            Hunter hunter = GameManager.Instance.Hunter;
            hunter.Phantom = this;
            // Victims see the hunter through its body's animators.
            if (!GameManager.Instance.PlayerIsHunter && body != null)
            {
                hunter.Anim = body.GetComponent<HunterAnimation>();
                hunter.animators = body.GetComponentsInChildren<Animator>();
            }
        }
    }

    void init_detection(GameObject target)
    {
        victim_detection = target.GetComponentInChildren<VictimDetection>();
        if (victim_detection != null)
        {
            victim_detection.phantom = this;
            victim_detection.Init();
        }
    }

    void OnDestroy()
    {
        if (made_body != null)
        {
            Destroy(made_body);
        }
    }

    void Update()
    {
        if (body == null)
        {
            return;
        }
        Vector3 velocity;
        if (photonView.isMine)
        {
            velocity = rigid != null ? rigid.velocity : Vector3.zero;
            Crouch = !bot && Player.Instance != null && Player.Instance.Controller.Pose == CharacterPose.Crouch;
        }
        else
        {
            velocity = net_velocity;
            // The first state places the body at once instead of sliding it from the origin.
            if (received && !placed)
            {
                placed = true;
                body.position = net_position;
                body.rotation = net_rotation;
            }
            else if (received)
            {
                body.position = Vector3.Lerp(body.position, net_position, Time.deltaTime * 10);
                body.rotation = Quaternion.Slerp(body.rotation, net_rotation, Time.deltaTime * 10);
            }
            if (rigid != null)
            {
                rigid.velocity = velocity;
            }
        }
        Vector3 local = body.InverseTransformDirection(velocity);
        AnimAngle = Mathf.Atan2(local.z, local.x);
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            Transform t = body != null ? body : transform;
            stream.SendNext(t.position);
            stream.SendNext(t.rotation);
            stream.SendNext(rigid != null ? rigid.velocity : Vector3.zero);
            stream.SendNext(Crouch);
        }
        else
        {
            net_position = (Vector3)stream.ReceiveNext();
            net_rotation = (Quaternion)stream.ReceiveNext();
            net_velocity = (Vector3)stream.ReceiveNext();
            Crouch = (bool)stream.ReceiveNext();
            received = true;
        }
    }
}
