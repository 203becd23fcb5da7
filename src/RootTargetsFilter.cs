/*
 * Registers itself as the hunter's filter and keeps root-target markers matched by index to
 * GameManager.OtherVictims, so players needs at least as many entries as there are victims.
 */
using System.Collections.Generic;
using UnityEngine;

public class RootTargetsFilter : MonoBehaviour {
	public List<RootPlayer> players;

	void Start () {
		GameManager.Instance.Hunter.filter = this;
		List<Victim> victims = GameManager.Instance.OtherVictims;
		for (int i = 0; i < victims.Count; i++) {
			players [i].transform.localScale = Vector3.one;
			players[i].gameObject.SetActive (false);
		}
	}

	public void Filter () {
		List<Victim> victims = GameManager.Instance.OtherVictims;
		for (int i = 0; i < victims.Count; i++) {
			players [i].transform.localScale = Vector3.one;
			players [i].cap.enabled = false;
			// Dead victims keep their marker hidden.
			players [i].gameObject.SetActive (!victims [i].Dead);
		}
	}

	public void Off () {
		foreach (RootPlayer r in players) {
			r.Off ();
		}
	}
}
