/*
 * Marker for one victim's root; Action curses that victim through Hunter.attack_trap only while
 * SenseRootAttack is on, and Off fades the marker out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RootPlayer : MonoBehaviour 
{
    /// <summary>
    /// Index into GameManager.OtherVictims passed to attack_trap.
    /// </summary>
    public int ID;

    IEnumerator fade;
    public Image cap;

    public void Action()
    {
        if(!GameManager.Instance.Hunter.SenseRootAttack)
            return;

        string mes;
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            mes = "<color=#ff6400ff>Жертва проклята</color>";
        }
        else
        {
            mes = "<color=#ff6400ff>The victim is cursed</color>";
        }
        CanvasElements.Instance.PickUpMessage.Show(mes);
        // Shows the cap to mark this root as cursed.
        cap.enabled = true;
        GameManager.Instance.Hunter.attack_trap(ID);
    }

    public void Off()
    {
        // Ignored while a fade runs or when inactive, since a coroutine cannot start on an
        // inactive object.
        if(fade != null || !gameObject.activeInHierarchy)
            return;

        fade = animation_fade();
        StartCoroutine(fade);
    }

    IEnumerator animation_fade()
    { 
        // Shrinks by 5% per frame down to a scale of 0.1, about 45 frames from 1; a root taken
        // again meanwhile stops the fade and leaves the marker as Filter set it.
        while(transform.localScale.x > 0.1f && !GameManager.Instance.Hunter.SenseRootAttack)
        { 
            transform.localScale *= 0.95f;
            yield return null;
        }
        fade = null;
        if(!GameManager.Instance.Hunter.SenseRootAttack)
            transform.gameObject.SetActive(false);
    }

    IEnumerator animation_click()
    {
        while (transform.localScale.x > 0.1f)
        {
            transform.localScale *= 0.85f;
            yield return null;
        }
        fade = null;
        transform.gameObject.SetActive(false);
    }
}
