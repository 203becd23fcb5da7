/*
 * Base for timed effects: On applies, Off removes, and onOff reports an early end.
 */
using System;

public class Buff {
    public BuffList Key;
    public float Duration;

    public Action onOff;

    public virtual void On () {

    }

    public virtual void Off () {

    }
}
