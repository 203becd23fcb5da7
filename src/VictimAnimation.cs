/*
 * Drives a character's Animator from its Phantom each frame: crouch state, speed and movement
 * angle pick which walk or stealth booleans are set. Entering or leaving crouch also resizes the
 * capsule collider and clears the other pose's booleans. Use and Die fire triggers, and Die also
 * swaps the collider's physics material.
 */
using UnityEngine;

public class VictimAnimation : MonoBehaviour
{
    public Animator anim;
    public Rigidbody rigid;
    public CapsuleCollider col;
    public PhysicMaterial mat;
    public Phantom phantom;

    bool walk;
    bool crouch;
    float height;

    void Start()
    {
        // Standing height is captured once, so the collider must start at its standing size.
        height = col.height;
    }

    void Update()
    {
        if(phantom == null)
        {
            return;
        }

        float sqr_speed = rigid.velocity.sqrMagnitude;

        if(phantom.Crouch != crouch)
        {
            crouch = phantom.Crouch;

            anim.SetBool("Stealth", crouch);

            
            // Crouching drops the centre by 15% of height and cuts height to 70%, keeping the
            // bottom fixed: with height 2, centre falls 0.3, height becomes 1.4, and bottom stays
            // at centre minus 1.
            if (crouch)
            {
                col.center -= new Vector3(0, height * 0.15f, 0);
                col.height = height * 0.7f;
            }
            else
            {
                // Standing adds the same 0.15 back, so each crouch and stand pair returns the
                // centre to where it began.
                col.center += new Vector3(0, height * 0.15f, 0);
                col.height = height;
            }

            // Clearing the other pose's booleans stops a run or stealth walk lingering after the
            // pose changes.
            if (crouch)
            {
                walk = false;
                anim.SetBool("Running Forward", false);
                anim.SetBool("Walking Back", false);
                anim.SetBool("Walking Left", false);
                anim.SetBool("Walking Right", false);
            }

            else
            {
                anim.SetBool("Stealth Forward", false);
                anim.SetBool("Stealth Back", false);
            }
        }
        // AnimAngle is read as radians, shifted by -90 degrees and wrapped into -180 to 180: 5 rad
        // is about 286.5, minus 90 is 196.5, wrapped to -163.5.
        float angle = (phantom.AnimAngle * Mathf.Rad2Deg);
        angle -= 90;
        if (angle > 180)
        {
            angle -= 360;
        }
        if (angle < -180)
        {
            angle += 360;
        }
        if (crouch)
        {
            // The speed is squared, so a threshold of 1 means a speed above 1 unit per second.
            if (sqr_speed > 1)
            {
                // Crouched movement is only forward or back: within 90 degrees of zero counts as
                // forward.
                if (Mathf.Abs(angle) < 90)
                {
                    anim.SetBool("Stealth Forward", true);
                    anim.SetBool("Stealth Back", false);
                }
                else
                {
                    anim.SetBool("Stealth Forward", false);
                    anim.SetBool("Stealth Back", true);
                }
            }
            else
            {
                walk = false;
                anim.SetBool("Stealth Forward", false);
                anim.SetBool("Stealth Back", false);
            }
        }

        else
        {
            if (sqr_speed > 1)
            {
                walk = true;
                // Standing uses four 90 degree sectors: under 45 runs forward, over 135 walks
                // back, negative goes right, positive goes left; -60 sets Walking Right.
                if (Mathf.Abs(angle) < 45)
                {

                    anim.SetBool("Running Forward", true);
                    anim.SetBool("Walking Back", false);
                    anim.SetBool("Walking Left", false);
                    anim.SetBool("Walking Right", false);
                }
                else if (Mathf.Abs(angle) > 135)
                {

                    anim.SetBool("Running Forward", false);
                    anim.SetBool("Walking Back", true);
                    anim.SetBool("Walking Left", false);
                    anim.SetBool("Walking Right", false);
                }
                else if (Mathf.Sign(angle) == -1)
                {
                    anim.SetBool("Running Forward", false);
                    anim.SetBool("Walking Back", false);
                    anim.SetBool("Walking Left", false);
                    anim.SetBool("Walking Right", true);
                }

                else if (Mathf.Sign(angle) == 1)
                {

                    anim.SetBool("Running Forward", false);
                    anim.SetBool("Walking Back", false);
                    anim.SetBool("Walking Left", true);
                    anim.SetBool("Walking Right", false);

                }
                else
                {
                    walk = false;
                }

            }

            else
            {
                walk = false;
                anim.SetBool("Running Forward", false);
                anim.SetBool("Walking Back", false);
                anim.SetBool("Walking Left", false);
                anim.SetBool("Walking Right", false);
            }
        }
    }

    public void Use()
    {
        anim.SetTrigger("Use");
    }

    public void Die()
    {
        // Dead stays set as a bool, while Die fires once as a trigger.
        anim.SetBool("Dead", true);
        anim.SetTrigger("Die");
        col.material = mat;
        col.enabled = false;
        col.enabled = true;
    }
}
