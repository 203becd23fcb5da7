/*
 * Shows or hides a victim marker on the hunter's screen on top of Detection. Init links the
 * marker's AttackVictim to the phantom's victim and sets the predicate and range from the hunter.
 * With Sense active, Update places the marker itself whenever the victim lies ahead of the player;
 * otherwise Detection's tracking runs with the current AimRange. Each removal of the marker also
 * clears the victim from the hunter.
 */
using UnityEngine;

//Появление значка жертвы на экране
public class VictimDetection : Detection
{
    public Phantom phantom;
    public AttackVictim av;

    public override void Init()
    {
        base.Init();
        // circle is read right after base.Init, so it must exist by then.
        av = circle.GetComponent<AttackVictim>();
        av.victim = phantom.victim;
        av.victim_detection = this;
        predicate = () =>
        {
            return (GameManager.Instance.PlayerIsHunter && !phantom.victim.Dead);
        };
        range = GameManager.Instance.Hunter.AimRange;
    }

    void Update()
    {

        // No phantom, a finished game, a dead or a regenerating victim removes the marker every frame.
        if (phantom == null|| GameManager.Instance.GameEnd || phantom.victim.Regen || phantom.victim.Dead)
        {
            DeleteCircle();
            return;
        }


        if (GameManager.Instance.Hunter.Sense)
        {
            tracking = true;
            Vector3 dir = Player.Instance.transform.position - TargetObj.transform.position;
            dir = Player.Instance.transform.InverseTransformVector(dir);
            // dir points from victim to player in the player's frame; a size above 90 means it
            // points backward, so the victim is ahead.
            float ang = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

            if (Mathf.Abs(ang) > 90 && Mathf.Abs(ang) < 270)
            {
                // Viewport coordinates are centred on zero and scaled by canvas size: viewport x
                // 0.75 on an 800-wide canvas at scale 1 lands 200 right of centre.
                Vector2 pos = Camera.main.WorldToViewportPoint(TargetObj.transform.position);
                pos -= new Vector2(0.5f, 0.5f);
                pos.x = pos.x * (canvasRect.rect.width * canvasRect.localScale.x);
                pos.y = pos.y * (canvasRect.rect.height * canvasRect.localScale.y);
                circle.transform.position = pos;
                circle.gameObject.SetActive(true);
                GameManager.Instance.Hunter.CheckVictim(av);
            }

            else
            {
                GameManager.Instance.Hunter.ClearVictim(av);
                DeleteCircle();
            }

            
        }
        else
        {
            range = GameManager.Instance.Hunter.AimRange;
            UpdateTracking();
        }
    }

    public void DeleteCircle()
    {
        if (circle != null) delete_circle();
    }


    /// <summary>
    /// With Sense active, visibility callbacks are ignored because Update positions the marker
    /// itself.
    /// </summary>
    void OnBecameInvisible()
    {
        if (GameManager.Instance.Hunter.Sense)
        {
            return;
        }
        OnInvisible();
    }

    void OnBecameVisible()
    {
        if (GameManager.Instance.Hunter.Sense)
        {
            return;
        }
        OnVisible();
    }

    protected override void delete_circle()
    {
        base.delete_circle();
        GameManager.Instance.Hunter.ClearVictim(av);
    }

    protected override void create_circle()
    {
        Vector2 pos = Camera.main.WorldToViewportPoint(TargetObj.transform.position);
        pos -= new Vector2(0.5f, 0.5f);
        pos.x = pos.x * (canvasRect.rect.width * canvasRect.localScale.x);
        pos.y = pos.y * (canvasRect.rect.height * canvasRect.localScale.y);
        circle.transform.position = pos;



        // The marker shows only within 30% of canvas width of the centre horizontally: on an
        // 800-wide canvas, x under 240 either way.
        float dist = 0.3f * canvasRect.rect.width * canvasRect.localScale.x;


        if (Mathf.Abs(pos.x) < dist)
        {
            if (!active_circle) circle.SetActive(true);
            GameManager.Instance.Hunter.CheckVictim(av);
        }
        else
        {
            if (active_circle) DeleteCircle();
        }
    }
}
