/*
 * Health bar for a victim. A hit swaps the icon and filler to hit sprites for 2 seconds, and a new
 * hit restarts that period.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HpBarVictim : MonoBehaviour
{
    public Image icon;
    public Image filler;
    public Sprite normal_icon;
    public Sprite normal_filler;
    public Sprite hit_icon;
    public Sprite hit_filler;
    float dt = 2f;
    IEnumerator hit_effect;

    /// <summary>
    /// Image.fillAmount is clamped by Unity to the 0 to 1 range.
    /// </summary>
    public void FillAmount(float t)
    {
        filler.fillAmount = t;
    }

    /// <summary>
    /// The running effect is stopped first so its reset cannot end a newer hit early.
    /// </summary>
    public void HitEffect()
    {
        if (hit_effect != null)
        {
            StopCoroutine(hit_effect);
        }
        hit_effect = hit(dt);
        StartCoroutine(hit_effect);
    }

    IEnumerator hit(float t)
    {
        icon.sprite = hit_icon;
        filler.sprite = hit_filler;
        yield return new WaitForSeconds(t);
        icon.sprite = normal_icon;
        filler.sprite = normal_filler;
        hit_effect = null;
    }
}
