/*
 * Networked victim state shared through Photon. On the owning client, Update drains the local
 * player's HP, or heals it under Regen, and a drop to zero becomes a lethal hit. Hits and traps
 * travel as buffered RPCs to every client. Each client checks the sender against the view's owner;
 * the owner applies damage or the curse locally, and the others track HP from the RPC and
 * serialized values. Death plays the animation, schedules Lose on the owner and raises the
 * hunter's count.
 */
using UnityEngine;
using UnityEngine.UI;

public class Victim : Photon.MonoBehaviour {
	public float HP { get; private set; }

	public bool Dead { get; private set; }

	public Phantom phantom;

	public bool Lockpick;

	public bool Regen;

	public bool Map;

	private float timer;

	private float maxHp = 100;

	private float decrease_speed = 0.6f;

	private System.Collections.IEnumerator curse;

	void Awake () {
		HP = maxHp;
		Dead = false;
		// Every instance registers in OtherVictims, whose order RootTargetsFilter uses by index.
		GameManager.Instance.OtherVictims.Add (this);
	}

	void OnDestroy () {
		if (GameManager.Instance != null) {
			if (phantom != null) {
				if (phantom.victim_detection != null) {
					phantom.victim_detection.DeleteCircle ();
				}
			}
		}
	}

	void Update () {
		// Runs only for the local, living, owned victim in a running game.
		if (GameManager.Instance.GameEnd || GameManager.Instance.PlayerIsHunter || !GameManager.Instance.GameStarted || !photonView.isMine || GameManager.Instance.Victim != this || Dead) {
			return;
		}
		if (Regen) {
			if (Player.Instance.Hp < maxHp) {
				// Regen heals at twice the drain rate, 1.2 HP/s, until max. Without it HP falls
				// 0.6/s, so a full 100 runs out in about 167 s.
				Player.Instance.Hp += decrease_speed * Time.deltaTime * 2;
			}
		} else {
			if (Player.Instance.Hp > 0) {
				Player.Instance.Hp -= decrease_speed * Time.deltaTime;
			}
		}
		CanvasElements.Instance.HpBarVictim.FillAmount (Player.Instance.Hp / maxHp);
		if (Player.Instance.Hp <= 0) {
			HitVictim (100, photonView.owner);
		}
	}

	/// <summary>
	/// This client's own disconnection while alive counts as a lethal hit on the local player,
	/// ending the round for this victim.
	/// </summary>
	public void OnDisconnectedFromPhoton () {
		if (GameManager.Instance.GameEnd || GameManager.Instance.PlayerIsHunter || !GameManager.Instance.GameStarted || !photonView.isMine || Dead) {
			return;
		}
		HitVictim (100, PhotonNetwork.player);
	}
	
