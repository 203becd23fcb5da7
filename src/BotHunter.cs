/*
 * Drives a computer-controlled hunter that wanders in random headings. Awake spawns a networked
 * phantom as a child and registers it with HunterAnimation and GameManager. Update then turns the
 * bot when its heading times out, when it stalls, or when a raycast finds an obstacle close ahead.
 * Update also keeps the rigidbody moving forward at `speed`. Timed turns go through a half-second
 * coroutine held in `change`, and movement is frozen while that coroutine is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BotHunter : MonoBehaviour
{

    public float speed;
    public Rigidbody rigid;
    public Phantom phantom;

    Vector3 velocity;

    float start_time;
    float time_iter;
    IEnumerator change;

    float timer_raycast;

    /// <summary>
    /// The phantom is created over the network and parented here before its bot flag is set and it
    /// is handed to the animation and game manager. The first heading is picked before the initial
    /// forward velocity is applied.
    /// </summary>
    void Awake()
    {
        phantom = PhotonNetwork.Instantiate("PhantomHunterBot", Vector3.zero, Quaternion.identity, 0).GetComponent<Phantom>();
        phantom.transform.parent = transform;
        phantom.bot = true;
        phantom.transform.parent.GetComponent<HunterAnimation>().phantom = phantom;
        GameManager.Instance.Hunter.Phantom = phantom;
        change_direction();
        velocity = new Vector3(0, 0, 1);
        rigid.velocity = transform.TransformDirection(velocity);
    }

    /// <summary>
    /// Picks a random yaw between 0 and 360 degrees and starts a new run of 2 to 5 seconds,
    /// measured from the current level time.
    /// </summary>
    void change_direction()
    {
        float y = UnityEngine.Random.Range(0f, 360f);
        Vector3 rot = transform.eulerAngles;
        rot.y = y;
        transform.eulerAngles = rot;
        start_time = Time.timeSinceLevelLoad;
        time_iter = UnityEngine.Random.Range(2f, 5f);
    }

    void Update()
    {
        // While a delayed turn is pending, `change` is non-null, and no new turn is queued and
        // velocity is not rewritten.
        if (GameManager.Instance.Hunter.Dead || change != null)
        {
            return;
        }

        // A run that has lasted past `time_iter`, or a speed under 1 unit/s (squared magnitude
        // below 1), queues a turn after 0.5 s.
        if (Time.timeSinceLevelLoad - start_time > time_iter || rigid.velocity.sqrMagnitude < 1)
        {
            change = wait(0.5f, change_direction);
            StartCoroutine(change);
        }

        // Casts along the current velocity at most about once a second. An obstacle whose position
        // is within 10 units (squared distance below 100) forces an immediate turn.
        if (timer_raycast > 1) 
        {
            timer_raycast = 0;
            Ray ray;
            RaycastHit hit;
            ray = new Ray(transform.position, rigid.velocity);
            Physics.Raycast(ray, out hit);
            if (hit.collider != null)
            {
                Vector3 to_obstacle = hit.collider.transform.position - transform.position;
                if (to_obstacle.sqrMagnitude < 100) 
                {
                    change_direction();
                }
            }
        }
        timer_raycast += Time.deltaTime;

        // Only the horizontal parts come from the heading, so gravity and jumps keep their
        // vertical speed.
        Vector3 level_velocity = transform.TransformDirection(velocity) * speed;
        rigid.velocity = new Vector3(level_velocity.x, rigid.velocity.y, level_velocity.z);
    }

    /// <summary>
    /// Runs the action after the delay, then clears `change` so Update can queue the next turn.
    /// </summary>
    IEnumerator wait(float t, Action action)
    {
        yield return new WaitForSeconds(t);
        action();
        change = null;
    }
}
