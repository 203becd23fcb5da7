/*
 * First-person movement for a rigidbody capsule: look input, walking with run, crouch and crawl
 * speed multipliers, jumping, ground and headroom probes, and pose changes that resize the
 * collider. Each frame Update probes headroom, reads look and hotkey input when Player allows it,
 * then probes the ground; FixedUpdate applies movement forces from TouchInput while Player.move is
 * set. The probes and movement work on _body, _collider and _transform, which FillReferences
 * assigns. Other components read Pose, Running, isGrounded, _body and SlopeLimit from here.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


//==================================================

public class MoveController : MonoBehaviour
{
    [Header("    Base")]
    public const float MinSens = 0.1f;
    public const float MaxSens = 1f;
    [Range(0f, 1f)]
    public float Sensitivity;
    [Range(0f, 2f)]
    public float YSensitivity;
    public float ViewAngle;
    [HideInInspector]
    public bool InvertYMouse;
    [Header("    References")]
    public Transform VerticalCameraRotation;
    public Transform SlopeCameraRotation;
    [Header("    MoveState")]
    public CharacterPose Pose;
    public bool Running;
    public bool Jumping;
    [Header("    Speed")]
    public float WalkSpeed;
    [HideInInspector]
    public float Speed;
    public LayerMask JumpCheckMask;
    float RunStartTime;
    [Header("    Prefixs")]
    public string JumpPrefix = "Jump_";
    public string LandingPrefix = "Landing_";
    public string LeftStepPrefix = "LeftStep_";
    public string RightStepPrefix = "RightStep_";
    [HideInInspector]
    public Rigidbody _body;
    [HideInInspector]
    public CapsuleCollider _collider;
    [HideInInspector]
    public Transform _transform;
    /// <summary>
    /// Largest roll in degrees either way, used by SetSlopeRotation and by HeadBobbing's roll.
    /// </summary>
    public float SlopeLimit = 45; 

    [Header("    Charge")]
	[Range(-1, 100)]
	public float RunCharge = 100.0f;
 	public float DeltaRunCharge = 0.5f;
	public float CroachDeltaChargeMultiplier = 1.2f;
	public float CrawlDeltaChargeMultiplier = 1.5f;
    [HideInInspector]
	[Range(-1, 100)]
	public float MinRunCharge = 25.0f;
    [HideInInspector]
	[Range(-1, 100)]
	public float MaxRunCharge = 100.0f;

	public float RunSpeedMultiplier = 2;
	public float CrouchSpeedMultiplier = 0.5f;
	public float CrawlSpeedMultiplier = 0.75f;
	
	/// <summary>
	/// Cap per horizontal axis on the velocity change applied in one physics step.
	/// </summary>
	public float maxVelocityChange = 10.0f;

	public float JumpImpulse = 10.0f;
	
	[Header("    Height")]
	public float HeadOffset = 0.2f;
	public float WalkBodySize = 4.5f;
    [Range(0, 1)]
    public float CrouchBodySizeMultiplier = 0.5f;
    [Range(0, 1)]
    public float CrawlBodySizeMultiplier = 0.2f;



    [Header("    Landing")]
    public bool isGrounded = true;    
        
    public bool CanMoveUp = true;
    /// <summary>
    /// Extra height above the collider's top that must be free for CanMoveUp to stay true.
    /// </summary>
    public float JumpCheckDistance = 0.25f;

	private float CrouchTime = 0.25f;
	private float CrawlTime = 0.3f;
    private float LandingTime = 0.25f;

    /// <summary>
    /// Ground hit from the last CheckGrounded, or null while airborne.
    /// </summary>
    private RaycastHit? _ground = null;

    //===================================
    private Vector3 prev_mouse_position;
    // Use this for initialization
    void Start()
    {
        Speed = WalkSpeed;
        prev_mouse_position = UnityEngine.Input.mousePosition;
    }

    //==================================================
    // Update is called once per frame
    void Update()
    {
        // Headroom is probed before input so StandUp sees this frame's CanMoveUp.
        CheckCanMoveUp();

        Input();
        Landing();
    }

    //==================================================
    void FixedUpdate()
    {
        if (Player.Instance.move) MovePlayerInput();
    }

    void Input()
    {
        if (Player.Instance.control) Hotkeys();

        if (Player.Instance.sight) SightMoveInput();
    }

    /// <summary>
    /// Returns the vertical pivot's X euler angle (pitch) mapped to -180..180, e.g. 350 reads as
    /// -10.
    /// </summary>
    public float rotationY
    {
        get
        {
            float current = VerticalCameraRotation.localRotation.eulerAngles.x;
            if (current > 180)
                current = current - 360;
            return current;
        }
    }

    /// <summary>
    /// Returns the body's Y euler angle (yaw), mapped the same way.
    /// </summary>
    public float rotationX
    {
        get
        {
            float current = _transform.localRotation.eulerAngles.y;
            if (current > 180)
                current = current - 360;
            return current;
        }
    }

    /// <summary>
    /// Returns the slope pivot's Z euler angle (roll), mapped the same way.
    /// </summary>
    public float rotationZ
    {
        get
        {
            float current = SlopeCameraRotation.localRotation.eulerAngles.z;
            if (current > 180)
                current = current - 360;
            return current;
        }
    }

    public void SetSlopeRotation(float angle)
    {
        angle = Mathf.Clamp(angle, -SlopeLimit, SlopeLimit);
        SlopeCameraRotation.localEulerAngles = new Vector3(0, 0, angle);
    }

    void SightMoveInput()
    {
        Sight(TouchInput.SightX, TouchInput.SightY);
    }

    void Sight(float sight_x, float sight_y)
    {
        Vector3 euler = VerticalCameraRotation.localRotation.eulerAngles;
        // Pitch changes by Sensitivity times YSensitivity times sight_y, subtracted unless
        // InvertYMouse, e.g. 0.5 * 1 * 4 gives 2 degrees.
        euler.x = euler.x - (!InvertYMouse ? Sensitivity * YSensitivity * sight_y : -Sensitivity * YSensitivity * sight_y);
        if (euler.x < -180) euler.x = euler.x + 360;
        if (euler.x > 180) euler.x = euler.x - 360;
        euler.x = Mathf.Clamp(euler.x, -ViewAngle, ViewAngle);
        // Rotating by the difference from the current angles applies the clamped pitch to the
        // pivot.
        VerticalCameraRotation.Rotate(euler - VerticalCameraRotation.localRotation.eulerAngles);
        // Yaw turns the whole body around Y by Sensitivity times sight_x.
        _transform.localRotation = Quaternion.Euler(_transform.localEulerAngles + new Vector3(0, Sensitivity*sight_x, 0));
    }

    void Hotkeys()
    {
        // Space toggles crouch and stand only when the player is not the hunter; standing still
        // needs headroom.
        if (!GameManager.Instance.PlayerIsHunter && UnityEngine.Input.GetKeyDown(KeyCode.Space))
        {
            if (Pose != CharacterPose.Crouch)
            {
                Crouch();
            }
            else
            {
                StandUp();
            }
        }

    }

    //==================================================

    public void Jump()
    {
        if (!Jumping) 
        {
            if (CanMoveUp)
            {
                // Jumps only while upward speed is below JumpImpulse, and the impulse tops it up
                // to that speed: mass 2, rising at 3, gives 2 * (10 - 3) = 14.
                if (_body.velocity.y < JumpImpulse)
                {
                    Jumping = true;
                    var normal_impulse = Vector3.up * _body.mass * 
                        ((_body.velocity.y > 0)?JumpImpulse - _body.velocity.y: JumpImpulse);

                    _body.AddForce(normal_impulse, ForceMode.Impulse);
                }
            }
        }
    }

	bool CheckGrounded()
	{
        // The sphere starts one radius above the collider's bottom and is 85% of the capsule's
        // radius, cast 0.2 units down.
        Vector3 position = new Vector3(_transform.position.x, _collider.bounds.min.y + _collider.radius, _transform.position.z);
        
        RaycastHit[] hits = Physics.SphereCastAll(position, _collider.radius * 0.85f, Vector3.down, 0.2f, JumpCheckMask);
		bool isGrounded = hits.Length > 0;
        if (isGrounded)
            _ground = hits[0];
        else
            _ground = null;
        // Gravity is off while grounded and back on in the air.
        _body.useGravity = !isGrounded;
        return isGrounded;

    }

    bool CheckCanMoveUp()
    {
        // The sphere starts one radius below the collider's top and is cast upward.
        Vector3 position = new Vector3(_transform.position.x, _collider.bounds.max.y - _collider.radius, _transform.position.z);
        float distance = JumpCheckDistance;
        if (Pose != CharacterPose.Stand)
        {
            // When not standing, the probe also covers the height still needed to reach full
            // standing size, so standing up is blocked if that space is taken.
            distance += WalkBodySize - _collider.height;
        }
        RaycastHit[] hits = Physics.SphereCastAll(position, _collider.radius, Vector3.up, distance, JumpCheckMask);
        return (CanMoveUp = (hits.Length == 0));

    }
    

    void Landing()
    {
        bool isGrounded_prev = isGrounded;
        isGrounded = CheckGrounded();
        // True only on the frame the body lands, having been airborne the frame before.
        if (isGrounded != isGrounded_prev && !isGrounded_prev)
        {
            var velocity = transform.InverseTransformPoint(_body.velocity+ transform.position);  
            velocity *= -1;              
            var horizontal = new Vector3(velocity.x, 0, velocity.z).normalized * velocity.y;
            velocity.x = 0; velocity.z = 0;
        }
        // Landing clears Jumping so Jump can fire again.
        if (isGrounded == true && Jumping == true)
        {
            Jumping = false;
        }
    }
    
    

    void MovePlayerInput()
    {
        MovePlayer(TouchInput.MoveX, TouchInput.MoveY);
    }

    void MovePlayer(float AxisMoveX, float AxisMoveY)
    {
        Speed = WalkSpeed;
        if (Running)
        {
            Speed = WalkSpeed * RunSpeedMultiplier;
        }
        // For a non-hunter, speed halves when moving backward or mostly sideways; 1/√2 is about
        // 0.707, the X input at 45 degrees on a unit circle.
        if (!GameManager.Instance.PlayerIsHunter && (Mathf.Abs(AxisMoveX) > (1/Mathf.Sqrt(2)) || AxisMoveY < 0))
        {
            Speed *= 0.5f;
        }
        if (AxisMoveX != 0 || AxisMoveY != 0)
        {
            horizontal_move(AxisMoveX, AxisMoveY);
            
        }
        else if (isGrounded)
            _body.velocity *= 0.9f;



    }

    void horizontal_move(float AxisMoveX, float AxisMoveY)
    {
        if (Pose == CharacterPose.Crouch)
        {
            // Pose multipliers stack on the run and direction factors, e.g. walk 4, running 8,
            // crouching 4.
            Speed *= CrouchSpeedMultiplier;
        }
        else if (Pose == CharacterPose.Crawl)
        {
            Speed *= CrawlSpeedMultiplier;
        }

        Vector3 targetVelocity = new Vector3(AxisMoveX, 0, AxisMoveY);
        // Input axes are turned from the body's local frame into world directions before scaling
        // by Speed.
        targetVelocity = transform.TransformDirection(targetVelocity);
        targetVelocity *= Speed;
        
        // The needed change toward the target is clamped per horizontal axis; vertical speed is
        // left to physics.
        Vector3 velocity = targetVelocity - _body.velocity;
        velocity.x = Mathf.Clamp(velocity.x, -maxVelocityChange, maxVelocityChange);
        velocity.z = Mathf.Clamp(velocity.z, -maxVelocityChange, maxVelocityChange);
        velocity.y = 0;
        _body.AddForce(velocity, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Same product MovePlayer uses, without the halving for backward or sideways input.
    /// </summary>
    public float MoveSpeed
    {
        get {
            return WalkSpeed*(Running?RunSpeedMultiplier:1)*
                (Pose == CharacterPose.Crawl ? CrawlSpeedMultiplier : Pose == CharacterPose.Crouch ? CrouchSpeedMultiplier : 1);
        }
        
    }

    public void StandUp()
    {
        // Standing takes CrouchTime when leaving a crouch and CrawlTime otherwise.
        if (Pose != CharacterPose.Stand && CanMoveUp)
            StartCoroutine(ChangePose(CharacterPose.Stand, Pose == CharacterPose.Crouch ? CrouchTime : CrawlTime, WalkBodySize));
            
    }

    public void Crouch()
    {
        if (Pose != CharacterPose.Crouch)
            StartCoroutine(ChangePose(CharacterPose.Crouch, CrouchTime, WalkBodySize * CrouchBodySizeMultiplier));
    }
    public void Crawl()
    {
        if (Pose != CharacterPose.Crawl)
            StartCoroutine(ChangePose(CharacterPose.Crawl, CrawlTime, WalkBodySize * CrawlBodySizeMultiplier));
    }

    public IEnumerator ChangePose(CharacterPose pose, float time, float target_size)
    {
        // Pose changes at once, so others see the new pose while the collider still resizes; a
        // later ChangePose overwrites Pose and makes this loop exit.
        Pose = pose;
        var startTime = Time.timeSinceLevelLoad;

        // The loop runs for the time passed in; the snap below finishes the rest.
        while (Time.timeSinceLevelLoad - startTime < time)
        {
            float t = (Time.timeSinceLevelLoad - startTime)/time;
            // Each frame moves the height toward the target by the elapsed fraction t; lowering
            // the transform by half the change keeps the capsule's bottom where it was.
            var d_height = _collider.height - Mathf.Lerp(_collider.height, target_size, t);
            _collider.height -= d_height;
            _transform.position -= new Vector3(0, d_height / 2, 0);
            // A newer pose ends this loop without the final snap.
            if (Pose != pose)
                yield break;
            yield return null;
        }
        // The final snap sets the exact target height, since the loop stops before t reaches 1.
        var _d_height = _collider.height - target_size;
        _collider.height -= _d_height;
        _transform.position -= new Vector3(0, _d_height / 2, 0);


    }

   

    /// <summary>
    /// Eases roll toward angle by 35% per frame until within MinSens, then eases back to zero at a
    /// rate starting at 1% and growing 1.5 times each frame, and finally sets zero.
    /// </summary>
    private IEnumerator shake_head(float angle)
    {

        float current_angle = SlopeCameraRotation.localEulerAngles.z;
        if (current_angle > 180) current_angle -= 360;
        float diff = Mathf.Abs(current_angle - angle);
        while (diff > MinSens)
        {

            current_angle = Mathf.Lerp(current_angle, angle, 0.35f);
            SlopeCameraRotation.localEulerAngles = new Vector3(0, 0, current_angle);
            diff = Mathf.Abs(current_angle - angle);
             yield return null;
         
        }
        current_angle = angle;
        SlopeCameraRotation.localEulerAngles = new Vector3(0, 0, current_angle);
        diff = Mathf.Abs(angle);
        float speed = 0.01f;
        while (diff > MinSens)
        {
            current_angle = Mathf.Lerp(current_angle, 0, speed);
            SlopeCameraRotation.localEulerAngles = new Vector3(0, 0, current_angle);
            diff = Mathf.Abs(current_angle);
            speed *= 1.5f;
            yield return null;
        }
        SlopeCameraRotation.localEulerAngles = new Vector3(0, 0, 0);

    }

    //===================================

    internal void FillReferences()
    {
        // Wires the body, collider and pivot references from this object's components and its
        // children named "vertical" and "slope".
        _transform = GetComponent<Transform>();
        _body = GetComponent<Rigidbody>();
        _collider = GetComponent<CapsuleCollider>();
        VerticalCameraRotation = transform.FindChild("vertical");
        SlopeCameraRotation = transform.FindChild("slope");
    }
}



//=================================================