    void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
        // Bots send nothing, and HP travels as a truncated int.
        if (phantom.bot) {
            return;
        }
        if (stream.isWriting) {
			stream.SendNext ((int)Player.Instance.Hp);
			stream.SendNext (Regen);
        } else {
            HP = (int)stream.ReceiveNext ();
            Regen = (bool)stream.ReceiveNext ();
        }
    }

	[PunRPC]
	public void Use (PhotonPlayer player) {
		if (player != PhotonNetwork.player) {
			phantom.transform.parent.GetComponent<VictimAnimation> ().Use ();
		}
	}

	[PunRPC]
	public void GetTrap (PhotonPlayer player) {
		if (Dead) {
			return;
		}
		// Only trap requests naming the view's owner count, and only the owner's client runs the
		// curse.
		if (photonView.owner != player) {
			return;
		}
		if (player == PhotonNetwork.player) {
			Debug.Log ("curse");
			if (curse != null) {
				StopCoroutine (curse);
			}
			// The again flag tells the new curse that a running one already saved the true speed.
			curse = curse_effect (curse != null);
			StartCoroutine (curse);
		}
	}

	/// <summary>
	/// Speed before the curse, restored when it ends; a curse landing on a running one keeps it.
	/// </summary>
	float speed;

	System.Collections.IEnumerator curse_effect (bool again) {
		Image curse_screen = CanvasElements.Instance.CurseScreen;
		Color c = curse_screen.color;
		float max_time = 6;

		if (!phantom.bot) {
			speed = again ? speed : Player.Instance.Controller.WalkSpeed;
			Player.Instance.Controller.WalkSpeed = 0;
			c.a = 1;
			curse_screen.color = c;
			curse_screen.enabled = true;
		}
		else {
			speed = again ? speed : phantom.bot_victim.speed;
			phantom.bot_victim.speed = 0;
		}

		float t = 0;
		// Phase 1: 2 s frozen while the screen alpha falls from 1 to 0.75.
		while (t < 2) {
			yield return null;
			t += Time.deltaTime;
			if (!phantom.bot) {
				c.a = 1 - t / (2 + max_time);
				curse_screen.color = c;
			}
		}

		t = 0;
		// Phase 2: over 6 s the speed ramps from 0 back to the saved value and the alpha reaches
		// 0. At t = 3 the speed is half and the alpha is 1 - 5/8 = 0.375.
		while (t < max_time) {
			if (!phantom.bot) {
				Player.Instance.Controller.WalkSpeed = t / max_time * speed;
				c.a = 1 - (2 + t) / (2 + max_time);
				curse_screen.color = c;
			}
			else {
				phantom.bot_victim.speed = t / max_time * speed;
			}

			yield return null;
			t += Time.deltaTime;
		}

		if (!phantom.bot) {
			Player.Instance.Controller.WalkSpeed = speed;
			curse_screen.enabled = false;
		}
		else {
			phantom.bot_victim.speed = speed;
		}
		curse = null;
	}

	[PunRPC]
	public void GetHit (float damage, PhotonPlayer player) {
		if (Dead) {
			return;
		}
		if (photonView.owner != player) {
			return;
		}
		// The owner applies the damage to Player and copies it back; other clients and bots
		// subtract from HP directly.
		if (player == PhotonNetwork.player) {
			if (!phantom.bot) {
				Player.Instance.Damage (damage);
				HP = (int)Player.Instance.Hp;
				CanvasElements.Instance.HpBarVictim.HitEffect ();
				CanvasElements.Instance.DamageEffect ();
			} else {
				HP -= damage;
			}
		} else {
			HP -= damage;
		}
		if (HP > 0) {
			phantom.audio_source.clip = phantom.Pain [Random.Range (0, phantom.Pain.Length)];
			phantom.audio_source.Play ();
		} else {
			phantom.audio_source.clip = phantom.Death [Random.Range (0, phantom.Death.Length)];
			phantom.audio_source.Play ();
		}
		if (HP < 1) {
			Dead = true;
			// The owner's own avatar is not animated here, except for bots, whose owner still
			// animates them.
			if (player != PhotonNetwork.player) {
				phantom.transform.parent.GetComponent<VictimAnimation> ().Die ();
			}
			if (phantom.bot) {
				phantom.transform.parent.GetComponent<VictimAnimation> ().Die ();
			}
		}
		if (Dead) {
			if (photonView.owner == PhotonNetwork.player && !phantom.bot) {
				Player.Instance.Hp = HP;
				CanvasElements.Instance.HpBarVictim.FillAmount (Player.Instance.Hp / maxHp);
				// Lose runs 3 s after death on the owner's client.
				StartCoroutine (wait (3, GameManager.Instance.Lose));
			}
			if (GameManager.Instance.PlayerIsHunter) {
				// Counted once per victim, since GetHit returns early once Dead is set.
				GameManager.Instance.Hunter.VictimCount += 1;
			}
		}
	}

	public void HitVictim (float damage, PhotonPlayer player) {
		// AllBuffered keeps the RPC in Photon's buffer, so clients that join later replay the hit.
		photonView.RPC ("GetHit", PhotonTargets.AllBuffered, damage, player);
	}

	public void TrapVictim (PhotonPlayer player) {
		photonView.RPC ("GetTrap", PhotonTargets.AllBuffered, player);
	}

	private System.Collections.IEnumerator wait (float time, System.Action action) {
		yield return new WaitForSeconds (time);
		action ();
	}
}
