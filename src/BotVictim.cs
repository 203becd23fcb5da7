/*
 * Steers a networked bot victim. Awake spawns a bot phantom as a child and links it back to this
 * component and the animator. Each frame then pushes the rigidbody along its facing at speed,
 * keeping its vertical velocity. The heading changes at random 2–5 s intervals, on stalling, or
 * when a once-a-second raycast hits something close ahead.
 */
using UnityEngine;

public class BotVictim : Photon.MonoBehaviour {
	public float speed;

	private Vector3 velocity;

	public Rigidbody rigid;

	public Phantom phantom;

	private float start_time;

	private float time_iter;

	private float timer_raycast;

	/// <summary>
	/// Pending delayed turn; while it is set, Update returns before steering.
	/// </summary>
	private System.Collections.IEnumerator change;

	void Awake () {
		phantom = PhotonNetwork.Instantiate ("PhantomVictimBot", Vector3.zero, Quaternion.identity, 0).GetComponent<Phantom> ();
		phantom.transform.parent = transform;
		phantom.bot = true;
		phantom.bot_victim = this;
		phantom.transform.parent.GetComponent<VictimAnimation> ().phantom = phantom;
		change_direction ();
		velocity = new Vector3 (0, 0, 1);
		rigid.velocity = transform.TransformDirection (velocity);
	}

	private void change_direction () {
		float y = Random.Range (0f, 360f);
		Vector3 rot = transform.eulerAngles;
		rot.y = y;
		transform.eulerAngles = rot;
		start_time = Time.timeSinceLevelLoad;
		time_iter = Random.Range (2f, 5f);
	}

	void Update () {
		if (phantom.victim.Dead || change != null) {
			return;
		}
		// A squared speed below 1, i.e. under 1 unit/s, counts as stalled.
		if (Time.timeSinceLevelLoad - start_time > time_iter || rigid.velocity.sqrMagnitude < 1) {
			change = wait (0.5f, change_direction);
			StartCoroutine (change);
		}
		if (timer_raycast > 1) {
			timer_raycast = 0;
			Ray ray;
			RaycastHit hit;
			ray = new Ray (transform.position, rigid.velocity);
			Physics.Raycast (ray, out hit);
			if (hit.collider != null) {
				Vector3 to_obstacle = hit.collider.transform.position - transform.position;
				// Compares the squared distance to the hit object's pivot, so 100 means within 10
				// units.
				if (to_obstacle.sqrMagnitude < 100) {
					change_direction ();
				}
			}
		}
		timer_raycast += Time.deltaTime;
		Vector3 level_velocity = transform.TransformDirection (velocity) * speed;
		rigid.velocity = new Vector3 (level_velocity.x, rigid.velocity.y, level_velocity.z);
	}

	private System.Collections.IEnumerator wait (float t, System.Action action) {
		yield return new WaitForSeconds (t);
		action ();
		change = null;
	}
}
