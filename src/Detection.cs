/*
 * Base for world objects that show a UI marker when close and in line of sight. Init must run
 * first: it finds a canvas and spawns a hidden marker under CanvasElements' TargetsPlace.
 * Subclasses supply `predicate`, and UpdateTracking shows the marker only while `tracking` and the
 * predicate hold and the player is within `range`. A camera raycast must also hit `col` first.
 * Renderer visibility events switch `tracking` through OnVisible and OnInvisible.
 */
using UnityEngine;
using UnityEngine.UI;

public class Detection : Photon.MonoBehaviour
{
    public GameObject circle_prefab;
    protected GameObject circle;
    public GameObject TargetObj;

    /// <summary>
    /// Compared as a square. The default 16 means the player must be under 16 units away (squared
    /// distance below 256).
    /// </summary>
    public float range = 16;

    public Collider col;

    protected condition predicate;
    protected GameObject Canvas;
    protected RectTransform canvasRect;

    protected bool active_circle
    {
        get
        {
            if (circle == null)
            {
                return false;
            }
            return circle.activeInHierarchy;
        }
    }

    protected bool inited, tracking;

    /// <summary>
    /// Subclasses set this in Start. It is called every tracking update, so it must be set before
    /// UpdateTracking runs.
    /// </summary>
    protected delegate bool condition();

    public virtual void Init()
    {
        // Uses whichever Canvas FindObjectOfType returns for the size calculations. The marker
        // itself is parented to TargetsPlace without keeping world position.
        Canvas = FindObjectOfType<Canvas>().gameObject;
        canvasRect = Canvas.GetComponent<RectTransform>();
        circle = Instantiate(circle_prefab);
        circle.transform.SetParent(CanvasElements.Instance.TargetsPlace.transform, false);
        circle.transform.position = Vector3.zero;
        circle.transform.localScale = Vector3.one;
        circle.SetActive(false);
        inited = true;
    }

    /// <summary>
    /// An out-of-range or failed predicate only hides a marker that is showing. An in-range target
    /// that is occluded always hides it.
    /// </summary>
    protected virtual void UpdateTracking()
    {
        if (tracking && predicate())
        {
            if ((transform.position - Player.Instance.transform.position).sqrMagnitude < range * range)
            {
                if (visible())
                {
                    create_circle();
                }
                else
                {
                    delete_circle();
                }
            }
            else
            {
                if (active_circle)
                {
                    delete_circle();
                }
            }
        }
        else
        {
            if (active_circle)
            {
                delete_circle();
            }
        }
    }

    /// <summary>
    /// Ignored before Init, and only changes tracking while the predicate holds.
    /// </summary>
    protected void OnInvisible()
    {
        if (!inited)
        {
            return;
        }
        if (predicate())
        {
            tracking = false;
        }
    }

    protected void OnVisible()
    {
        if (!inited)
        {
            return;
        }
        if (predicate())
        {
            tracking = true;
        }
    }

    /// <summary>
    /// Casts from the main camera toward the target. The result is true only if the first collider
    /// hit is `col`, so anything in between hides the marker.
    /// </summary>
    protected bool visible()
    {
        Vector3 from, target;
        from = Camera.main.transform.position;
        target = TargetObj.transform.position;
        Vector3 direction;
        direction = (target - from);
        direction = direction.normalized;

        Ray ray = new Ray(from, direction);
        RaycastHit hit;
        Physics.Raycast(ray, out hit);
        Debug.DrawRay(from, direction * 100, Color.red);
        if (hit.collider == null)
        {
            return false;
        }
        return hit.collider.gameObject == col.gameObject;
    }

    /// <summary>
    /// The marker shows only in the middle 60% of the canvas width. For example, a 1920-wide canvas
    /// at scale 1 gives dist = 576, so a viewport x of 0.2 maps to -576 and is hidden.
    /// </summary>
    protected virtual void create_circle()
    {
        Vector2 screenPoint = Camera.main.WorldToViewportPoint(TargetObj.transform.position);
        screenPoint -= new Vector2(0.5f, 0.5f);
        Vector2 ViewportPosition = new Vector2();
        ViewportPosition.x = screenPoint.x * (canvasRect.rect.width * canvasRect.localScale.x);
        ViewportPosition.y = screenPoint.y * (canvasRect.rect.height * canvasRect.localScale.y);
        circle.transform.position = ViewportPosition;
        float dist = 0.3f * canvasRect.rect.width * canvasRect.localScale.x;
        if (Mathf.Abs(ViewportPosition.x) < dist)
        {
            if (!active_circle)
            {
                circle.SetActive(true);
            }
        }
        else
        {
            if (active_circle)
            {
                delete_circle();
            }
        }
    }

    protected virtual void delete_circle()
    {
        if (circle != null)
        {
            circle.SetActive(false);
        }
    }
}
