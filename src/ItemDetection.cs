/*
 * Base for items unlocked by a chest. Activate waits, then creates the marker and starts tracking.
 * The predicate holds only for victims once the item is used. Subclasses call f_update each frame
 * and override Action.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class ItemDetection : Detection
{
    protected Button button;

    public bool used;

    public AudioClip sfx;

    void Start()
    {
        predicate = pred;
    }

    /// <summary>
    /// `used` is set by activation, so no marker tracks before the delay ends.
    /// </summary>
    protected bool pred()
    {
        return !GameManager.Instance.PlayerIsHunter && used;
    }

    public virtual void Action()
    {
    }

    public virtual void Activate(float t)
    {
        StartCoroutine(wait(t, activation));
    }

    /// <summary>
    /// Init must come before the button lookup because it creates `circle`. create_circle places
    /// the marker at once instead of waiting for the next update.
    /// </summary>
    protected virtual void activation()
    {
        used = true;
        Init();
        button = circle.GetComponent<Button>();
        tracking = true;
        create_circle();
    }

    protected void f_update()
    {
        if (GameManager.Instance.GameEnd)
        {
            if (circle != null)
            {
                delete_circle();
            }
        }
        else
        {
            UpdateTracking();
        }
    }

    public IEnumerator wait(float t, System.Action action)
    {
        yield return new WaitForSeconds(t);
        action();
    }

}
