/*
 * Holds the in-game UI references as a scene-wide singleton and routes button presses to
 * GameManager, the player controller or the hunter. Init shows or hides widgets by the local
 * player's Photon role. Flair, Sprint and DamageEffect each run one tracked coroutine. Flair and
 * Sprint ignore presses while theirs is running, while DamageEffect restarts its own.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CanvasElements : MonoBehaviour {
	public static CanvasElements Instance;

	public RectTransform DetectionTarget;

	public HpBarVictim HpBarVictim;

	public Text HpHunter;

	public Text VictimCount;

	public Image[] DollLeft;

	public UseBar UseBar;

	public RectTransform TargetsPlace;

	public Image CrouchImage;

	// Buttons

	public GameObject JumpButton;

	public GameObject SprintButton;

	public Button FlairButton;

	public Image FlairCD;

	public Image AttackCD;

	public Image SprintCD;

	public Button AttackButton;

	public Sprite CrouchSprite;

	public Sprite StandupSprite;

	public GameObject VictoryScreen;

	public GameObject LoseScreen;

	public GameObject DollBroken;

	public GameObject Rules;

	public GameObject Exit;

	public Image DamageScreen;

	public Image CurseScreen;

	public Image Loading;

	public PickUpMessage PickUpMessage;

	public RageIcons AttackIcons;

	public RageIcons SenceIcons;

	private IEnumerator flair_co;

	private IEnumerator sprint_co;

	private IEnumerator damage_co;

	void Awake () {
		if (Instance == null) {
			Instance = this;
		}
		else {
			// A second instance removes only this component and leaves its GameObject in place.
			Destroy (this);
		}
	}

	public void Init () {
		// The sprint button starts hidden for both roles.
		SprintButton.SetActive (false);
		// The role is read from the player's Photon custom properties; anything other than the
		// hunter string gets the victim layout.
		if ((string)PhotonNetwork.player.CustomProperties ["Role"] == Roles.Hunter.ToString ()) {
			HpHunter.transform.parent.gameObject.SetActive (false);
			this.HpBarVictim.gameObject.SetActive (false);
			CrouchImage.gameObject.SetActive (false);
			JumpButton.SetActive (false);
		} else {
			DollLeft [0].transform.parent.gameObject.SetActive (false);
			VictimCount.transform.parent.gameObject.SetActive (false);
			FlairButton.gameObject.SetActive (false);
			AttackButton.gameObject.SetActive (false);
			CrouchImage.sprite = CrouchSprite;
			JumpButton.SetActive (true);
		}
		this.Rules.SetActive (true);
		DollBroken.SetActive (false);
		Loading.gameObject.SetActive (false);
	}

	public void LeaveGame () {
		GameManager.Instance.Exit ();
	}

	public void ExitOpen () {
		Exit.SetActive (true);
	}

	public void ExitClose () {
		Exit.SetActive (false);
	}

	public void Crouch () {
		GameManager.Instance.Crouch ();
		// Toggles on the controller's current pose, and the icon shows the action the next press
		// will do.
		if (Player.Instance.Controller.Pose != CharacterPose.Crouch) {
			Player.Instance.Controller.Crouch ();
			CrouchImage.sprite = StandupSprite;
		} else {
			Player.Instance.Controller.StandUp ();
			CrouchImage.sprite = CrouchSprite;
		}
	}

	public void Jump () {
		GameManager.Instance.Jump ();
	}

	public void Flair () {
		if (flair_co != null) {
			return;
		}
		flair_co = flair_use ();
		StartCoroutine (flair_co);
	}

	public void Sprint () {
		if (sprint_co != null) {
			return;
		}
		sprint_co = sprint ();
		StartCoroutine (sprint_co);
	}

	public void DamageEffect () {
		if (damage_co != null) {
			// Restarting keeps the screen on for a full second after the latest hit.
			StopCoroutine (damage_co);
		}
		damage_co = damage ();
		StartCoroutine (damage_co);
	}

	public void Attack () {
		GameManager.Instance.Hunter.Attack ();
	}

	private IEnumerator damage () {
		float t = 1;
		DamageScreen.enabled = true;
		yield return new WaitForSeconds (t);
		DamageScreen.enabled = false;
		damage_co = null;
	}

	/// <summary>
	/// Six seconds of running with a red icon, then the icon refills over 15 s. sprint_co stays set
	/// through both phases, so presses during either are ignored.
	/// </summary>
	private IEnumerator sprint () {
		float cd = 15;
		float active = 6;
		Player.Instance.Controller.Running = true;
		SprintCD.color = Color.red;
		yield return new WaitForSeconds (active);
		Player.Instance.Controller.Running = false;
		SprintCD.color = Color.white;
		SprintCD.fillAmount = 0;
		float t = 0;
		while (t < cd) {
			yield return null;
			t += Time.deltaTime;
			SprintCD.fillAmount = t / cd;
		}
		SprintCD.fillAmount = 1;
		sprint_co = null;
	}

	private IEnumerator flair_use () {
		float cd = 12;
		float active = 10;
		// The sense stays active for 10 s, then a 12 s cooldown follows.
		GameManager.Instance.Hunter.ActiveSence (true);
		FlairCD.color = Color.red;
		yield return new WaitForSeconds (active);
		GameManager.Instance.Hunter.ActiveSence (false);
		FlairCD.color = Color.white;
		FlairCD.fillAmount = 0;
		float t = 0;
		while (t < cd) {
			yield return null;
			// The cooldown scales by AttackSpeed: at 2, under Rage, the 12 s refill takes about 6
			// s.
			t += Time.deltaTime * GameManager.Instance.Hunter.AttackSpeed;
			FlairCD.fillAmount = t / cd;
		}
		FlairCD.fillAmount = 1;
		flair_co = null;
	}
}
