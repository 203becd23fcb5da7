/*
 * Chooses the hunter's movement animation from the phantom's angle whenever the rigidbody moves
 * faster than 1 unit/s. It also clears all movement flags once the hunter slows. Invise plays
 * particles and toggles the skinned renderers after a short delay.
 */
using System.Collections;
using UnityEngine;

public class HunterAnimation : MonoBehaviour
{
    public Animator anim;
    public Rigidbody rigid;
    public Phantom phantom;
    public Animator[] Tentacles;
    public SkinnedMeshRenderer[] renderers;
    public GameObject particles;

    bool walk;

    void Update()
    {
        float sqr_speed = rigid.velocity.sqrMagnitude;
        if (sqr_speed > 1)
        {
            // AnimAngle is in radians. Subtracting 90 degrees makes 0 mean forward: AnimAngle =
            // π/2 gives 0 (walk), and π gives 90 (strafe left).
            float angle = phantom.AnimAngle * Mathf.Rad2Deg;
            angle -= 90;
            // Wraps into -180 to 180, so e.g. -200 becomes 160 and reads as backward.
            if (angle > 180)
            {
                angle -= 360;
            }
            if (angle < -180)
            {
                angle += 360;
            }
            walk = true;
            // Within 45 degrees of forward is walking, beyond 135 is walking back, and the sides
            // are strafes by sign.
            if (Mathf.Abs(angle) < 45)
            {
                anim.SetBool("Walking", true);
                anim.SetBool("Walking back", false);
                anim.SetBool("Strafing left", false);
                anim.SetBool("Strafing right", false);
            }
            else if (Mathf.Abs(angle) > 135)
            {
                anim.SetBool("Walking back", true);
                anim.SetBool("Walking", false);
                anim.SetBool("Strafing left", false);
                anim.SetBool("Strafing right", false);
            }
            else if (Mathf.Sign(angle) == -1)
            {
                anim.SetBool("Strafing right", true);
                anim.SetBool("Walking", false);
                anim.SetBool("Walking back", false);
                anim.SetBool("Strafing left", false);
            }
            else if (Mathf.Sign(angle) == 1)
            {
                anim.SetBool("Strafing left", true);
                anim.SetBool("Walking", false);
                anim.SetBool("Walking back", false);
                anim.SetBool("Strafing right", false);
            }
            else
            {
                walk = false;
            }
        }
        // Flags are cleared once when speed drops, tracked by `walk`, rather than every frame.
        if (sqr_speed < 1 && walk)
        {
            walk = false;
            anim.SetBool("Walking", false);
            anim.SetBool("Walking back", false);
            anim.SetBool("Strafing left", false);
            anim.SetBool("Strafing right", false);
        }
    }

    public void Attack()
    {
        anim.SetTrigger("Grab");
    }

    IEnumerator wait(float t, System.Action action)
    {
        yield return new WaitForSeconds(t);
        action();
    }

    /// <summary>
    /// Renderers change 0.2 s after the particles start, and the particles turn off after 3 s.
    /// </summary>
    public void Invise(bool visible)
    {
        particles.SetActive(true);
        StartCoroutine(wait(0.2f, () => {
            foreach (SkinnedMeshRenderer r in renderers)
            {
                r.enabled = visible;
            }
        }));
        StartCoroutine(wait(3, () =>
        {
            particles.gameObject.SetActive(false);
        }));
    }
}
