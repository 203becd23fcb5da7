/*
 * Drives the head's vertical bob and sideways roll while the player moves on the ground, using the
 * BobbingStructure whose key matches the controller's pose name, with "_Run" appended while
 * running. Update steps one long-lived MovementBobbing enumerator by hand rather than running it
 * as a coroutine, so the bob advances only on frames with movement. That enumerator takes height
 * offsets from Move and roll angles from Slope, which share animation_time and current_state. When
 * movement stops, no stage matches or the stage has no roll curve, flags make reset ease the
 * transform back toward rest. Move also plays alternating left and right step sounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeadBobbing : MonoBehaviour
{
    /// <summary>
    /// Stages are searched by key in Update; a key with no entry makes the head ease back to rest
    /// instead of bobbing.
    /// </summary>
    [HideInInspector]
	public List<BobbingStructure> BobbingStages = new List<BobbingStructure>();
    private float BobbingDelta;
    private float BobbingPeriod;
    /// <summary>
    /// Created once in Start and advanced only from Update, so its captured start position and
    /// inner enumerators persist across frames.
    /// </summary>
    private IEnumerator _movementBobbingEnum;
    /// <summary>
    /// Cached stage; the list is searched again only when the pose and run key changes.
    /// </summary>
    private BobbingStructure current_state = null;
    /// <summary>
    /// Seconds into the current stage's period, shared by Move and Slope; only a full reset sets it
    /// back to zero.
    /// </summary>
    private float animation_time = 0;
    private MoveController controller;
    private Transform _transform;
    /// <summary>
    /// Set when there is no movement or no matching stage; makes reset ease both position and roll.
    /// </summary>
    private bool need_reset;
    /// <summary>
    /// Set when the active stage's roll curve has fewer than two keys; makes reset ease only the
    /// roll.
    /// </summary>
    private bool need_reset_slope;
    
    private float maxChangeVerticalValue = 0.01f;
    
	void Start ()
    {
        controller = Player.Instance.Controller;
        // Creating the enumerator runs none of its body; the first MoveNext in Update captures the
        // start position.
        _movementBobbingEnum = MovementBobbing();
        _transform = transform;

	}
	
	void Update ()
    {
	    // On death, pending step-sound coroutines stop and this component disables itself.
	    if (Player.Instance.Dead)
        {
            StopAllCoroutines();
            enabled = false;
            return;
        }

        Vector3 velocity = controller._body.velocity;

        // Counts as moving when either horizontal speed exceeds 0.1, e.g. velocity (0.05, 0, 0.2)
        // qualifies.
        if ((Mathf.Abs(velocity.x) > 0.1f || Mathf.Abs(velocity.z) > 0.1f) && controller.isGrounded)
        {
            // Example: pose Crouch while running gives the key "Crouch_Run".
            string key = controller.Pose.ToString();
            if (controller.Running)
                key += "_Run";
            if (current_state == null)
                current_state = BobbingStages.Find(x => x.key == key);
            else if (current_state.key != key)
                current_state = BobbingStages.Find(x => x.key == key);

            if (current_state != null)
                _movementBobbingEnum.MoveNext();
            else
                need_reset = true;
        }
        else
            need_reset = true;
        // Runs every frame, even after a bob step, so a missing roll curve is eased out while the
        // bob continues.
        reset();
	}

    

    //>>>>>>>>  Bobbing mechanics  <<<<<<<<

    IEnumerator MovementBobbing()
    {
        // Captured on the first MoveNext only; every later height offset is added to this
        // position.
        Vector3 startposition = _transform.localPosition;
        var move = Move();
        var slope = Slope();

        while (true)
        {
            move.MoveNext();
            // Moving halfway to the target each step smooths jumps when the curve wraps or the
            // stage changes.
            _transform.localPosition = Vector3.Lerp(_transform.localPosition, startposition + new Vector3(0, move.Current, 0), 0.5f);

            // A curve with zero or one key counts as no roll, and reset eases the roll back to
            // zero.
            if (current_state.slope.keys.Length > 1)
            {
                slope.MoveNext();

                Vector3 localEulerAngles = _transform.localEulerAngles;
                // Euler angles read back in 0..360; mapping values above 180 to negatives makes
                // the lerp take the short way, e.g. 350 becomes -10.
                float current = localEulerAngles.z;
                if (current > 180)
                    current = current - 360;
                float target = slope.Current;
                if (target > 180)
                    target = target - 360;
                target = Mathf.Clamp(target, -controller.SlopeLimit, controller.SlopeLimit);

                _transform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(current, target, 0.5f));
            }
            else
                need_reset_slope = true;
            

            yield return null;
        }
    }

    IEnumerator<float> Move()
    {
        bool left = false;
        float position = 0;
        bool direction_up = false;

        while (true)
        {
            // Wraps time by one period per call, e.g. period 0.5 and time 0.52 gives 0.02.
            if (animation_time > current_state.period)
                animation_time -= current_state.period;

            // The curve is sampled at the normalized phase 0..1 and scaled by the stage's
            // amplitude.
            position = current_state.vertical.Evaluate(animation_time / current_state.period) * current_state.vertical_amplitude;
            animation_time += Time.smoothDeltaTime;
            
            // A step sound plays when the curve's target first rises above the current local
            // height after falling, and the foot alternates on each step.
            if (!direction_up)
            {
                if (position > _transform.localPosition.y)
                {
                    direction_up = true;
                    play_step_sound(left);
                    left = !left;
                }

            }
            else if (position < _transform.localPosition.y)
                direction_up = false;

            yield return position;
        }
    }

    IEnumerator<float> Slope()
    {
        float slope = 0;

        while (true)
        {
            // Reads animation_time after Move has advanced it in the same step, because
            // MovementBobbing steps Move first.
            slope = current_state.slope.Evaluate(animation_time / current_state.period) * current_state.slope_amplitude;

            yield return slope;
        }
    }

    void play_step_sound(bool left)
    {
        
        AudioClip ac;
        AudioSource AS;
        if (left)
        {
            ac = SoundManager.LoadFromGroup(controller.LeftStepPrefix+"_"+current_state.key);
            AS = Player.Instance.LeftStepAS;
        }
        else
        {
            ac = SoundManager.LoadFromGroup(controller.RightStepPrefix + "_" + current_state.key);
            AS = Player.Instance.RightStepAS;
        }
        // Playback goes through a coroutine so StopAllCoroutines on death can cancel it.
        StartCoroutine(PlayStep(ac, AS));
    }

    void reset()
    {
        if (need_reset)
        {
            reset_position();
            reset_slope();
            // Zeroing the time makes the next movement start the curve from phase 0.
            animation_time = 0;
            need_reset = need_reset_slope = false;
        }
        else if (need_reset_slope)
        {
            reset_slope();
            need_reset_slope = false;
        }
    }

    void reset_slope()
    {
        var current = _transform.localEulerAngles.z;
        if (current > 180) current = current - 360;
        // Each call removes 20% of the remaining roll, e.g. 10 degrees becomes 8, then 6.4.
        float target = Mathf.Lerp(current, 0, 0.2f);
        // Snaps to zero once small so the lerp does not creep forever.
        if (Mathf.Abs(target) < 0.1f) target = 0;
        _transform.localEulerAngles = new Vector3(0, 0, target);
    }

    void reset_position()
    {
        // Eases 20% toward the local origin and snaps there once the squared distance is under
        // 0.1, about 0.32 units.
        var target = Vector3.Lerp(_transform.localPosition, Vector3.zero, 0.2f);
        if (target.sqrMagnitude < 0.1f)
            target = Vector3.zero;
        _transform.localPosition = target;
    }
    IEnumerator PlayStep(AudioClip AC, AudioSource AS)
    {
        // Volume is random between 80% and 100% of SFX volume times StepVolume; pitch varies by up
        // to 10% either way.
        float vol = Random.Range(SoundManager.GetVolumeNonScreamerSFX() * Player.Instance.StepVolume * 0.8f, SoundManager.GetVolumeNonScreamerSFX() * Player.Instance.StepVolume);
        float pitch = Random.Range(0.9f, 1.1f);
        SoundManager.PlaySFX(AC, AS, vol, false, pitch);

        yield return 0;
    }

   

}
