/*
 * Shows one buff's countdown. On starts or restarts the effect, Update drains Filler over
 * Duration, and Off hides the controller, also when the buff raises onOff itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffController : MonoBehaviour {
    public BuffList ActiveBuff;
    public Image Filler;

    private Buff activeBuff;

    private bool active;
    private float timer;

    public void SetBuff (Buff b) {
        if (b != null)
        {
            if (activeBuff != null) {
                activeBuff.onOff -= Off;
            }
            activeBuff = b;
            activeBuff.onOff += Off;
        }
    }

    void Update()
    {
        if (activeBuff == null)
        {
            return;
        }

        if (active)
        {
            timer += Time.deltaTime;
            // For example, a Duration of 30 and a timer of 15 give a half-full bar.
            Filler.fillAmount = 1 - timer / activeBuff.Duration;
            if (timer >= activeBuff.Duration)
            {
                activeBuff.Off();
                Off();
            }
        }
    }

    public void On()
    {
        // Re-picking an active buff undoes it first, so it restarts instead of stacking; for Rage,
        // attack speed halves and then doubles back.
        if (active) {
            activeBuff.Off();
        }
        activeBuff.On();
        Filler.fillAmount = 1;
        timer = 0;
        transform.SetAsLastSibling();
        active = true;
        gameObject.SetActive(true);
    }

    public void Off()
    {
        active = false;
        gameObject.SetActive(false);
    }
}
