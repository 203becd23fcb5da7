/*
 * Networked chest that a victim can open, synced with Photon buffered RPCs so later joiners replay
 * its state. Victims get an on-screen marker with an OpenChest button. Opening runs the animation
 * and sounds, then activates the linked doll and aid items after `time_open` seconds. With the map
 * active, Update places the marker by hand and colours its arrow by distance. Otherwise it uses
 * the base class's visibility tracking.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChestDetection : Detection
{
    public DollDetection doll;
    public AidDetection aid;
    public OpenChest button;

    public bool activated;
    public AudioClip clip_open_lock;
    private float range_aim;
    public AudioClip clip_open;
    public AudioSource source;
    public float time_open = 5f;
    public Color color;

    /// <summary>
    /// Only victims facing an unopened chest get a marker and a button linked back to this chest.
    /// </summary>
    void Start()
    {
        predicate = pred;
        range_aim = range;
        if (predicate())
        {
            Init();
            button = circle.GetComponent<OpenChest>();
            button.chest = this;
        }
    }

    /// <summary>
    /// Victim-side and not yet opened. This gates the marker and tracking.
    /// </summary>
    bool pred()
    {
        return !GameManager.Instance.PlayerIsHunter && !activated;
    }

    /// <summary>
    /// AllBuffered makes every client, including later joiners, run Open.
    /// </summary>
    public void Action()
    {
        photonView.RPC("Open", PhotonTargets.AllBuffered);
    }

    public void StartOpenPUN()
    {
        photonView.RPC("StartOpenLock", PhotonTargets.AllBuffered);
    }

    public void StopOpenPUN()
    {
        photonView.RPC("StopOpenLock", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void StartOpenLock()
    {
        source.clip = clip_open_lock;
        source.Play();
    }

    [PunRPC]
    public void StopOpenLock()
    {
        if (!activated && source != null)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Any open button is aborted first so a half-done hold does not continue after the chest is
    /// open.
    /// </summary>
    [PunRPC]
    public void Open()
    {
        activated = true;
        if (button != null)
        {
            button.AbortAction();
        }
        Animator anim = transform.parent.GetComponent<Animator>();
        anim.SetTrigger("open");

        source.Stop();
        source.clip = clip_open;
        source.Play();

        // Each linked item becomes usable `time_open` seconds after the chest opens. The default
        // is 5 s.
        if (doll != null)
        {
            doll.Activate(time_open);
        }
        if (aid != null)
        {
            aid.Activate(time_open);
        }
    }

    void Update()
    {
        // At game end the marker is hidden, and any button action is aborted first.
        if (GameManager.Instance.GameEnd)
        {
            if (circle != null)
            {
                if (button != null)
                {
                    button.AbortAction();
                }
                delete_circle();
            }
        }
        else if (!GameManager.Instance.PlayerIsHunter && GameManager.Instance.Victim != null && !activated)
        {
            if (GameManager.Instance.Victim.Map)
            {
                tracking = true;
                // The chest-to-player vector is put into the player's local frame. An angle beyond
                // 90 degrees means that vector points backwards, so the chest is in front of the
                // player.
                Vector3 dir = (Player.Instance.transform.position - TargetObj.transform.position);
                dir = Player.Instance.transform.InverseTransformVector(dir);
                float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
                if (Mathf.Abs(angle) > 90 && Mathf.Abs(angle) < 270)
                {
                    Vector2 screenPoint = Camera.main.WorldToViewportPoint(TargetObj.transform.position);
                    // Viewport coordinates are centred and scaled by the canvas size. For example,
                    // a viewport x of 0.75 on a 1920-wide canvas at scale 1 gives 0.25 × 1920 =
                    // 480.
                    screenPoint -= new Vector2(0.5f, 0.5f);
                    Vector2 ViewportPosition = new Vector2();
                    ViewportPosition.x = screenPoint.x * (canvasRect.rect.width * canvasRect.localScale.x);
                    ViewportPosition.y = screenPoint.y * (canvasRect.rect.height * canvasRect.localScale.y);
                    circle.transform.position = ViewportPosition;
                    circle.gameObject.SetActive(true);
                    // The chest icon appears only within `range`. The arrow is white then, and
                    // `color` when farther away.
                    button.ChestIcon.enabled = (Player.Instance.transform.position - TargetObj.transform.position).sqrMagnitude < range * range;
                    if (button.ChestIcon.enabled)
                    {
                        button.Arrow.color = Color.white;
                    }
                    else
                    {
                        button.Arrow.color = color;
                    }
                }
                else
                {
                    delete_circle();
                }
            }
            else
            {
                // Without the map, the icon is always shown and placement falls back to the
                // range-and-raycast tracking.
                if (!button.ChestIcon.enabled)
                {
                    button.ChestIcon.enabled = true;
                }
                UpdateTracking();
            }
        }
        else if (activated)
        {
            delete_circle();
        }
    }

    /// <summary>
    /// Going off screen aborts any held open action before tracking stops.
    /// </summary>
    void OnBecameInvisible()
    {
        if (button != null)
        {
            button.AbortAction();
        }
        OnInvisible();
    }

    void OnBecameVisible()
    {
        OnVisible();
    }

    public IEnumerator wait(float t, System.Action action)
    {
        yield return new WaitForSeconds(t);
        action();
    }
}
