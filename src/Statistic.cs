/*
 * Refills the profile panel from SaveData each time it is enabled, with labels in Russian or
 * English depending on the system language.
 */
using UnityEngine;
using UnityEngine.UI;

public class Statistic : MonoBehaviour {
	public Text NameLabel;
	public Text SlenderHeader;
	public Text StudentHeader;
	public Text rank_level;
	public Image rank_points;
	public Text slender_wins;
	public Text student_wins;
	public Text victims;
	public Text dolls;

	void OnEnable () {
		rank_level.text = SaveData.rank.ToString ();
		ChangeName ();
		SlenderHeader.text = Application.systemLanguage == SystemLanguage.Russian ? "Слендермен" : "Slenderman";
		StudentHeader.text = Application.systemLanguage == SystemLanguage.Russian ? "Студент" : "Student";
		// The fill is progress toward the next rank: 30 of 120 points gives 0.25. The float cast
		// keeps integer operands from truncating to 0.
		rank_points.fillAmount = (float)SaveData.rank_points / SaveData.GetRankUp ();
		slender_wins.text = Application.systemLanguage == SystemLanguage.Russian ? "Побед " : "Wins ";
		slender_wins.text += SaveData.slender_wins.ToString ();
		student_wins.text = Application.systemLanguage == SystemLanguage.Russian ? "Побед " : "Wins ";
		student_wins.text += SaveData.student_wins.ToString ();
		victims.text = Application.systemLanguage == SystemLanguage.Russian ? "Жертв " : "Victims ";
		victims.text += SaveData.victims.ToString ();
		dolls.text = Application.systemLanguage == SystemLanguage.Russian ? "Кукол " : "Dolls ";
		dolls.text += SaveData.dolls.ToString ();
	}

	/// <summary>
	/// Public, so callers can refresh the name without re-enabling the panel.
	/// </summary>
	public void ChangeName () {
		NameLabel.text = SaveData.player_name;
	}
}
