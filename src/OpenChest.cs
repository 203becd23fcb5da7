using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chest marker's button: a tap starts opening the lock, the use bar fills, and the chest
/// opens when it is full. With a lockpick the bar fills twice as fast.
/// </summary>
public class OpenChest : MonoBehaviour
{
    public ChestDetection chest;
    public Image ChestIcon;
    public Image Arrow;
    public float time = 4f;

    private IEnumerator opening;

    public void Action()
    {
        Victim victim = GameManager.Instance.Victim;
        if (opening != null || chest.activated || victim == null || victim.Dead)
        {
            return;
        }
        opening = open(victim);
        StartCoroutine(opening);
    }

    public void AbortAction()
    {
        if (opening == null)
        {
            return;
        }
        StopCoroutine(opening);
        opening = null;
        CanvasElements.Instance.UseBar.gameObject.SetActive(false);
        chest.StopOpenPUN();
    }

    /// <summary>
    /// Hiding the marker stops its coroutines, so the opening is aborted with it.
    /// </summary>
    void OnDisable()
    {
        AbortAction();
    }

    IEnumerator open(Victim victim)
    {
        chest.StartOpenPUN();
        victim.photonView.RPC("Use", PhotonTargets.All, PhotonNetwork.player);
        UseBar bar = CanvasElements.Instance.UseBar;
        bar.gameObject.SetActive(true);
        float t = 0;
        while (t < time)
        {
            if (victim.Lockpick)
            {
                bar.Special();
            }
            else
            {
                bar.Normal();
            }
            bar.filler.fillAmount = t / time;
            yield return null;
            t += Time.deltaTime * (victim.Lockpick ? 2 : 1);
        }
        bar.filler.fillAmount = 1;
        bar.gameObject.SetActive(false);
        opening = null;
        chest.Action();
    }
}
