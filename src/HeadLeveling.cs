/*
 * Moves this object's world position to the marker transform matching the controller's pose,
 * running at most one glide coroutine at a time. Update starts a glide whenever the position
 * differs from the current pose's marker; the glide ends early if the pose changes, then snaps to
 * its target and clears current_leveling so Update can start the next one. FillReferences finds
 * the three markers by object name.
 */
using UnityEngine;
using System.Collections;

public class HeadLeveling : MonoBehaviour 
{
	public Transform Stand;
	public Transform Crouch;
	public Transform Crawl;
    MoveController mcontrol;
    /// <summary>
    /// Fraction of the remaining distance covered each frame, not a duration; 0.25 closes a quarter
    /// of the gap per frame.
    /// </summary>
    public float time = 0.25f;
    IEnumerator current_leveling;
    
    void Start()
    {
        mcontrol = Player.Instance.Controller;
    }

	void Update () 
	{
        if (current_leveling != null) return;

		if (mcontrol.Pose == CharacterPose.Stand && transform.position != Stand.position)
			Leveling(Stand, mcontrol.Pose);
		else if (mcontrol.Pose == CharacterPose.Crouch && transform.position != Crouch.position)
			Leveling(Crouch, mcontrol.Pose);
        else if (mcontrol.Pose == CharacterPose.Crawl && transform.position != Crawl.position)
            Leveling(Crawl, mcontrol.Pose);

	}

    void Leveling(Transform t, CharacterPose? pose = null)
    {
        if (current_leveling != null)
            return;
        current_leveling = leveling(t, pose);
        StartCoroutine(current_leveling);
        return;
    }

    IEnumerator leveling(Transform t, CharacterPose? pose = null)
    {
        // Ends once within 0.1 units, since the squared distance is compared with 0.01.
        while ((transform.position - t.position).sqrMagnitude > 0.01f)
        {
            transform.position = Vector3.Lerp(transform.position, t.position, time);
            // A pose change still snaps to this target before stopping; Update then starts a glide
            // to the new marker.
            if (pose.HasValue && pose != Player.Instance.Controller.Pose) break;
            yield return null;
        }
        transform.position = t.position;
        current_leveling = null;
    }

    public void FillReferences()
    {
        Stand = GameObject.Find("head_stand_position").transform;
        Crouch = GameObject.Find("head_crouch_position").transform;
        Crawl = GameObject.Find("head_crawl_position").transform;
    }


}
