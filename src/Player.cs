/*
 * Holds the player's health, stress, state flags and component links, and publishes itself as the
 * static Instance that the other player scripts read. Update recomputes the main camera's frustum
 * planes each frame and calls Death once Hp equals 0; unless Immortal, Death frees the rigidbody,
 * disables the control components and this one, and swaps the collider material. Damage, AddHp and
 * SetStress clamp their results to 0..100. FillReferences wires the links from the hierarchy.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    [Header("    Cheat")]
    public bool Immortal;
    [Header("    Links")]
    public static Player Instance;
    public Camera camera;
    public HeadLeveling Head;
    public MoveController Controller;
    public PlayerActions Actions;
    public PlayerVoice Voice;
    [HideInInspector]
    public Rigidbody Body;
    public CapsuleCollider BodyCollider;
    public PhysicMaterial pl_out;

    [Header("    Base")]
    public bool Dead = false;
    [Range(0, 100)]
    public float Stress = 0;
    [Range(0, 100)]
    public float Hp = 100;
    [Range(0, 5)]
    public float HitSensitivity = 1;
    public float SharpImpactSensivity = 1.5f;    
    public float HeadHeight = 0.7f;
    [Range(0,1)]
    public float StepVolume = 1;

    public Transform Hand;

    [Header("    States")]
    [HideInInspector]
    public bool Talking;
    [HideInInspector]
    public bool Breathing;
    [HideInInspector]
    public bool Dying;

    [Header("    Sounds")]
    public AudioSource LeftStepAS;
    public AudioSource RightStepAS;
    public AudioSource JumpAS;

    [Header("    Screamers")]
    public LayerMask ScreamerCheckmask;

    public Plane[] Planes = new Plane[0];
    [HideInInspector]
    public bool move = true;
    [HideInInspector]
    public bool sight = true;
    [HideInInspector]
    public bool control = true;

    void Awake()
    {
        // Set in Awake so other scripts can use it from their Start; cleared in OnDestroy.
        Instance = this;
        Stress = 0;

    }

    void OnDestroy()
    {
        Instance = null;
    }
    // Update is called once per frame
    void Update()
    {
        Planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);   
        // Damage clamps at 0, so Hp lands on exactly 0 and this equality fires.
        if (Hp == 0)
            Death();
    }

    void Death()
    {
        if (Immortal)
            return;
        Debug.Log("Player is dead");
        if (!Dead)
        {
            Dead = true;
            // Freeing every axis lets the body fall and tumble under gravity.
            Body.constraints = RigidbodyConstraints.None;
            Body.useGravity = true;
            if (Actions != null)
                Actions.enabled = false;
            Controller.enabled = false;
            enabled = false;
            BodyCollider.material = pl_out;
            BodyCollider.enabled = false;
            BodyCollider.enabled = true;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        
    }

    public bool EnableAllControl
    {
        // Sets all three input gates together, e.g. false stops movement, hotkeys and look at
        // once.
        set { move = control = sight = value; }
    }

    public void Damage(float damage)
    {
        Hp = Mathf.Clamp(Hp - damage, 0, 100);
    }

    public void DamageImpact(float impact)
    {
        // Impact is a fraction of max HP, e.g. 0.25 deals 25 damage.
        Damage(impact * GetMaxHp());
    }

    public void SetStress(float d_stress)
    {
        Stress = Mathf.Clamp(Stress + d_stress, 0, 100);
    }

    public float GetMaxHp()
    {
        return 100;
    }
     //# Public
    public void AddHp(float hp)
    {
        Hp = Mathf.Clamp(Hp + hp, 0, 100);
    }

    public void FillReferences()
    {

        Instance = this;
        camera = GetComponentInChildren<Camera>();
        Controller = GetComponentInChildren<MoveController>();
        Actions = GetComponent<PlayerActions>();
        Body = GetComponentInChildren<Rigidbody>();
        BodyCollider = GetComponentInChildren<CapsuleCollider>();
        Head = GetComponentInChildren<HeadLeveling>();

        AudioSource[] sources = GetComponentsInChildren<AudioSource>();
        // Step and jump sources are taken by their order among the child AudioSources, so at least
        // three are needed.
        LeftStepAS = sources[0];
        RightStepAS = sources[1];
        JumpAS = sources[2];


    }
}
