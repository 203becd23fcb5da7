using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hunter's marker on a victim; tapping it attacks that victim.
/// </summary>
public class AttackVictim : MonoBehaviour
{
    public Victim victim;
    public VictimDetection victim_detection;
    public Image image;

    public void Action()
    {
        // Space can call this after the victim's body is gone.
        if (victim == null || victim_detection == null)
        {
            return;
        }
        GameManager.Instance.Hunter.Attack(victim, victim_detection.transform);
    }
}
