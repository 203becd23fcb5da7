using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a pickup message for a few seconds; a new message restarts the time.
/// </summary>
public class PickUpMessage : MonoBehaviour
{
    public Text Label;
    public float time = 3f;

    private IEnumerator hide;

    public void Show(string message)
    {
        Label.text = message;
        // Activated first, since a coroutine cannot start on an inactive object.
        gameObject.SetActive(true);
        if (hide != null)
        {
            StopCoroutine(hide);
        }
        hide = wait(time);
        StartCoroutine(hide);
    }

    IEnumerator wait(float t)
    {
        yield return new WaitForSeconds(t);
        hide = null;
        gameObject.SetActive(false);
    }
}
